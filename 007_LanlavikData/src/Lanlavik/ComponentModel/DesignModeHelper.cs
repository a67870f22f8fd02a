using System.ComponentModel;

namespace Lanlavik.ComponentModel
{
    /// <summary>
    /// Indique si le code s'exécute dans un concepteur visuel.
    /// </summary>
    public static class DesignModeHelper
    {
        /// <summary>Vrai en mode conception.</summary>
        public static bool IsInDesignMode
        {
            get { return LicenseManager.UsageMode == LicenseUsageMode.Designtime; }
        }
    }
}
