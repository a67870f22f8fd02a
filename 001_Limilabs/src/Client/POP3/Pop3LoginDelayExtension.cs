using System;

namespace Limilabs.Client.POP3
{
    /// <summary>Defines LOGIN-DELAY capability.</summary>
    [Serializable]
    public class Pop3LoginDelayExtension : Pop3Extension
    {
        /// <summary>Gets login delay value in seconds.</summary>
        public TimeSpan Value { get; private set; }

        /// <summary>Initializes a new instance of the <see cref="Pop3LoginDelayExtension" /> class.</summary>
        internal Pop3LoginDelayExtension()
            : base("LOGIN-DELAY")
        {
        }

        internal override void Parse(string value)
        {
            // The value is whole seconds, so "900" gives 15 minutes; a qualifier word after the
            // seconds (e.g. "900 USER") is ignored. Text that is not a number makes int.Parse throw.
            Value = TimeSpan.FromSeconds(int.Parse(value.Trim().Split(' ')[0]));
        }
    }
}
