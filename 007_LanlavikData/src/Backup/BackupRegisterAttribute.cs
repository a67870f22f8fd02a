using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Lanlavik.Data.Backup
{
    /// <summary>
    /// Attribut utilisé pour l'enregistrement d'un fournisseur de descriptions d'archive
    /// les différentes méthodes / propriétés en static visent à superviser une liste (un dictionnaire en l'occurence)
    /// où l'on enregistre la correspondance des classes de BackupProvider en fonction d'un identifiant de type string
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public sealed class BackupRegisterAttribute : Attribute
    {
        /// <summary>
        /// Structure référençant la liste des couples id-type du BackupProvider
        /// </summary>
        public static Dictionary<String, String> _registerClassList;

        /// <summary>
        /// Structure référençant la liste des couples id-type du BackupProvider
        /// </summary>
        public static Dictionary<String, String> RegisterClassList
        {
            // Lazily created with no locking, so concurrent first access can build two
            // dictionaries and lose entries.
            get
            {
                if (_registerClassList == null)
                {
                    _registerClassList = new Dictionary<String, String>();
                }
                return _registerClassList;
            }
        }

        /// <summary>
        /// Identifiant du BackupProvider enregistré
        /// </summary>
        private readonly String _id = String.Empty;

        /// <summary>
        /// Identifiant du BackupProvider enregistré
        /// </summary>
        public String Id { get { return _id; } }

        /// <summary>
        /// Pour reférencer le BackupProvider utilisé par défaut au démarrage de l'application (le provider de web)
        /// </summary>
        public static String IdDefaultProvider;

        /// <summary>
        /// L'instance de BackupProvider enregistrée est elle celle pour laquelle
        /// il faut appliquer la méthode ActiverDefault de la classe BackupServices
        /// </summary>
        private readonly Boolean _isDefault;

        /// <summary>
        /// L'instance de BackupProvider enregistrée est elle celle pour laquelle
        /// il faut appliquer la méthode ActiverDefault de la classe BackupServices
        /// </summary>
        public Boolean IsDefault { get { return _isDefault; } }

        /// <summary>
        /// Constructeur d'un BackupRegisterAttribute
        /// </summary>        
        /// <param name="id">id de la méthode à supporter BackupProvider à superviser</param>
        public BackupRegisterAttribute(string id) : this(id, false) { }

        /// <summary>
        /// Constructeur d'un BackupRegisterAttribute
        /// </summary>        
        public BackupRegisterAttribute(string id, Boolean isDefault)
        {
            _id = id;
            _isDefault = isDefault;
        }
    }
}
