#define CODE_ANALYSIS

using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Lanlavik.Data.SqlClient {
	/// <summary>
	/// Exceptions levées par <see cref="SqlHelper"/>.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1058:TypesShouldNotExtendCertainBaseTypes")]
	public class SqlHelperException : ApplicationException {

		private readonly string _stackTrace;

		/// <summary>
		/// Initialise une nouvelle instance de la classe <see cref="SqlHelperException"/>.
		/// </summary>
		/// <param name="message">Message de l'exception.</param>
		/// <param name="innerException">Exception d'origine.</param>
		public SqlHelperException(string message, Exception innerException) : base(message, innerException) {
		}

		/// <summary>
		/// Initialise une nouvelle instance de la classe <see cref="SqlHelperException"/>.
		/// </summary>
		/// <param name="message">Message de l'exception.</param>
		public SqlHelperException(string message) : base(message) {
		}


		/// <summary>
		/// Initialise une nouvelle instance de la classe <see cref="SqlHelperException"/>.
		/// </summary>
		/// <param name="innerException">Exception d'origine.</param>
		public SqlHelperException(Exception innerException) : base("Erreur survenu lors de la manipulation de l'instance.", innerException) {
		}

		/// <summary>
		/// The given stack trace is kept so an error raised elsewhere can report where it came
		/// from.
		/// </summary>
		public SqlHelperException(string message, string stackTrace)
			: base(message) {
			_stackTrace = stackTrace;
		}

		public SqlHelperException(string message, Exception innerException, string stackTrace)
			: base(message, innerException) {
			_stackTrace = stackTrace;
		}

		/// <summary>
		/// Obtient le message complet (Message personnalisé et message d'erreur interne).
		/// </summary>
		public string CompletMessage {
			// Without an inner exception only Message is returned; otherwise the inner message
			// follows under a heading on new lines.
			get {
				if (InnerException == null) {
					return Message;
				} else {
					return string.Format(CultureInfo.CurrentCulture, "{0}\r\nOrigine de l'erreur :\r\n{1}", Message, InnerException.Message);
				}
			}
		}

		public override string StackTrace {
			get {
				// When a trace was supplied, it comes first and the trace of this exception, with
				// file info, is appended after it.
				if (_stackTrace != null) {
					return _stackTrace + GetStackTrace(this, true);
				} else {
					return base.StackTrace;
				}
			}
		}

        /// <summary>
        /// With a null exception the current call stack is captured instead.
        /// </summary>
        private static string GetStackTrace(Exception e, bool needFileInfo) {
            StackTrace st;

            if (e == null)
                st = new StackTrace(needFileInfo);
            else
                st = new StackTrace(e, needFileInfo);

            return st.ToString();
        }
    }
}
