/*
 * Lists target countries, each tagged with an EnumValueDescription whose first argument is empty
 * and whose second is the member name in lower case. No member has an explicit value, so the order
 * of members sets their numbers.
 */
using Lanlavik.Data;
using Lanlavik.Resources;

namespace Lanlavik.Progiciel.Data.PostalAddress
{
    /// <summary>
    /// Enum TargetCountries
    /// </summary>
    public enum TargetCountries
    {
        /// <summary>
        /// OT is the first member, so it is 0, FR is 1 and NL is 2.
        /// </summary>
        [EnumValueDescription("", "ot")]
        OT,
        [EnumValueDescription("", "fr")]
        FR,
        [EnumValueDescription("", "nl")]
        NL,
        [EnumValueDescription("", "be")]
        BE,
        [EnumValueDescription("", "de")]
        DE,
        [EnumValueDescription("", "ch")]
        CH,
        [EnumValueDescription("", "it")]
        IT,
        [EnumValueDescription("", "es")]
        ES,
        [EnumValueDescription("", "pt")]
        PT,
        [EnumValueDescription("", "ca")]
        CA,
        [EnumValueDescription("", "gb")]
        GB,
        [EnumValueDescription("", "ro")]
        RO,
        [EnumValueDescription("", "gp")]
        GP,
        [EnumValueDescription("", "bl")]
        BL,
        [EnumValueDescription("", "mf")]
        MF,
        [EnumValueDescription("", "mq")]
        MQ,
        [EnumValueDescription("", "gf")]
        GF,
        [EnumValueDescription("", "re")]
        RE,
        [EnumValueDescription("", "pm")]
        PM,
        [EnumValueDescription("", "yt")]
        YT,
        [EnumValueDescription("", "wf")]
        WF,
        [EnumValueDescription("", "pf")]
        PF,
        [EnumValueDescription("", "nc")]
        NC,
        /// <summary>
        /// MC is the last of 24 members, so it is 23. Adding a member after it keeps every earlier
        /// value unchanged, while inserting one above shifts all the members that follow.
        /// </summary>
        [EnumValueDescription("", "mc")]
        MC
    }
}
