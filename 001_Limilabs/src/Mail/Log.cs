/*
 * Writes timestamped diagnostic lines to Trace under the "Mail.dll" category when logging is on,
 * either through the Enabled property or through the "Mail.dll" BooleanSwitch. The first line
 * written carries the assembly version.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Limilabs.Infrastructure;

namespace Limilabs.Mail
{
    public class Log
    {
        static readonly BooleanSwitch _switch = new BooleanSwitch("Mail.dll", "");
        static readonly object _lock = new object();
        static bool _headerWritten;
        static bool _enabled;

        /// <summary>
        /// Gets or sets a value indicating whether Log is enabled. 
        /// Turn it on to check the structure of incoming or outgoing messages.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        public static bool Enabled
        {
            // Logging is on if it was set in code or by the switch, and the switch is read and
            // written through ExceptionHelper.Ignore.
            get { return _enabled || ExceptionHelper.Ignore(() => _switch.Enabled); }
            set { _enabled = value; ExceptionHelper.Ignore(() => _switch.Enabled = value); }
        }


        internal static void WriteLine(string message)
        {
            if (Enabled)
            {
                WriteVersionOnce();
                // Each line holds the thread's hash code right-aligned in two characters, the
                // local time as HH:mm:ss, and then the message, for example " 7 14:05:09
                // Connected".
                Trace.WriteLine(
                    string.Format("{0,2} {1:HH:mm:ss} {2}",
                    Thread.CurrentThread.GetHashCode(),
                    DateTime.Now,
                    message),
                    "Mail.dll");
            }
        }

        /// <summary>
        /// The check is repeated under the lock, so the version is written once even with several
        /// threads. The flag is set before the nested WriteLine, because that call re-enters this
        /// method and would otherwise repeat.
        /// </summary>
        static void WriteVersionOnce()
        {
            if (!_headerWritten)
            {
                lock (_lock)
                    if (!_headerWritten)
                    {
                        _headerWritten = true;
                        ExceptionHelper.Ignore(() =>
                            WriteLine(typeof (Log).Assembly.GetName().Version.ToString()));
                    }
            }
        }
    }
}
