/*
 * A serializable data contract describing one planned maintenance window: its Id key, state,
 * planned begin and end, planned duration and type. The type selects which alert and warning
 * message resource keys apply.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.Serialization;
using Lanlavik.Data;

namespace Lanlavik.Data.Maintenance
{
    [DataContract]
    public class MaintenancePlanning
    {
        [DataMember, Key]
        public Guid Id { get; set; }

        [DataMember]
        public MaintenanceState State { get; set; }

        [DataMember]
        public DateTime PlannedBegin { get; set; }

        [DataMember]
        public DateTime PlannedEnd { get; set; }

        [DataMember]
        public int PlannedDuration { get; set; }

        [SuppressMessage("Microsoft.Naming", "CA1721:PropertyNamesShouldNotMatchGetMethods")]
        [DataMember]
        public MaintenanceType Type { get; set; }

        #region Public Method(s)

        public string AlertMessageId
        {
            get
            {
                // The key is built from the enum name in invariant culture, so a Type member named
                // X gives Maintenance.PlanningMessages.XAlertMessage. WarningMessageId follows the
                // same pattern.
                return string.Format(CultureInfo.InvariantCulture, "Maintenance.PlanningMessages.{0}AlertMessage", this.Type.ToString());
            }
        }

        public string WarningMessageId
        {
            get
            {
                return string.Format(CultureInfo.InvariantCulture, "Maintenance.PlanningMessages.{0}WarningMessage", this.Type.ToString());
            }
        }

        #endregion
    }
}
