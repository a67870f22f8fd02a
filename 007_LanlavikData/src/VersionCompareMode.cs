using System;

namespace Lanlavik.Data
{
    /// <summary>
    /// Nombre de champs d'une version pris en compte dans une comparaison.
    /// </summary>
    public enum VersionCompareMode
    {
        Major = 1,
        Minor = 2,
        Build = 3,
        Revision = 4,
    }

    /// <summary>
    /// Comparaison de versions selon un <see cref="VersionCompareMode"/>.
    /// </summary>
    public static class VersionCompareExtensions
    {
        /// <summary>Compare les champs de deux versions jusqu'à celui que désigne le mode.</summary>
        public static int CompareTo(this Version version, Version other, VersionCompareMode mode)
        {
            return VersionHelper.CompareTo(version, other, (int)mode);
        }
    }
}
