/*
 * Data-contract record of one SQL command: its text, a captured stack trace and when it ran.
 */
using System;
using System.Runtime.Serialization;

namespace Lanlavik.Data
{
    [DataContract]
    public class SqlQuery
    {
        [DataMember]
        public string CommandText { get; set; }

        [DataMember]
        public string StackTrace { get; set; }

        [DataMember]
        public DateTime ExecutedDate { get; set; }
    }
}
