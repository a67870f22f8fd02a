using System;
using System.Collections.Generic;

namespace Lanlavik.Exceptions
{
    /// <summary>
    /// Helpers to manage exceptions.
    /// </summary>
    public static class ExceptionHelper
    {
        /// <summary>
        /// Return inner exceptions as an IEnumerable throw all the exception path.
        /// </summary>
        /// <param name="e">started exception</param>
        /// <returns>all exception (inner one)</returns>
        public static IEnumerable<Exception> GetInnerExceptions(Exception e)
        {
            // A null exception yields an empty sequence.
            if (e == null) yield break;
            // Outermost exception first, then each InnerException in turn. For AggregateException,
            // only its first inner exception is followed.
            yield return e;
            foreach (var ie in GetInnerExceptions(e.InnerException)) { yield return ie; }
        }

        /// <summary>
        /// Gets the default exceptionQualifier.
        /// </summary>
        public static ExceptionQualifier ExceptionQualifier { get { return _exceptionQualifier; } }

        /// <summary>
        /// One shared instance, so registrations apply process-wide.
        /// </summary>
        private static readonly ExceptionQualifier _exceptionQualifier = new ExceptionQualifier();

    }
}
