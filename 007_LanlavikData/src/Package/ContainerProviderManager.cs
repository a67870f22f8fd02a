/*
 * Builds container providers from a registry and drives package generation and restoration through
 * them. The constructor takes a dictionary that maps provider identifiers, as text, to type names.
 * GetProvider resolves an identifier against that dictionary, creates the provider by reflection
 * and links it back to this manager. GenerateContainer requires ProviderContext to be set, writes
 * a new randomly named file through a root provider and freezes the description afterwards.
 * RestoreContainer picks a serializer for an existing file, loads the root, freezes its
 * description and hands it to the matching provider.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Lanlavik.Data.Package
{
    /// <summary>
    /// Classe de gestion entre le proxy et le gestionnaire du container.
    /// </summary>
    public class ContainerProviderManager
    {
        #region Attributs

        /// <summary>
        /// Dictionnaires des association Id et System.Type du gestionnaire.
        /// </summary>
        private Dictionary<string, string> _registerOfProviders;

        #endregion

        #region Propriétés

        /// <summary>
        /// Contexte du gestionnaire
        /// </summary>
        public object ProviderContext { get; set; }

        #endregion

        #region Methodes

        /// <summary>
        /// Permet de trouver à partir d'un Guid le type correspond à enregistrer ou nom
        /// </summary>
        /// <param name="idProvider">idProvider</param>
        /// <param name="classType">classType</param>
        /// <returns>True / False</returns>
        private bool TryFindProviderType(Guid? idProvider, out Type classType)
        {
            classType = null;
            // A null or empty registry, or an identifier without a value, skips the lookup, so the
            // method returns false.
            if (this._registerOfProviders != null && this._registerOfProviders.Count > 0 && idProvider.HasValue && (!string.IsNullOrEmpty(idProvider.ToString())))
            {
                try
                {
                    // Keys are compared with the Guid's default text form, ignoring case, so
                    // "3F2504E0-4F89-11D3-9A0C-0305E82C3301" matches a key stored in lower case.
                    string keyId = idProvider.ToString();
                    foreach (KeyValuePair<string, string> current in this._registerOfProviders)
                    {
                        // This is a linear scan and the first matching key wins.
                        if (current.Key.Equals(keyId, StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Type.GetType returns null for a name it cannot resolve, and the
                            // method then reports false.
                            classType = Type.GetType(current.Value);
                            break;
                        }
                    }
                }
                catch (System.ArgumentNullException)
                {
                }
                catch (ArgumentException)
                {
                }
                catch (System.Reflection.TargetInvocationException)
                {
                }
                catch (TypeLoadException)
                {
                }
                catch (FileNotFoundException)
                {
                }
            }

            // Each exception caught above also ends here with classType still null, so a load
            // failure reads the same as an unregistered identifier.
            return classType != null;
        }

        /// <summary>
        /// Permettre de retourner le gestionnaire du datamodel en fonction de son Guid.
        /// Donnée en entrée, le chemin du model
        /// Donnée en sortie, le gestionnaire corresponds au modèle
        /// </summary>
        public ContainerProviderBase GetProvider(Guid? idProvider)
        {
            ContainerProviderBase containerProvider = null;

            Type classType = null;
            if (TryFindProviderType(idProvider, out classType))
            {
                // Activator.CreateInstance needs a public parameterless constructor on the
                // registered type.
                object instance = Activator.CreateInstance(classType);
                if (instance != null)
                {
                    containerProvider = instance as ContainerProviderBase;
                }
                else
                {
                    throw (new PackageException("The object of the provider describing could be received."));                    
                }
            }
            else
            {
                // A failed lookup, whether from no registry entry or an unloadable type, always
                // surfaces here as a PackageException that includes the identifier.
                throw (new PackageException(string.Format(CultureInfo.InvariantCulture, "Provider is not found {0}", idProvider.ToString())));
            }
            // The back-reference lets the provider reach this manager, including its
            // ProviderContext.
            containerProvider.ProviderManager = this;

            return containerProvider;
        }

        /// <summary>
        /// Permettre de générer un container de fichiers.
        /// </summary>
        /// <param name="containerDescription">La déscription du container à générer.</param>
        /// <param name="path">Le chemin du dossier de génération du container.</param>
        /// <returns>Le chemin du fichier généré.</returns>
        public string GenerateContainer(ContainerRootDescription containerDescription, string path)
        {
            return this.GenerateContainer(containerDescription, path, null);
        }

        /// <summary>
        /// Permettre de générer un container de fichiers.
        /// </summary>
        /// <param name="containerDescription">La déscription du container à générer.</param>
        /// <param name="path">Le chemin du dossier de génération du container.</param>
        /// <returns>Le chemin du fichier généré.</returns>
        public string GenerateContainer(ContainerRootDescription containerDescription, string path, string execStub)
        {            
            Diagnostics.Trace.WriteLine("Lancement du parcours de la description de la sauvegarde à générer",Diagnostics.TraceLevel.Verbose);

            // The checks run before any file is created, so a rejected call leaves nothing on
            // disk.
            if (this.ProviderContext == null)
            {
                throw (new PackageException("The generation of a packet can not be held without context."));
            }

            if (containerDescription == null)
            {
                throw new ArgumentNullException(
                    "containerDescription", 
                    "The generation of a packet can not be held without providing a description.");
            }

            if ((!containerDescription.IdProvider.HasValue) || 
                (string.IsNullOrEmpty(containerDescription.IdProvider.ToString())) ||
                (!containerDescription.IdProvider.HasValue))
            {
                throw (new PackageException("The generation of a packet can not be held without providing a root's description."));
            }

            // The output name is random, so repeated calls on the same folder produce separate
            // files; the full path is what the method returns.
            string temporaryFileName = Path.GetRandomFileName();
            string pathFile = Path.Combine(path, temporaryFileName);
                    
            // The serializer is disposed when this block ends, before the path is returned.
            using(ContainerRootSerializer serializer = new ContainerRootSerializer(pathFile, execStub))
            {
                try
                {
                    // A frozen description cannot take GeneratedDate or other changes, so it is
                    // refused. The finally block below freezes it, so a second generation with the
                    // same description object fails here.
                    if (containerDescription.IsFrozen)
                    {
                        throw (new PackageException("The model's description can't be freezed."));
                    }

                    // The provider must be a ContainerRootProvider, because only that type takes a
                    // serializer.
                    ContainerRootProvider containerProvider = this.GetProvider(containerDescription.IdProvider) as ContainerRootProvider;
                    if (containerProvider == null)
                    {
                        throw (new PackageException("The root provider's instance could be received. " + containerDescription.IdProvider));
                    }

                    // The serializer has to be assigned before GenerateContainer, which writes
                    // through it.
                    containerProvider.Serializer = serializer;

                    // The date is set before generation so that it is part of what gets written.
                    containerDescription.GeneratedDate = DateTime.Now;
                    if (containerProvider.GenerateContainer(containerDescription, null) == null)
                    {
                        throw (new PackageException("The root container's instance wasn't be generated."));
                    }
                }
                finally
                {
                    // Freezing runs on both success and failure.
                    // ContainerDescription.InternalFreeze freezes every child, so the whole tree
                    // becomes read-only.
                    containerDescription.Freeze();
                }
            }

            Diagnostics.Trace.WriteLine("Parcours de la description de la sauvegarde à générer terminé", Diagnostics.TraceLevel.Verbose);
            return pathFile;
        }

        /// <summary>
        /// Permettre de restaurer un container de fichiers.
        /// </summary>
        /// <param name="path">Le chemin du dossier de restauration du container.</param>
        public void RestoreContainer(ContainerRootDescription restoreDescription, string path)
        {
            Diagnostics.Trace.WriteLine("Lancement du parcours de la description de la sauvegarde à restaurer", Diagnostics.TraceLevel.Verbose);

            // A missing file raises ArgumentNullException, the same type as an empty path.
            if (string.IsNullOrEmpty(path) || (!File.Exists(path)))
            {
                throw new ArgumentNullException("path", "The package's file wasn't be found.");
            }

            if (restoreDescription == null)
            {
                throw new ArgumentNullException(
                    "restoreDescription",
                    "Restoring a packet can not take place without its description.");
            }

            // The helper picks the serializer from the file at the path, and the serializer is
            // disposed when restoration ends.
            using (ContainerRootSerializerBase serializer = ContainerRootHelper.GetSerializer(path))
            {
                ContainerRoot containerRoot = ContainerRootHelper.LoadContainerRoot(serializer, restoreDescription);
       
                if (containerRoot == null)
                {
                    throw (new PackageException("Restoring a package can not be held without providing a package."));
                }

                if (containerRoot.ContainerDescription == null)
                {
                    throw (new PackageException("Restoring a packet can not take place without its description."));
                }

                if ((!containerRoot.ContainerDescription.IdProvider.HasValue) ||
                    (string.IsNullOrEmpty(containerRoot.ContainerDescription.IdProvider.ToString())) ||
                    (!containerRoot.ContainerDescription.IdProvider.HasValue))
                {
                    throw (new PackageException("The restoration of a packet can not be held without providing a root's description."));
                }

                // Freezing before the provider is built means the provider cannot change the
                // loaded description. IdProvider writes are ignored, and adding children throws
                // PackageException.
                containerRoot.ContainerDescription.Freeze();

                // The identifier comes from the loaded file, not from restoreDescription, so the
                // file decides which provider restores it.
                ContainerProviderBase containerProvider = this.GetProvider(containerRoot.ContainerDescription.IdProvider);
                if (containerProvider != null)
                {
                    containerProvider.RestoreContainer(containerRoot);
                }
                else
                {
                    throw (new PackageException("The root provider's instance could be received."));
                }

                Diagnostics.Trace.WriteLine("Parcours de la description de la sauvegarde à restaurer terminé", Diagnostics.TraceLevel.Verbose);
            }
        }

        #endregion

        /// <summary>
        /// The dictionary reference is kept, not copied, so later changes by the caller affect
        /// lookups. With a null or empty dictionary, every GetProvider call throws
        /// PackageException.
        /// </summary>
        public ContainerProviderManager(Dictionary<string, string> registerOfProviders)
        {
            this._registerOfProviders = registerOfProviders;
        }
    }
}
