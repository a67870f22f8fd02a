/*
 * Named alarm actions: Display and Audio are predefined, and the internal constructor lets parsing
 * create actions with other names.
 */
using System;

namespace Limilabs.Mail.Appointments
{
    [Serializable]
    public class AlarmAction : BasicConstant
    {
        internal AlarmAction(string name) : base(name)
        {}

        public static AlarmAction Display = new AlarmAction("DISPLAY");
        public static AlarmAction Audio = new AlarmAction("AUDIO");
    }
}
