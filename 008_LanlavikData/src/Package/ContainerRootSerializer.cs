using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Globalization;
using Lanlavik.Data;
using Lanlavik.Data.Backup;
using Lanlavik.IO;

namespace Lanlavik.Data.Package
{
	/// <summary>
	/// Serializeur d'un conteneur racine.
	/// </summary>
	public class ContainerRootSerializer : ContainerRootSerializerBase
	{
		/// <summary>
		/// Format de l'identification d'une donnée.
		/// </summary>
		private const string FormatIdElement = "DataElement_{0}";

		/// <summary>
		/// Libellé permettant de reconnaître les données de version.
		/// </summary>
		private const string NameEntryVersion = "Version";

		/// <summary>Flux est <c>true</c> si package est sa propriétaire</summary>
		private readonly bool _isOwnedStreamPackage;

		/// <summary>Structure du package.</summary>
		private Stream _containerStream;

		/// <summary>Stub du fichier exécutable auto-extractible.</summary>
		private readonly string _execStub;

		/// <summary>
		/// Constructeur.
		/// </summary>
		/// <param name="path">Le nom de fichier du stockage.</param>
		public ContainerRootSerializer(string path) : this(path, null) {}

		/// <summary>
		/// Bibliotèque contenant les données.
		/// </summary>
		private IFileSetWriter _fileSetWrite = null;

		/// <summary>
		/// Bibliotèque contenant les données.
		/// </summary>
		private IFileSetReader _fileSetReader = null;

		/// <summary>
		/// Constructeur.
		/// </summary>
		/// <param name="path">Le nom de fichier du stockage.</param>
		/// <param name="execStub">Le chemin du stub à utiliser pour le fichier .exe auto-extractible.</param>
		/// <remarks>L'action automatique d'appeler <see cref="Close" /> reste à la charge du <paramref name="containerRoot" />;
		/// il ne faut donc pas utiliser le serializer en dehors du contexte d'un appel de la méthode <see cref="ContainerRootProvider.Backup" />.
		/// Par contre cet appel peut être différé, la scénario suivant est permis :
		/// <example>
		/// <code>
		/// containerRoot.Serializer = new ContainerRootSerializer("path");
		/// containerRoot.BackupDonnes();
		/// </code>
		/// </example></remarks>
		public ContainerRootSerializer(string path, string execStub)
		{
			_execStub = execStub;

			// A null or empty path is rejected before any file is touched; the path constructor
			// always owns the stream it opens.
			if(string.IsNullOrEmpty(path))
				throw new ArgumentNullException("path", "The file's name can not be void.");

			_isOwnedStreamPackage = true;

			// An existing file is opened read-only and loaded through a reader; a missing file is
			// created read-write and loaded through a writer.
			FileMode fm = FileMode.Open;
			FileAccess fa = FileAccess.Read;
			if(!File.Exists(path))
			{
				fm = FileMode.Create;
				fa = FileAccess.ReadWrite;
			}

			// On I/O, security or access failures the serializer is left with no writer, reader or
			// stream, so a later Close with modifications throws rather than writing.
			try
			{
				System.IO.FileStream fileStream1 = new FileStream(path, fm, fa);
				LoadPackage(fileStream1, fm, fa);
			}
			catch(IOException)
			{
				_fileSetWrite = null;
				_fileSetReader = null;
				_containerStream = null;
			}
			catch(System.Security.SecurityException)
			{
				_fileSetWrite = null;
				_fileSetReader = null;
				_containerStream = null;
			}
			catch(UnauthorizedAccessException)
			{
				_fileSetWrite = null;
				_fileSetReader = null;
				_containerStream = null;
			}
		}

		/// <summary>
		/// Constructeur.
		/// </summary>
		/// <param name="streamPackage">Un flux contenant uniquement un package.</param>
		/// <param name="execStub">Le chemin du stub à utiliser pour le fichier .exe auto-extractible.</param>
		/// <remarks>L'action automatique d'appeler <see cref="Close" /> reste à la charge du <paramref name="containerRoot" />;
		/// il ne faut donc pas utiliser le serializer en dehors du contexte d'un appel de la méthode <see cref="ContainerRootProvider.Backup" />.
		/// Par contre cet appel peut être différé, la scénario suivant est permis :
		/// <example>
		/// <code>
		/// containerRoot.Serializer = new ContainerRootSerializer(new MemoryStream());
		/// containerRoot.BackupDonnes();
		/// </code>
		/// </example></remarks>
		public ContainerRootSerializer(Stream streamPackage, string execStub) : base(streamPackage)
		{
			_execStub = execStub;
		}
		/// <summary>
		/// Constructeur.
		/// </summary>
		/// <param name="streamPackage">Un flux contenant uniquement un package.</param>
		/// <remarks>L'action automatique d'appeler <see cref="Close" /> reste à la charge du <paramref name="containerRoot" />;
		/// il ne faut donc pas utiliser le serializer en dehors du contexte d'un appel de la méthode <see cref="ContainerRootProvider.Backup" />.
		/// Par contre cet appel peut être différé, la scénario suivant est permis :
		/// <example>
		/// <code>
		/// containerRoot.Serializer = new ContainerRootSerializer(new MemoryStream());
		/// containerRoot.BackupDonnes();
		/// </code>
		/// </example></remarks>
		public ContainerRootSerializer(Stream streamPackage) : this(streamPackage, null)
		{
		}

