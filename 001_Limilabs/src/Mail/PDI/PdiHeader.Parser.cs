using Limilabs.Infrastructure;

namespace Limilabs.Mail.PDI
{
    /// <summary>
    /// This class handles parsing of pdi header, such as content-type.
    /// </summary>
    internal class PdiHeaderParser
    {
        /// <summary>
        /// PDI header (such as content-type) parser.
        /// </summary>
        /// <param name="header">Unfolded header e.g. content-type: multipart/mixed; boundary=abc</param>
        /// <returns>PdiHeader parsed.</returns>
        public PdiHeader Parse(string header)
        {
            // Each call parses into a new PdiHeader, so results share no state.
            return new PdiHeader().Parse(header);
        }
    }
}
