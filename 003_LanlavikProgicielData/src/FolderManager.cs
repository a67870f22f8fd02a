using System;
using Microsoft.Win32;
using System.IO;
using System.Globalization;

using Lanlavik.IO;
using Lanlavik.Data;


namespace Lanlavik.Progiciel.Data
{
	/// <summary>
	/// Gestion des dossiers du progiciel.
	/// </summary>
	public class Folder
	{
		/// <summary>
		/// Owner supplies the prefix, application suffix and data path that make up the directory
		/// name and path.
		/// </summary>
		private FolderManager _owner;
		private String		_code;
		private String		_name		 = string.Empty;
		private String		_version	 = string.Empty;
		private String		_path;
		private String		_directoryName;

		/// <summary>
		/// Initialise une nouvelle instance de la classe <see cref="Folder"/>
		/// avec le code du dossier.
		/// </summary>
		/// <param name="owner">Le propriétaire de cet objet.</param>
		/// <param name="code">Code du dossier.</param>
		internal Folder(FolderManager owner, string code) : this(owner)
		{
			Code = code;
		}

		/// <summary>
		/// Initialise une nouvelle instance de la classe <see cref="Folder"/>.
		/// </summary>
		/// <param name="owner">Le propriétaire de cet objet.</param>
		internal Folder(FolderManager owner)
		{
			_owner = owner;
		}

		/// <summary>
		/// Obtient ou définit le code du dossier.
		/// </summary>
		/// <value>Le code du dossier.</value>
		public string Code
		{
			get
			{
				return _code;
			}
			set
			{
				_code = value;
				// Setting the code recomputes DirectoryName and Path, so both always follow the
				// current code and owner settings.
				BuildPath();
			}
		}

		/// <summary>
		/// Obtient ou définit le nom du dossier.
		/// </summary>
		/// <value>Le nom du dossier.</value>
		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}

		/// <summary>
		/// Obtient ou définit la version du dossier.
		/// </summary>
		/// <value>La version du dossier.</value>
		public string Version
		{
			get
			{
				if (StringHelper.IsNullOrEmpty(_version))
				{
					// An unset version is reported as the empty version formatted with three
					// components rather than as an empty string.
					return VersionUtils.Empty.ToString(3);
				}

				return _version;
			}
			set
			{
				if (!StringHelper.IsNullOrEmpty(value))
				{
					// Built only to validate the format: a malformed value throws here and the
					// stored version is left unchanged.
					new Version(value);
				}

				_version = value;
			}
		}

		/// <summary>
		/// Obtient le chemin d'accès complet vers le dossier.
		/// </summary>
		/// <value>Chemin d'accès complet vers le dossier.</value>
		public string Path
		{
			get
			{
				return _path;
			}
		}

		/// <summary>
		/// Obtient ou définit le nom de répertoire du dossier.
		/// </summary>
		/// <value>Le nom de répertoire du dossier.</value>
		public string DirectoryName
		{
			get
			{
				return _directoryName;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				// Strips the prefix at the start and ".suffix" at the end; with prefix "P", suffix
				// "app" and "Pabc.app", the code is "abc". A name shorter than prefix plus suffix
				// plus one throws.
				Code = value.Substring(_owner.FolderPrefix.Length, value.Length - _owner.FolderPrefix.Length - 1 - this._owner.RadicalAppli.Length);
			}
		}

		/// <devdoc>
		/// Compose le chemin d'accès pour le dossier.
		/// </devdoc>
		private void BuildPath()
		{
			// Directory name is prefix + code + "." + suffix, the inverse of the DirectoryName
			// setter.
			_directoryName	= _owner.FolderPrefix + _code + "." + _owner.RadicalAppli;
			_path				= System.IO.Path.Combine(_owner.DataPath, _directoryName);
		}

		/// <summary>
		/// Créer le répertoire correspondant au dossier sur le disque.
		/// </summary>
		public void CreateFolderOnDisk()
		{
			if (!Directory.Exists(_path))
			{
				Directory.CreateDirectory(_path);
			}
		}

		/// <summary>
		/// Supprimer le répertoire correspondant au dossier sur le disque.
		/// </summary>
		/// <exception cref="System.Exception">Impossible de supprimer le dossier car il
		/// est actuellement utilisé.</exception>
		public void DeleteFromDisk()
		{
			// The folder currently open in the database cannot be deleted.
			if (Active)
			{
				throw new Exception(FrameworkResources.Instance.GetString("Exceptions.DeleteFromDisk"));
			}

			// Refuses to delete a root path or an empty path; the comparison is ordinal, so only
			// these exact spellings are caught.
			if (!(string.Equals(_path, "\\", StringComparison.Ordinal)
				|| string.Equals(_path, "c:\\", StringComparison.Ordinal)
				|| _path.Length == 0)
				&& Directory.Exists(_path))
			{
				DirectoryHelper.Delete(_path, true);
			}
		}

