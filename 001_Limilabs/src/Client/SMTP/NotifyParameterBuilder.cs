/*
 * Builds the SMTP NOTIFY parameter from DeliveryNotificationOptions flags, and returns null when
 * no notification was asked for.
 */
using System.Collections.Generic;

namespace Limilabs.Client.SMTP
{
    class NotifyParameterBuilder
    {
        readonly DeliveryNotificationOptions _options;

        public NotifyParameterBuilder(DeliveryNotificationOptions options)
        {
            _options = options;
        }

        internal CommandParameter CreateParameter()
        {
            if (_options == DeliveryNotificationOptions.None)
                return null;

            var parts = new List<string>();
            // NEVER excludes the other keywords, so when it is set any success, failure or delay
            // flags are ignored.
            if (HasFlag(DeliveryNotificationOptions.Never))
            {
                parts.Add("NEVER");
            }
            else
            {
                if (HasFlag(DeliveryNotificationOptions.OnSuccess))
                    parts.Add("SUCCESS");
                if (HasFlag(DeliveryNotificationOptions.OnFailure))
                    parts.Add("FAILURE");
                if (HasFlag(DeliveryNotificationOptions.Delay))
                    parts.Add("DELAY");
            }

            // Keywords are comma-joined in a fixed order, so OnFailure plus OnSuccess gives
            // "SUCCESS,FAILURE".
            string value = string.Join(",", parts.ToArray());

            return new CommandParameter("NOTIFY", value);
        }

        bool HasFlag(DeliveryNotificationOptions option)
        {
            // True when any bit of option is present in the stored flags.
            return (_options & option) > 0;
        }
    }
}
