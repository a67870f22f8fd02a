/*
 * Declares storage for monthly used volumes per licence: reading the last collection date, saving
 * collections keyed by date, and setting the next periodic volumes reporting date.
 */
using System;
using System.Collections.Generic;
using Lanlavik.Data;

namespace Lanlavik.Progiciel.Data.Licence.CheckVolumes
{
    internal interface IMonthlyUsedVolumesDataProvider
    {
        DateTime? GetLastMonthlyUsedVolumesCollectionDate(string licenceId);
        void SetMonthlyUsedVolumeCollections(string licenceId, DateTime registerDate, Dictionary<DateTime, UsedVolumeCollection> monthlyUsedVolumeDictionary, out BusinessResult businessResult);
        void SetDelayBeforePeriodicVolumesReporting(DateTime? nextPeriodicVolumesReporting, InstalledLicence licence, out BusinessResult businessResult);
    }
}
