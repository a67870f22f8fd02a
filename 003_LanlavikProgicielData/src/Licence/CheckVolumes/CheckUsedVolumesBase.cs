using System;

using Lanlavik.Data;
using Lanlavik.Progiciel.Data.Licence;
using Lanlavik.Progiciel.Data.Licence.CheckVolumes;

namespace Lanlavik.Progiciel.Data.Licence.CheckVolumes {
  /// <summary>
  /// Class used in the Progiciel Data to create volumes check.
  /// </summary>
  public abstract class CheckUsedVolumesBase {
    #region Propriétés publiques

    /// <summary>
    /// Check if one volume is exhausted.
    /// </summary>
    /// <value>A boolean if a volume is exhausted.</value>
    public bool AtLeastOneVolumeExhausted { get; set; }
    #endregion

    #region Méthodes abstraites
    /// <summary>
    /// Method that allow to known if a volume is exhausted implementing a change. 
    /// </summary>
    /// <param name="usedVolume">The UsedVolume to verified</param>
    /// <returns>Return a boolean</returns>
    public virtual bool CheckInstalledVolumeExhausted (UsedVolume usedVolume) {
      // Si la valeur installée est "illimitée", on court circuite le test.
      // Illimité = -1.
      if (usedVolume.InstalledValue == -1) {
        return false;
      }
      return usedVolume.Value > usedVolume.InstalledValue;
    }


    /// <summary>
    /// Method that collect UsedVolume exhausted
    /// </summary>
    /// <param name="usedVolumes">The volume that can be exhausted</param>
    /// <returns>Return a BusinessResult</returns>
    public abstract BusinessResult CollectUsedVolumes (UsedVolumeCollection usedVolumes);

    /// <summary>
    /// Method that collect UsedVolume exhausted (month)
    /// </summary>
    /// <param name="month">the concerned month</param>
    /// <param name="usedVolumes">The monthly volume that can be exhausted</param>
    /// <returns>Return a BusinessResult</returns>
    public abstract BusinessResult CollectMonthlyUsedVolumes (DateTime month, UsedVolumeCollection usedVolumes);

    /// <summary>
    /// Method that send CollectUsedVolumes and after implement CheckInstalledVolumeExhausted on every UsedVolume in UsedVolumeCollection
    /// </summary>
    /// <param name="usedVolumes">The volume that can be exhausted</param>
    internal void CheckUsedVolumes (UsedVolumeCollection usedVolumes) {
      // The result of CollectUsedVolumes is ignored; only the values filled into usedVolumes are
      // checked.
      CollectUsedVolumes(usedVolumes);
      foreach (UsedVolume usedVolume in usedVolumes) {
        // On vérifie si le volume utilisé a dépassé la limite autorisée.
        usedVolume.Exhausted = CheckInstalledVolumeExhausted(usedVolume);
        // The flag is never reset here, so once one volume has been exhausted it stays true for
        // later checks on the same instance.
        AtLeastOneVolumeExhausted = AtLeastOneVolumeExhausted || usedVolume.Exhausted;
      }
    }
    /// <summary>
    /// Mehod to prepare
    /// </summary>
    public abstract void Prepare ();

    #endregion

    #region méthodes statiques

    /// <summary>
    /// Sets which type CheckUsedVolumesCore uses to check volumes.
    /// </summary>
    public static void SetCheckUsedVolumeClass (Type type) {
      CheckUsedVolumesCore.CheckUsedVolumeClass = type;
    }

    #endregion

  }
}
