/*
 * Converts a comma-separated list of dates or date-times between a PdiHeader and a list of
 * DateTime values, along with a time zone id and an all-day flag. Parse reads the VALUE and TZID
 * key parameters and parses each item through VDateTime. CreateHeader writes the same parameters
 * and items back.
 */
using System;
using System.Collections.Generic;
using Limilabs.Mail.PDI;

namespace Limilabs.Mail.Appointments
{
    class VDateTimeList
    {
        public Boolean IsAllDay { get; set; }
        public String TimeZomeId { get; set; }
        public List<DateTime> DateTimes { get; set; }

        public VDateTimeList()
        {
            DateTimes = new List<DateTime>();
        }

        public static VDateTimeList Parse(PdiHeader header)
        {
            var result = new VDateTimeList();

            // Only VALUE=DATE selects date-only parsing; a missing or different VALUE falls
            // through to the date-time branch.
            var valueType = header.GetKeyParameter("VALUE");
            if (valueType == "DATE")
            {
                foreach (var item in header.Value.Split(',') )
                {
                    var date = VDateTime.ParseDate(item);
                    // Items that fail to parse are skipped, so the list can be shorter than the
                    // comma count, or even empty.
                    if (date.HasValue)
                        result.DateTimes.Add(date.Value);
                }

                result.IsAllDay = true;
            }
            else
            {
                foreach (var item in header.Value.Split(','))
                {
                    var dateTime = VDateTime.ParseDateTime(item);
                    if (dateTime.HasValue)
                        result.DateTimes.Add(dateTime.Value);
                }

                result.IsAllDay = false;
            }

            // TZID is read whichever VALUE branch was taken.
            result.TimeZomeId = header.GetKeyParameter("TZID");

            return result;
        }

        public PdiHeader CreateHeader(string key)
        {
            // A null or empty id writes no TZID parameter.
            bool addTimeZone = !String.IsNullOrEmpty(TimeZomeId);

            var header = new PdiHeader(key);
            if (addTimeZone)
                header.KeyParameters.Add(new KeyValues("TZID", TimeZomeId));

            // IsAllDay chooses both the VALUE=DATE parameter and the date-only rendering, matching
            // the branch chosen in Parse.
            if (IsAllDay)
            {
                header.KeyParameters.Add(new KeyValues("VALUE", "DATE"));
                header.RawValue = String.Join(",",
                                              DateTimes.ConvertAll(x => VDateTime.RenderDate(x)).ToArray());
            }
            else
            {
                header.RawValue = String.Join(",",
                                              DateTimes.ConvertAll(x => VDateTime.RenderDateTime(x)).ToArray());
            }

            return header;
        }
    }
}
