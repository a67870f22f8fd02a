using System;
using Lanlavik.Progiciel.Data.Treatment;


namespace Lanlavik.Progiciel.Data.Treatment
{
    /// <summary>
    /// Paramètres de l'écran d'exploitation.
    /// </summary>
    public class TreatmentDetailParameters
    {
        /// <summary>
        /// Récupère ou définit le traitement.
        /// </summary>
        public TreatmentReport TreatmentReport { get; set; }
        /// <summary>
        /// Récupère ou définit le libelle spécifique.
        /// </summary>
        public string SpecificLabel { get; set; }
        /// <summary>
        /// Récupère ou définit l'Url d'aide.
        /// </summary>
        public Uri TreatmentHelpUrl { get; set; }
        /// <summary>
        /// Permet de savoir si le bouton d'aide est visible.
        /// </summary>
        public bool IsTreatmentHelpButtonVisible => TreatmentHelpUrl != null && !string.IsNullOrEmpty(TreatmentHelpUrl.ToString());
    }
}
