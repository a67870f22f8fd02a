using System;
using System.Globalization;
using System.Text;

namespace Lanlavik.Diagnostics.Tracing
{
    /// <summary>
    /// Formats the lines of the plain-text trace.
    /// </summary>
    public static class PlainTextTraceListenerHelper
    {
        /// <summary>
        /// "yyyy-MM-dd HH:mm:ss.fff [Level] message".
        /// </summary>
        public static string FormatLine(string message, TraceLevel traceLevel)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}", DateTime.Now, traceLevel, message);
        }

        /// <summary>
        /// The exception and each inner exception (type, message, stack trace), preceded by the sender, the target,
        /// the custom properties and the context when given.
        /// </summary>
        public static string FormatException(Exception exception, TraceExceptionParameters parameters, object context)
        {
            var sb = new StringBuilder();
            if (parameters != null)
            {
                if (parameters.Sender != null)
                {
                    sb.Append("Sender : ").AppendLine(parameters.Sender.ToString());
                }

                if (parameters.Target != null)
                {
                    sb.Append("Target : ").AppendLine(parameters.Target.ToString());
                }

                foreach (var property in parameters.Properties)
                {
                    sb.Append(property.Key).Append(" : ").AppendLine(property.Value);
                }
            }

            if (context != null)
            {
                sb.Append(context.ToString());
            }

            string indent = string.Empty;
            for (Exception current = exception; current != null; current = current.InnerException)
            {
                sb.Append(indent).Append(current.GetType().FullName).Append(" : ").AppendLine(current.Message);
                if (!string.IsNullOrEmpty(current.StackTrace))
                {
                    sb.AppendLine(current.StackTrace);
                }

                indent += "  ";
            }

            return sb.ToString().TrimEnd();
        }
    }
}
