using System.IO;

namespace Lanlavik.Progiciel.Data.Licence
{
    /// <summary>
    /// Contient des fonctionnalités spécifiques pour AmiCompta
    /// </summary>
    static class AmiComptaHelper
    {
        /// <summary>
        /// Retourne la licence correspondant à un stream fourni en paramètre
        /// </summary>
        /// <param name="licenceStream">Le stream contenant la licence souhaitée</param>
        /// <returns>La licence chargée depuis le stream</returns>
        static internal InstalledLicence GetInstalledLicenceFromStream(Stream licenceStream)
        {
            // Ensures the static constructor of DefaultLicenceKeys has run, so the keys are
            // registered before the licence is read.
            DefaultLicenceKeys.SetDefaultLicenceKeys();
            return LicenceDataContainer.GetInstalledLicenceFromStream(licenceStream);
        }
    }
}
