using Lanlavik.Data;
using Lanlavik.Resources;

namespace Lanlavik.Progiciel.Data.Licence
{
    /// <summary>
    /// Kinds of client to use during create a new licence.
    /// </summary>
	[EnumDescription("Licence.ClientKind")]
    public enum ClientKind
    {
        /// <summary>
        /// It is for an Lanlavik demo.
        /// </summary>
        [EnumValueDescription("Lanlavik", ResourcesSource.Framework)]
        Lanlavik = 0,
        /// <summary>
        /// It is for Lanlavik provider to permit installation by his provider.
        /// </summary>
        [EnumValueDescription("Provider", ResourcesSource.Framework)]
        Provider = 1,
        /// <summary>
        /// It is for individual client.
        /// </summary>
        [EnumValueDescription("Individual", ResourcesSource.Framework)]
        Individual = 2,
        /// <summary>
        /// Install for school.
        /// </summary>
        [EnumValueDescription("School", ResourcesSource.Framework)]
        School = 3,
        [EnumValueDescription("Mandat", ResourcesSource.Framework)]
        Mandat = 4,
    }
}
