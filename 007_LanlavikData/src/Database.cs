using System;
using System.Diagnostics.CodeAnalysis;
#if Framework4
using System.IO.Compression;
#endif
namespace Lanlavik.Data
{
    /// <summary>
    /// Représente la base de données en cours d'utilisation
    /// </summary>
	public class Database
	{
        private static Database _instance;
        private bool _active;
        private string _dataPath = string.Empty;
        
        /// <summary>
        /// Constructeur de classe
        /// </summary>
        protected Database()
		{
        }
        /// <summary>
        /// Propriété Instance
        /// </summary>
        public static Database Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Database();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Chemin sur le disque des fichiers de données
        /// </summary>
        public string DataPath
        {
            get
            {
                return _dataPath;
            }
            set
            {
                if (!string.Equals(_dataPath, value, StringComparison.Ordinal))
                {
                    Close();
                    _dataPath = value;
                }
            }
        }

        /// <summary>
        /// Méthode Close
        /// </summary>
        public void Close()
        {
            if (_active)
            {
                _active = false;
                OnActiveChanged();
            }
        }

        /// <summary>
        /// Méthode Open
        /// </summary>
        public void Open()
        {
            if (!_active)
            {
                _active = true;
                OnActiveChanged();
            }
        }


        private void OnActiveChanged()
        {
            if (ActiveChanged != null)
            {
                ActiveChanged(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Evénement ActiveChanged
        /// </summary>
        public event EventHandler ActiveChanged;
        /// <summary>
        /// Propriéte Active
        /// </summary>
        public bool Active
        {
            get { return _active; }
        }
    }
}
