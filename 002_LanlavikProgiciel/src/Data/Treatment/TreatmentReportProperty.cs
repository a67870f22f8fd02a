using System;

namespace Lanlavik.Progiciel.Data.Treatment
{
    /// <summary>
    /// Enum des propriétés gérées par les rapports de traitements
    /// </summary>
    public enum TreatmentReportProperty
    {
        /// <summary>
        /// Explicit numeric values so the properties keep fixed ids when stored or exchanged.
        /// </summary>
        TreatmentState = 0,
        
        StartDT = 1,
        
        EndDT = 2,
        
        Title = 3,
        
        FunctionalId = 4,
        
        Grouping = 5,
        
        UserCode = 6,
        
        ComputerName = 7,
        
        TreatmentTypeId = 8,
        
        VersionApplication = 9,
        
        /// <summary>
        /// New properties should take the next number so existing values are not changed.
        /// </summary>
        Comment = 10
    }
}
