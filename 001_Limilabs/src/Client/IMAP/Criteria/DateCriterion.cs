/*
 * Renders a date search key such as ON or SINCE, a space, and then the date in IMAP form, with the
 * time of day dropped.
 */
using System;
using System.Globalization;
using Limilabs.Infrastructure;

// ReSharper disable CheckNamespace
namespace Limilabs.Client.IMAP.Criteria
// ReSharper restore CheckNamespace
{
    class DateCriterion : ICriterion
    {
        readonly string _key;
        readonly DateTime _dateTime;

        public DateCriterion(string key, DateTime dateTime)
        {
            _key = key;
            _dateTime = dateTime;
        }

        #region ICriterion Members

        public void Render(ImapCommand command)
        {
            command.AddCommand(_key);
            command.AddCommand(" ");
            // Invariant culture keeps English month abbreviations whatever the thread culture is,
            // so day 5 of March renders as 05-Mar followed by the four-digit year; this is also
            // why IsASCII checks only the key.
            command.AddCommand(_dateTime.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture));
        }

        public bool IsASCII()
        {
            return _key.IsASCII();
        }

        #endregion
    }
}
