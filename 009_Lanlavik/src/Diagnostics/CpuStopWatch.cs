using System;
using System.Diagnostics;

namespace Lanlavik.Diagnostics
{
    /// <summary>
    /// Measures the processor time the process spends between Start and Stop, summed over the measures.
    /// </summary>
    public class CpuStopWatch
    {
        private TimeSpan _startTime;
        private bool _running;

        public TimeSpan TotalDuration { get; private set; }

        public void Start()
        {
            if (!_running)
            {
                _startTime = Process.GetCurrentProcess().TotalProcessorTime;
                _running = true;
            }
        }

        public void Stop()
        {
            if (_running)
            {
                TotalDuration += Process.GetCurrentProcess().TotalProcessorTime - _startTime;
                _running = false;
            }
        }
    }
}
