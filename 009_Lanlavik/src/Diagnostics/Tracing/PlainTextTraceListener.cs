/*
 * Appends trace text to one file, with a lock per instance around each write. A write may first
 * roll the file, then puts the header and optional application context in front when a new file
 * starts, and swallows any I/O failure.
 */
using System;
using System.IO;
using System.Text;

namespace Lanlavik.Diagnostics.Tracing
{
    /// <summary>
    /// Writes the trace lines to a text file. With rolling on, a file grown over its maximum size (in MB) is kept
    /// as "name.1" and a new one is started.
    /// </summary>
    public class PlainTextTraceListener : System.Diagnostics.TraceListener
    {
        private readonly object _lock = new object();
        private readonly string _header;
        private readonly bool _writeApplicationInformations;
        private readonly bool _rolling;
        private readonly long _maxSize;
        /// <summary>
        /// Whether the current file already got its header. It is false at creation and again after
        /// a roll, so every new file starts with the header.
        /// </summary>
        private bool _started;

        public PlainTextTraceListener(string fileName, string header, bool writeApplicationInformations, bool rolling, int maxFileSizeInMegaBytes)
            : base("PlainText")
        {
            Requires.NotNullOrEmpty(fileName, nameof(fileName));
            FileName = fileName;
            _header = header;
            _writeApplicationInformations = writeApplicationInformations;
            _rolling = rolling;
            // The size is clamped to at least 1 MB and multiplied as a long: 10 gives 10485760
            // bytes, while 0 or a negative size gives 1048576.
            _maxSize = System.Math.Max(1, maxFileSizeInMegaBytes) * 1024L * 1024L;
        }

        public string FileName { get; private set; }

        public override void Write(string message)
        {
            Append(message, false);
        }

        public override void WriteLine(string message)
        {
            Append(message, true);
        }

        private void Append(string message, bool newLine)
        {
            lock (_lock)
            {
                try
                {
                    // GetFullPath runs first, so a bare relative name such as "trace.log" still
                    // yields its folder instead of an empty string.
                    string folder = Path.GetDirectoryName(Path.GetFullPath(FileName));
                    Directory.CreateDirectory(folder);
                    // The size is checked before the write, so a file can pass the limit by the
                    // last message. The copy overwrites any earlier ".1".
                    if (_rolling && File.Exists(FileName) && new FileInfo(FileName).Length > _maxSize)
                    {
                        File.Copy(FileName, FileName + ".1", true);
                        File.Delete(FileName);
                        _started = false;
                    }

                    var text = new StringBuilder();
                    if (!_started)
                    {
                        _started = true;
                        if (!string.IsNullOrEmpty(_header))
                        {
                            text.AppendLine(_header);
                        }

                        if (_writeApplicationInformations && Trace.GetCurrentTraceContextFunction != null)
                        {
                            // The context text goes right before the message, with no separator
                            // added here.
                            text.Append(Trace.GetCurrentTraceContextFunction()?.ToString());
                        }
                    }

                    text.Append(message);
                    if (newLine)
                    {
                        text.AppendLine();
                    }

                    File.AppendAllText(FileName, text.ToString(), Encoding.UTF8);
                }
                catch (Exception)
                {
                    // A trace that cannot be written must not break the application.
                }
            }
        }
    }
}
