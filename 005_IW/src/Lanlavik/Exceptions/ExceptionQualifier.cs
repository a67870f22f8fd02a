using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;

namespace Lanlavik.Exceptions
{

    /// <summary>
    /// Helper to manage exception.
    /// </summary>
    public class ExceptionQualifier
    {
        private readonly List<Type> _exceptions = new List<Type>();
        
        /// <summary>
        /// Register the given exception type as a not critical exception.
        /// </summary>
        /// <param name="exceptionType"></param>
        public void RegisterNotCritical(Type exceptionType)
        {
            // Duplicates are not filtered out, and removal is not possible.
            _exceptions.Add(exceptionType);
        }

        /// <summary>
        /// test if the exception is critical or not.
        /// </summary>
        /// <param name="e">exception to qualify</param>
        /// <returns>true if exceptin is critical <see langword="false"/> otherwise</returns>
        public bool IsCriticalException(Exception e)
        {
            // Critical if any exception in the chain is unregistered. A null exception gives an
            // empty chain and so false.
            return ExceptionHelper.GetInnerExceptions(e).Any(IsCriticalExceptionPrivate);
        }

        private bool IsCriticalExceptionPrivate(Exception e)
        {
            // Exact type match: subclasses of a registered type still count as critical.
            return !_exceptions.Contains(e.GetType());
        }

    }
}