		#region Gestion du cycle de vie
		/// <summary>
		/// Réalise la désallocation des ressources qui sont comptés par le ramassemiettes.
		/// </summary>
		protected override void DisposeManagedResources()
		{
			base.DisposeManagedResources();
			Close();
		}

		/// <summary>
		/// Réalise la désallocation des ressources qui ne sont pas comptés par le ramassemiettes.
		/// </summary>
		protected override void DisposeUnmanagedResources()
		{
		}
		#endregion

		#region Chargement du groupe de fichiers
		/// <summary>
		/// Charge le package.
		/// </summary>
		/// <param name="streamPackage">Le flux contenant le package.</param>
		/// <param name="fileMode">Mode d'ouverture du flux.</param>
		/// <param name="fileAccess">Droits d'accès du flux.</param>
		protected override void LoadPackage(Stream streamPackage, FileMode fileMode, FileAccess fileAccess)
		{
			// An empty stream counts as modified, so a freshly created file gets written out on
			// Close.
			WasModified = (streamPackage.Length == 0);

			// An empty file opened for reading has no version, and the stream is never stored;
			// nothing is loaded from it.
			if(WasModified && fileMode == FileMode.Open)
				PackageVersion = null;
			else
			{
				try
				{
					// Any failure while reading the version or building the reader or writer is
					// swallowed; the finally block then disposes the stream because the version
					// stays null.
					PackageVersion = GetVersion(streamPackage);
					if(PackageVersion != null)
					{
						// Create modes get a writer at the fastest compression level; Open gets a
						// reader.
						if(fileMode == FileMode.Create || fileMode == FileMode.CreateNew)
							_fileSetWrite = FileSetHelper.CreateFileSetWriter(streamPackage, FileSetCompressionLevel.BestSpeed, 0);
						else
							_fileSetReader = FileSetHelper.CreateFileSetReader(streamPackage);
						_containerStream = streamPackage;
					}
				}
				catch {}
				finally
				{
					if(PackageVersion == null)
						streamPackage.Dispose();
				}
			}
		}

		/// <summary>
		/// Obtient la version du package.
		/// </summary>
		/// <param name="streamPackage">Le flux contenant le package.</param>
		/// <returns>La version du package.</returns>
		protected override Version GetVersion(Stream streamPackage)
		{
			Version version = null;
			// A null or empty stream is treated as a new package at the V1Convergence version.
			if(streamPackage == null || streamPackage.Length == 0)
				version = new Version(ContainerRootHelper.V1Convergence);
			else
			{
				if(!streamPackage.CanRead)
					throw new ArgumentException("The data 'Version' can be readed from a flow could be read.", "streamPackage");

				// The reader must see the package from its start, whatever position earlier reads
				// left.
				streamPackage.Seek(0, SeekOrigin.Begin);
				using(IFileSetReader fileSetReader1 = FileSetHelper.CreateFileSetReader(streamPackage))
				{
					if(fileSetReader1.Comment != null)
					{
						// The comment holds entries split by the separator; a version entry looks
						// like "Version=2.1", which splitting on '.' and '=' turns into "Version",
						// "2", "1".
						string[] strings1 = fileSetReader1.Comment.Split(new char[] { FileSetHelper.SeparatorDataOnComment });
						foreach(string s in strings1)
							if(s.StartsWith(NameEntryVersion, StringComparison.InvariantCultureIgnoreCase))
							{
								string[] strings2 = s.Split(new char[] { '.', '=' });
								if(strings2.Length >= 3)
									version = new Version(string.Format(CultureInfo.InvariantCulture, "{0}.{1}",
									                                    strings2[1], strings2[2]));
							}
						// A comment without a usable version entry is an error, while a package
						// with no comment at all returns null.
						if(version == null)
							throw new PackageException("The data 'Version' is not properly formatted.");
					}
				}
			}
			return version;
		}

