using Lanlavik.Data;
using Lanlavik.Resources;

namespace Lanlavik.Progiciel.Data.Treatment
{
    /// <summary>
    /// Etats d'un traitement
    /// </summary>
    [EnumDescription("ReferenceResources.IP.TreatmentState")]
    public enum TreatmentState
    {
        /// <summary>
        /// Traitement démarré
        /// </summary>
        [EnumValueDescription("0", ResourcesSource.Framework, 0)]
        Started = 0,

        /// <summary>
        /// Traitement réussi
        /// </summary>
        [EnumValueDescription("1", ResourcesSource.Framework, 1)]
        Ok = 1,

        /// <summary>
        /// Traitement en échec
        /// </summary>
        [EnumValueDescription("2", ResourcesSource.Framework, 2)]
        KO = 2,

        /// <summary>
        /// Traitement annulé
        /// </summary>
        [EnumValueDescription("3", ResourcesSource.Framework, 3)]
        Canceled = 3,

        /// <summary>
        /// Traitement terminé avec avertissements
        /// </summary>
        [EnumValueDescription("4", ResourcesSource.Framework, 4)]
        Warning = 4
    }
}
