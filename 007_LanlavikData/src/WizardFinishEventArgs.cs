using System;

namespace Lanlavik.Data
{
    /// <summary>
    /// Eventargs du wizard
    /// </summary>
    public class WizardFinishEventArgs : EventArgs
    {
        /// <summary>
        /// Success
        /// </summary>
        public bool Success { get; set; }

        /// <remarks/>
        public WizardFinishEventArgs(){}
    }
}
