using System.Collections.Generic;
using System.Runtime.Serialization;
namespace Lanlavik.Data.FormatState
{
    /// <summary>
    /// Classe racine représentant l'état d'une interface utilisateur.
    /// Cette été peut être sauvegardé pour pouvoir être utilisé par la suite pour redonner à une interface le format qu'il avait à un instant donné.
    /// </summary>
    [DataContract]
    [KnownType(typeof(List<FormatStateElementBase>))]
    [KnownType(typeof(MainFormatState))]
    [KnownType(typeof(DisplayDataControlFormatState))]
    [KnownType(typeof(ExtendedDataGridFormatState))]
    [KnownType(typeof(DisplayDataItemsControlFormatState))]
    [KnownType(typeof(UIFormFormatState))]
    [KnownType(typeof(ContentControlFormatState))]
    [KnownType(typeof(ExtendedExpanderFormatState))]
    [KnownType(typeof(UIFormLookupControlFormatState))]
    [KnownType(typeof(WizardFormatState))]
    public class MainFormatState
    {
        /// <summary>
        /// The KnownType list lets DataContractSerializer read these subtypes from FormatStates. An
        /// unlisted subtype fails to deserialize. The list is not created here, and Clone accepts it
        /// null.
        /// </summary>
        private List<FormatStateElementBase> _formatStates;

        /// <summary>
        /// Obtient ou définie la liste des états d'éléments internes ajoutées à cet objet (utilisé pour la sérialisation).
        /// </summary>
        [DataMember]
        public List<FormatStateElementBase> FormatStates
        {
            get { return _formatStates; }
            set { _formatStates = value; }
        }

        /// <summary>
        /// Obtient ou définie le nom du modèle à utiliser pour cet objet.
        /// </summary>
        [DataMember]
        public string ModelName
        {
            get;
            set;
        }

        /// <summary>
        /// Obtient ou définie l'indicateur que l'élément a été le sujet d'un changement.
        /// </summary>
        [DataMember]
        public bool HasChanged
        {
            get;
            set;
        }

        /// <summary>
        /// Obtient ou définie la version technique de l'objet.
        /// </summary>
        [DataMember]
        public string TechnicalVersion
        {
            get;
            set;
        }

        /// <summary>
        /// Obtient ou définie l'identifiant de la branche d'ergonomie.
        /// </summary>
        [DataMember]
        public string IdForm
        {
            get;
            set;
        }
        
        /// <summary>
        /// Initialise une nouvelle instance de l'objet <see cref="MainFormatState"/>
        /// </summary>
        public MainFormatState()
        {
            // DataContractSerializer does not run this constructor, so deserialized states take
            // these values only from the stored data.
            TechnicalVersion = "1.0";
            IdForm = "Main";
            HasChanged = false;
        }

        /// <summary>
        /// Retourne un clone de l'état de formatage.
        /// </summary>
        /// <returns>Un clone de l'état de formatage.</returns>
        public MainFormatState Clone()
        {
            // MemberwiseClone copies ModelName, HasChanged, TechnicalVersion and IdForm. The list
            // is then replaced, so the clone and the source never share it.
            MainFormatState clone = (MainFormatState)this.MemberwiseClone();
            clone.FormatStates = new List<FormatStateElementBase>();
            foreach (var subFormatState in this.FormatStates ?? new List<FormatStateElementBase>())
            {
                // Depth depends on each child's Clone override. The base version copies only
                // references.
                clone.FormatStates.Add(subFormatState.Clone());
            }
            return clone;
        }

    }
}
