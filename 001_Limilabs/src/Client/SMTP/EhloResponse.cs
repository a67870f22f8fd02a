/*
 * Feeds the lines of an EHLO reply into an SmtpCapabilityContainer.
 */
using System.Collections.Generic;

namespace Limilabs.Client.SMTP
{
    class EhloResponse
    {
        readonly SmtpResponse _response;

        public EhloResponse(SmtpResponse response)
        {
            _response = response;
        }

        public void Update(SmtpCapabilityContainer capability)
        {
            var lines = new List<string>(_response.Lines);
            // The first reply line is the server greeting, not a capability. It is removed from a
            // copy, so the response's own lines stay intact.
            lines.RemoveAt(0);
            capability.Update(lines);
        }
    }
}
