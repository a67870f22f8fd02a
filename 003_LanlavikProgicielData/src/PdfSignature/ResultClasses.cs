/*
 * Internal result shapes with no JsonProperty attributes, so Newtonsoft matches JSON keys to the
 * property names, ignoring case when reading.
 */
using System.Collections.ObjectModel;

namespace Lanlavik.Progiciel.Data.PdfSignature
{
    internal class ResultCallbackUrl
    {
        public string Url { get; set; }
    }

    internal class ResultOfficeAndUserTokens
    {
        public Collection<Office> Offices { get; set; }
        public Office Office { get; set; }
        public User User { get; set; }
    }
}
