using System;

namespace Lanlavik.Exceptions
{
	/// <summary>
	/// 	Expose Exception for Event rasend on NotHandled Exception.
	/// </summary>
    public class ExceptionEventArgs : EventArgs
    {
        /// <summary>
        /// Readonly, so the exception cannot be replaced after construction.
        /// </summary>
        private readonly Exception _exception;

        /// <summary>
        /// 	Initializes a new instance of the <see cref = "ExceptionEventArgs" /> class.
        /// </summary>
        /// <param name = "e">The Exception to use during the event.</param>
        public ExceptionEventArgs(Exception e)
        {
            // No null check: a null argument is stored and returned by Exception.
            this._exception = e;
        }

        /// <summary>
        /// 	Gets the exception.
        /// </summary>
        /// <value>The exception.</value>
        public Exception Exception
        {
            get { return _exception; }
        }
    }
}