		/// <summary>
		/// Sauvegarde la version du package.
		/// </summary>
		/// <param name="version">La version du package.</param>
		/// <param name="streamPackage">Le flux où sauvegarder la version.</param>
		protected override void SaveVersion(Version version, Stream streamPackage)
		{
			if(version == null)
				throw new ArgumentNullException("version", "Version can not be serialized if it is null.");
			if(_fileSetWrite == null)
				throw new PackageException("Version can not be saved if the writer is null.");

			string[] strings = version.ToString(2).Split(new char[] { '.' });
			if(strings.Length >= 2)
				_fileSetWrite.Comment = string.Format(CultureInfo.InvariantCulture, "{0}={1}.{2};",
				                                      NameEntryVersion, strings[0], strings[1]);
			else
				throw new PackageException("The data 'Version' could not be properly formatted.");
		}
		#endregion

		#region Chargement des données
		/// <summary>
		/// Charge les données d'un élément.
		/// </summary>
		/// <param name="element">Un élément.</param>
		/// <param name="data">Le flux contenant les données à charger.</param>
		internal override void LoadDataElement(Element element, Stream data)
		{
			if(element == null)
				throw new ArgumentNullException("element", "The element's data can not be given if element is null.");
			if(element.ElementDescription == null || string.IsNullOrEmpty(element.ElementDescription.IdData))
				throw new PackageException("The element's data can not be given if the identity of data-flow is void.");
			// Loading needs either a writer or a reader; the writer wins when both exist.
			if(data == null || (_fileSetWrite == null && _fileSetReader == null))
				throw new ArgumentNullException("data", "The element's data can not be given if stream (or the reader) is null.");

			if(_fileSetWrite != null)
				_fileSetWrite.GetFileStream(element.ElementDescription.IdData, data);
			else if(_fileSetReader != null)
				_fileSetReader.GetFileStream(element.ElementDescription.IdData, data);

			// An empty result is taken as a missing element, and a filled stream is rewound for
			// the caller.
			if(data.Length > 0)
				data.Seek(0, SeekOrigin.Begin);
			else
				throw new PackageException(string.Format(CultureInfo.InvariantCulture, "The element {0} of package could not be obtained.", element.ElementDescription.IdData));
		}

		/// <summary>
		/// Sauvegarde les données d'un élément.
		/// </summary>
		/// <param name="element">Un élément.</param>
		/// <param name="data">Le flux contenant les données à sauvegarder.</param>
		internal override void SaveDataElement(Element element, Stream data)
		{
			if(element == null)
				throw new ArgumentNullException("element", "The element's data can not be saved if element is null.");
			if(data == null || _fileSetWrite == null)
				throw new ArgumentNullException("data", "The element's data can not be saved if stream (or the writer) is null.");

			string id;
			// An element that already has an id replaces its old entry; otherwise it gets the next
			// number, e.g. 4 files gives "DataElement_5".
			if(element.ElementDescription != null && !string.IsNullOrEmpty(element.ElementDescription.IdData))
			{
				id = element.ElementDescription.IdData;
				if(_fileSetWrite.ContainsFile(id))
					_fileSetWrite.DeleteFile(id);
			}
			else
				id = string.Format(CultureInfo.InvariantCulture, FormatIdElement, _fileSetWrite.Files.Count + 1);

			try
			{
				data.Seek(0, SeekOrigin.Begin);
				try
				{
					// The level is set per element and restored to BestSpeed afterwards, so one
					// element's setting never leaks into the next file.
					if(element.ElementDescription != null && element.ElementDescription.UsedCompression)
						_fileSetWrite.CompressionLevel = element.ElementDescription.CompressionLevel;
					else
						_fileSetWrite.CompressionLevel = FileSetCompressionLevel.NoCompression;

					_fileSetWrite.AddFileStream(id, data);
				}
				finally
				{
					_fileSetWrite.CompressionLevel = FileSetCompressionLevel.BestSpeed;
				}
				// The id and size are recorded only after the add succeeds, while WasModified is
				// set even when it fails.
				if(element.ElementDescription != null)
				{
					element.ElementDescription.IdData = id;
					element.ElementDescription.UncompressSize = data.Length;
				}
			}
			finally
			{
				WasModified = true;
			}
		}
		#endregion

