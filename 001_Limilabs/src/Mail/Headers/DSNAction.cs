/*
 * Defines named action values for delivery status notifications. The constructor is internal, so
 * code outside this assembly can only use the five static instances declared here.
 */
namespace Limilabs.Mail.Headers
{
    [System.Serializable]
    public class DSNAction : BasicConstant
    {
        internal DSNAction(string name) : base(name) { }

        // http://www.ietf.org/rfc/rfc3464.txt (section 2.3.3)
        public static readonly DSNAction Failed = new DSNAction("failed");
        public static readonly DSNAction Delayed = new DSNAction("delayed");
        public static readonly DSNAction Delivered = new DSNAction("delivered");
        public static readonly DSNAction Relayed = new DSNAction("relayed");
        public static readonly DSNAction Expanded = new DSNAction("expanded");
    }
}
