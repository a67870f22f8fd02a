using System.Globalization;
using System.Threading;

namespace Lanlavik.Globalization
{
    //https://stackoverflow.com/questions/577444/how-to-set-xaml-uicultureinfo-property-at-runtime
    /// CultureHelper. Allows to modify the Thread culture
    /// after its creation.
    /// 
    static class CultureHelper
    {
        /// <summary>
        /// Changes current culture information of the thread.
        /// </summary>
        /// <param name="cultureName">The culture code (ISO 2 letters)</param>
        public static void DefineCurrentCulture(string cultureName)
        {
            Requires.NotNullOrEmpty(cultureName, "cultureName");
            // CreateSpecificCulture turns a neutral name such as "fr" into a specific culture such
            // as "fr-FR", so "th" arrives here as "th-TH".
            CultureInfo culture = CultureInfo.CreateSpecificCulture(cultureName);

            ChangeDefaultCalendarIfNecessary(culture);

            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
        }

        private static void ChangeDefaultCalendarIfNecessary(CultureInfo newCultureInfo)
        {
            // Exact name match. Thai defaults to the Buddhist calendar, whose years run 543 ahead
            // of Gregorian ones.
            if (Equals(newCultureInfo.Name, "th-TH"))
            {
                newCultureInfo.DateTimeFormat.Calendar = new GregorianCalendar();
            }
        }
    }



}
