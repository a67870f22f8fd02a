/*
 * Defines the three fixed priority values "urgent", "normal" and "non-urgent" as BasicConstant
 * instances; the internal constructor means code outside the assembly cannot create further
 * values.
 */
using System;
using Limilabs.Infrastructure;
using Limilabs.Mail.Headers.Infrastructure;

namespace Limilabs.Mail.Headers
{
    [Serializable]
    public class MimePriority : BasicConstant
    {
        public static MimePriority Urgent = new MimePriority("urgent");
        public static MimePriority Normal = new MimePriority("normal");
        public static MimePriority NonUrgent = new MimePriority("non-urgent");

        internal MimePriority(string name) : base(name)
        {
        }
    }
}