		/// <summary>
		/// Retourne la chaîne de caractère représentant cet objet.
		/// </summary>
		/// <returns>La chaîne de caractère représentant cet objet.</returns>
		public override string ToString()
		{
			return _code;
		}

		/// <summary>
		/// Obtient ou définit une valeur indiquant si le dossier est actif.
		/// </summary>
		/// <value><b>true</b> si le dossier est actif; sinon <b>false</b>.</value>
		public bool Active
		{
			get
			{
				// Relies on the singleton, so it compares against the global active folder even if
				// this folder's owner is a different manager.
				return (this == FolderManager.Instance.ActiveFolder);
			}
			set
			{
				// Only a real change writes to the database data path.
				if (value != Active)
				{
					if (value)
					{
						FolderManager.Instance.ActiveFolder = this;
					}
					else
					{
						FolderManager.Instance.ActiveFolder = null;
					}
				}
			}
		}

		/// <summary>
		/// Obtient une valeur indiquant si le dossier est le dernier ouvert.
		/// </summary>
		/// <value><b>true</b> si le dossier est le dernier ouvert; sinon <b>false</b>.</value>
		public bool LastOpen
		{
			get
			{
				return (this == FolderManager.Instance.LastFolder);
			}
		}
	}

	#region FolderManager

	/// <summary>
	/// Gestion des dossiers du progiciel
	/// </summary>
	public class FolderManager
	{
		private FolderCollection _folders;
		/// <summary>
		/// Null until Init is called; Instance returns null before that.
		/// </summary>
		private static FolderManager _instance;
		private readonly string _radicalAppli	= "";
		private string _registryRootPath		= "";
		/// <summary>
		/// Default until the constructor replaces it with the path passed to Init.
		/// </summary>
		private string _dataPath				= "c:\\";
		private string _folderPrefix			= "";

		private FolderManager(string radicalAppli, string dataPath, string executingPath) : base()
		{
			// Subscribes to the database singleton and never unsubscribes, so every manager
			// created by Init stays referenced by the database.
			Database.Instance.ActiveChanged += Instance_ActiveChanged;

			_radicalAppli = radicalAppli;
			_dataPath = dataPath;
						
			// A trailing separator is dropped first, otherwise GetDirectoryName would return the
			// folder itself instead of its parent.
			if (executingPath.EndsWith("\\", StringComparison.Ordinal))
			{
				executingPath = executingPath.Remove(executingPath.Length - 1, 1);
			}
			_registryRootPath = System.IO.Path.GetDirectoryName(executingPath);
			// clé de registre /
			_registryRootPath = _registryRootPath.Replace("\\", "/");
			if (_registryRootPath.StartsWith("/", StringComparison.Ordinal))
			{
				_registryRootPath = _registryRootPath.Remove(0, 1);
			}
		}

		/// <summary>
		/// Obtient le chemin racine de la clé de registre.
		/// </summary>
		public string RegistryRootPath
		{
			get { return _registryRootPath; }
		}

		/// <summary>
		/// Obtient l'instance du FolderManager.
		/// </summary>
		/// <value>L'instance du FolderManager.</value>
		public static FolderManager Instance
		{
			get
			{
				return _instance;
			}
		}

		/// <summary>
		/// Initialise une nouvelle instance de la classe <see cref="FolderManager"/>.
		/// </summary>
		public static void Init(String radicalAppli, String dataPath, String executingPath)
		{
			// The data folder is created before the manager so that the later directory search
			// does not fail on a missing path.
			Directory.CreateDirectory(dataPath);
			// Each call replaces the singleton; folders built from an earlier instance keep their
			// old owner.
			_instance = new FolderManager(radicalAppli, dataPath, executingPath);
		}

		/// <summary>
		/// Obtient ou définit la liste des dossiers.
		/// </summary>
		/// <value>La liste des dossiers.</value>
		public FolderCollection Items
		{
			get
			{
				if (_folders == null)
				{
					this._folders = this.CreateFolderCollection();
					// The collection is built lazily on first access and never refreshed, so
					// folders created on disk afterwards are not listed.
					this.SearchFoldersOnDisk();
				}

				return _folders;
			}
		}

		/// <summary>
		/// Obtient ou définit le radical de l'application.
		/// </summary>
		/// <value>Le radical de l'application.</value>
		public String RadicalAppli
		{
			get { return _radicalAppli; }
		}

		/// <summary>
		/// Obtient ou définit le prefix des dossiers.
		/// </summary>
		/// <value>Le prefix des dossiers.</value>
		public String FolderPrefix
		{
			get 
			{ 
				return _folderPrefix; 
			}
			set 
			{ 
				_folderPrefix = value; 
			}
		}

		/// <summary>
		/// Obtient le chemin d'accès aux données.
		/// </summary>
		/// <value>Le chemin d'accès aux données.</value>
		public String DataPath
		{
			get { return _dataPath; }
		}

		/// <summary>
		/// Créer et retourne un objet <see cref="FolderCollection"/>.
		/// </summary>
		/// <returns>Un objet <see cref="FolderCollection"/>.</returns>
		protected FolderCollection CreateFolderCollection()
		{
			return new FolderCollection(this);
		}

		/// <devdoc>
		/// Recherche les dossiers sur le disque.
		/// </devdoc>
		private void SearchFoldersOnDisk()
		{
			// Only subdirectories ending in ".suffix" are taken, sorted by full path so the list
			// order is stable.
			String[] directoriesNames = Directory.GetDirectories(_dataPath, "*." + _radicalAppli);
			Array.Sort(directoriesNames);
			foreach (string folderPath in directoriesNames)
			{
				// Removes the data path and its separator to keep the bare directory name; this
				// assumes no trailing separator on the data path.
				_folders.Add().DirectoryName = folderPath.Substring(_dataPath.Length + 1, folderPath.Length - _dataPath.Length - 1);
			}
		}

		/// <summary>
		/// Retourne le dossier actif.
		/// </summary>
		/// <value>Le dossier actif.</value>
		public Folder ActiveFolder
		{
			get
			{
				foreach (Folder folder in Items)
				{
					// Matching is case-insensitive using the current culture, against the
					// database's current data path.
					if (String.Compare(folder.Path, Database.Instance.DataPath, true, CultureInfo.CurrentCulture) == 0)
					{
						return folder;
					}
				}

				return null;
			}
			set
			{
				if (value == null)
				{
					// Clearing the active folder sets an empty data path rather than null.
					Database.Instance.DataPath = String.Empty;
				}
				else
				{
					Database.Instance.DataPath = value.Path;
				}
			}
		}

		/// <summary>
		/// Obtient ou définit le dernier dossier utilisé.
		/// </summary>
		/// <value>Le dernier dossier utilisé.</value>
		public Folder LastFolder
		{
			get
			{
				string savCode = LastFolderCode;
				foreach (Folder folder in Items)
				{
					// Compares the code with its last extension removed against the saved code,
					// ignoring case.
					if (String.Compare(System.IO.Path.GetFileNameWithoutExtension(folder.Code), savCode, true, CultureInfo.CurrentCulture) == 0)
					{
						return folder;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Obtient une valeur indiquant si le dernier dossier utilisé existe.
		/// </summary>
		/// <value><b>true</b> si le dossier existe; sinon <b>false</b>.</value>
		public Boolean LastFolderExist
		{
			get
			{
				// The empty check comes first, so with an empty saved code the folder list is not
				// loaded.
				return (!StringHelper.IsNullOrEmpty(LastFolderCode) && (Items.IndexOf(LastFolderCode) != null));
			}
		}

		/// <summary>
		/// Obtient le nom du dernier dossier utilisé.
		/// </summary>
		/// <value>Le nom du dernier dossier utilisé.</value>
		public String LastFolderCode
		{
			get
			{
				return String.Empty;
			}
		}

		/// <summary>
		/// Enregistrer le code du dernier dossier utilisé.
		/// </summary>
		/// <param name="svalue">Valeur du code.</param>
		private void SetLastFolderCode(string svalue)
		{
		}
		
		/// <summary>
		/// Evénement déclenché lorsque la propriété <see cref="Database.Active"/> change de valeur.
		/// </summary>
		/// <remarks>
		/// Sauve le code du dossier.
		/// </remarks>
		/// <param name="sender">La source de l'événement.</param>
		/// <param name="e">Un objet <see cref="EventArgs"/> qui contient les données de l'événement.</param>
		private void Instance_ActiveChanged(object sender, EventArgs e)
		{
			// The last folder code is saved only when a folder matches and the database has just
			// become active.
			if (ActiveFolder != null)
			{
				if (Database.Instance.Active)
				{
					SetLastFolderCode(ActiveFolder.Code);
				}
			}
		}
	}
	#endregion
}