		#region Sauvegarde du conteneur
		/// <summary>
		/// Fermeture d'un serializer.
		/// </summary>
		protected override void Close()
		{
			try
			{
				// Only a modified package is rewritten; otherwise the reader or writer is just
				// released.
				if(WasModified)
				{
					if(_fileSetWrite == null || _containerStream == null)
						throw new PackageException("The stream or the storer was not instantiated.");
					if(PackageVersion == null)
						throw new PackageException("The version of the package isn't known.");

					// Contrôle des données de la structure : détermine la taille des
					// données non compressée du package et vérifie la présence de toutes les données.
					long size = 0;
					// The tree is checked for missing data before anything is written, and the
					// summed sizes go into the description.
					ControlElements(ContainerRoot.Content, ref size);

					// Description.
					ContainerRootDescription description = ContainerRoot.ContainerDescription as ContainerRootDescription;
					try
					{
						// The description is unfrozen only for these assignments and frozen again
						// even if one throws; compressed and uncompressed sizes are both set to
						// the uncompressed total.
						description.IsFrozen = false;
						description.UncompressSize = size;
						description.CompressSize = size;
					}
					finally
					{
						description.IsFrozen = true;
					}

					// Ajout des données gérées par SL.
					System.IO.MemoryStream stream1 = null;
					try
					{
						stream1 = new MemoryStream();
						if(stream1 != null)
						{
							// Once the writer owns the memory stream the local is cleared, so the
							// finally block does not dispose it a second time.
							using(StreamWriter writerSL = new StreamWriter(stream1, Encoding.UTF8))
							{
								// Fermeture du flux porte par le writer si traitement OK
								stream1 = null;

								foreach(BusinessInfo entry in description.BusinessInfos)
								{
									if(entry.IsSLInfo)
									{
										// Only entries flagged as SL are written, one
										// "label=value" line each, formatted with the installed UI
										// culture.
										string info = string.Format(CultureInfo.InstalledUICulture, 
											"{0}={1}", entry.Label, entry.Value);
										writerSL.WriteLine(info);
										writerSL.Flush();
									}
								}
								writerSL.Flush();
								writerSL.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
								_fileSetWrite.AddFileStream(ContainerRootHelper.SlFileId, writerSL.BaseStream);
							}

						}
						else
							throw new PackageException("SL's file of the package could not be serialized.");
					}
					finally
					{
						if(stream1 != null)
							stream1.Dispose();
					}

					// Description.
					using(MemoryStream description_stream = new MemoryStream())
					{
						ContainerRootDescriptionHelper.SerializeDescription(description, PackageVersion,
						                                                    description_stream);
						if(description_stream != null)
						{
							// Si une description existe on la supprime.
							if(_fileSetWrite.Files.IndexOf(ContainerRootHelper.DescriptionId) >= 0)
								_fileSetWrite.DeleteFile(ContainerRootHelper.DescriptionId);

							description_stream.Seek(0, SeekOrigin.Begin);
							_fileSetWrite.AddFileStream(ContainerRootHelper.DescriptionId, description_stream);
						}
						else
							throw new PackageException("Description of the package could not be serialized.");
					}

					// The version is written into the comment last, just before saving, either as
					// a plain package or as a self-extracting executable when a stub path is set.
					SaveVersion(PackageVersion, _containerStream);
					if(string.IsNullOrEmpty(_execStub))
						_fileSetWrite.Save();
					else
						_fileSetWrite.SaveSfx(_execStub);
					_fileSetWrite.Dispose();
				}
				else
				{
					if(_fileSetWrite != null)
						_fileSetWrite.Dispose();
					if(_fileSetReader != null)
						_fileSetReader.Dispose();
				}
			}
			finally
			{
				// Whatever happened, the serializer is detached from its root and drops its writer
				// and reader, so Close can run only once with effect.
				ContainerRoot = null;
				_fileSetWrite = null;
				_fileSetReader = null;
				if(_containerStream != null)
				{
					// A stream passed in by the caller is released but not disposed; only a stream
					// this class opened is disposed.
					if(_isOwnedStreamPackage)
						_containerStream.Dispose();
					_containerStream = null;
				}
			}
		}

		/// <summary>
		/// Contrôle les données du conteneur et de son contenu.
		/// </summary>
		/// <param name="content">Contenu désigné par le conteneur.</param>
		/// <param name="uncompressSize">Taille cumulée des données non compressées.</param>
		private void ControlElements(IEnumerable<ElementBase> content, ref long uncompressSize)
		{
			if(content == null)
				throw new ArgumentNullException("content", "Business data can not be serialized if the content is blank or null.");

			foreach(ElementBase element in content)
			{
				// Only elements carrying a description must have an id that exists in the package;
				// each size is added to the total.
				Element oldElement = element as Element;
				if(oldElement != null && oldElement.ElementDescription != null)
				{
					if(!string.IsNullOrEmpty(oldElement.ElementDescription.IdData))
					{
						uncompressSize += oldElement.ElementDescription.UncompressSize;
						if((_fileSetWrite != null && !_fileSetWrite.ContainsFile(oldElement.ElementDescription.IdData)) ||
						   (_fileSetReader != null && !_fileSetReader.ContainsFile(oldElement.ElementDescription.IdData)))
							throw new PackageException(string.Format(CultureInfo.InvariantCulture, "An element with an ID = {0} wasn't fund in the package.", oldElement.ElementDescription.IdData));
					}
					else
						throw new PackageException("An element don't have an ID.");
				}
			}

			// Sub-containers are visited after all elements at this level have been checked.
			foreach(ElementBase element in content)
			{
				Container container = element as Container;
				if(container != null)
					ControlElements(container.Content, ref uncompressSize);
			}
		}
		#endregion
	}
}
