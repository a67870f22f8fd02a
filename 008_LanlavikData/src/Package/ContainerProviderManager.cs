/*
 * Resolves provider ids to provider instances through a string registry, and drives package
 * generation and restoration from the root. GetProvider finds the registered type name, creates
 * the type by reflection and injects this manager, so that every provider can read the shared
 * ProviderContext. GenerateContainer checks the context and the root description and opens a
 * serializer on a new, randomly named file. It hands that serializer to the root provider, lets
 * the provider build the tree, then freezes the description. RestoreContainer opens the package,
 * rebuilds the container tree from the description, freezes it and lets the root provider restore
 * it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Lanlavik.Diagnostics;

namespace Lanlavik.Data.Package
{
    /// <summary>
    /// Gestionnaire générique...
    /// </summary>
    public class ContainerProviderManager
    {
        /// <summary>
        /// Gère l'enregistrement des providers.
        /// Il faut avoir intialisé cette variable avant d'appeler la méthode GetProvider.
        /// </summary>
        Dictionary<string, string> _registerOfProviders;

        /// <summary>
        /// The manager never reads inside this value; providers read it through their own
        /// ProviderContext property and cast it to the type they expect, as SetupContainerProvider
        /// does.
        /// </summary>
        public object ProviderContext { get; set; }

        /// <summary>
        /// Returns false when the registry is null or empty, the id is null, no key matches or the
        /// type cannot be loaded; the listed loading exceptions are swallowed and leave classType
        /// null.
        /// </summary>
        private bool TryFindProviderType(Guid? idProvider, out Type classType)
        {
            classType = null;

            if ((_registerOfProviders != null) && (_registerOfProviders.Count > 0))
            {
                if (idProvider.HasValue)
                {
                    if (!String.IsNullOrEmpty(idProvider.ToString()))
                    {
                        try
                        {
                            // Guid.ToString yields the lowercase hyphenated form, and the
                            // case-insensitive comparison still matches registry keys written in
                            // uppercase.
                            string guidString = idProvider.ToString();

                            foreach (KeyValuePair<String, String> item in _registerOfProviders)
                            {
                                if (item.Key.Equals(guidString, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    // Type.GetType with a single argument returns null for an
                                    // unknown type, which also makes the result false.
                                    classType = Type.GetType(item.Value);
                                    // The first matching key wins.
                                    break;
                                }
                            }
                        }
                        catch (ArgumentNullException)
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
                }
            }
            return (classType != null);
        }

        /// <summary>
        /// Renvoie l'instance de provider correspondant à l'identifiant donné en paramètre.
        /// </summary>
        /// <param name="idProvider">Identifiant du provider.</param>
        /// <returns>Instance de provider.</returns>
        public ContainerProviderBase GetProvider(Guid? idProvider)
        {
            ContainerProviderBase item = null;
            Type classType = null;
            // An id that cannot be resolved throws a PackageException naming the id.
            if (TryFindProviderType(idProvider, out classType))
            {
                // Activator.CreateInstance needs a public parameterless constructor on the
                // registered type.
                object myObjectInstance = Activator.CreateInstance(classType);
                if (myObjectInstance != null)
                {
                    item = myObjectInstance as ContainerProviderBase;
                }
                else
                {
                    throw new PackageException("The object of the provider describing could be received.");
                }
            }
            else
            {
                throw new PackageException(string.Format(CultureInfo.InvariantCulture, "Provider is not found {0}", idProvider.ToString()));
            }

            // Injecting the manager gives the new provider access to ProviderContext and to
            // further provider lookups.
            item.ProviderManager = this;

            return item;
        }

        /// <summary>
        /// Génération du container.
        /// </summary>
        public string GenerateContainer(ContainerRootDescription containerDescription, string path)
        {
            return GenerateContainer(containerDescription, path, null);
        }

        /// <summary>
        /// Génération du container.
        /// </summary>
        public string GenerateContainer(ContainerRootDescription containerDescription, string path, string execStub)
        {
            Trace.WriteLine("Lancement du parcours de la description de la sauvegarde à générer", TraceLevel.Verbose);

            string result = null;

            ContainerProviderBase provider = null;


            // The context is checked before the description because providers read their settings
            // from it.
            if (this.ProviderContext == null)
            {
                throw new PackageException("The generation of a packet can not be held without context.");
            }

            //
            // Première étape : Génération de l'arborescence du container.
            //
            if (containerDescription == null)
            {
                throw new ArgumentNullException("containerDescription", "The generation of a packet can not be held without providing a description.");
            }
            // The root id must have a value, since it selects the root provider through the
            // registry.
            if (!containerDescription.IdProvider.HasValue || String.IsNullOrEmpty(containerDescription.IdProvider.ToString()))
            {
                throw new PackageException("The generation of a packet can not be held without providing a root's description.");
            }

            //
            // Seconde étape :
            // Remplissage et sauvegarde du container.
            //
            // Il faut obtenir une instance du serializer pour la création du package.
            String tempName = Path.GetRandomFileName();
            // The package is written to a random file name under path, and that full path is the
            // return value; moving or deleting the file is left to the caller.
            String filePath = Path.Combine(path, tempName);

            ContainerRoot rootGenerated = null;
            using (var serializer = new ContainerRootSerializer(filePath, execStub))
            {
                try
                {
                    // Because the finally block below freezes the description, each description
                    // object can drive at most one generation.
                    if (containerDescription.IsFrozen)
                    {
                        throw new PackageException("The model's description can't be freezed.");
                    }

                    // The root id must resolve to a ContainerRootProvider; any other provider type
                    // becomes null here and is rejected.
                    provider = this.GetProvider(containerDescription.IdProvider) as ContainerRootProvider;

                    if (provider == null)
                    {
                        throw new PackageException("The root provider's instance could be received. " + containerDescription.IdProvider.ToString());
                    }

                    ((ContainerRootProvider)provider).Serializer = serializer;
                    // Local time is recorded on the description before the tree is generated.
                    containerDescription.GeneratedDate = DateTime.Now;

                    //
                    // Méthode classique alimentant la racine du container en passant par le provider.
                    rootGenerated = (ContainerRoot)provider.GenerateContainer(containerDescription, null);

                    if (rootGenerated == null)
                    {
                        throw new PackageException("The root container's instance wasn't be generated.");
                    }
                }
                finally
                {
                    // Pour se protéger de la suppression de la description il faut la "geler"
                    containerDescription.Freeze();
                }
            }

            // The serializer has been disposed by the time the path is returned.
            result = filePath;

            Trace.WriteLine("Parcours de la description de la sauvegarde à générer terminé", TraceLevel.Verbose);

            return result;
        }

        /// <summary>
        /// Reconstruction du container.
        /// </summary>
        public void RestoreContainer(ContainerRootDescription restoreDescription, string path)
        {
            Trace.WriteLine("Lancement du parcours de la description de la sauvegarde à restaurer", TraceLevel.Verbose);

            // A missing file is reported with ArgumentNullException, just like an empty path.
            if (String.IsNullOrEmpty(path) || !File.Exists(path))
            {
                throw new ArgumentNullException("path", "The package's file wasn't be found.");
            }

            if (restoreDescription == null)
            {
                throw new ArgumentNullException("restoreDescription", "Restoring a packet can not take place without its description.");
            }

            // GetSerializer returns null when the package version cannot be read, and
            // LoadContainerRoot then throws ArgumentNullException.
            using (var serializer = ContainerRootHelper.GetSerializer(path))
            {
                // The given description, not the one stored in the file, shapes the rebuilt tree.
                var rootRestored = ContainerRootHelper.LoadContainerRoot(serializer, restoreDescription);
                if (rootRestored == null)
                {
                    throw new PackageException("Restoring a package can not be held without providing a package.");
                }
                if (rootRestored.ContainerDescription == null)
                {
                    throw new PackageException("Restoring a packet can not take place without its description.");
                }
                if (!rootRestored.ContainerDescription.IdProvider.HasValue || String.IsNullOrEmpty(rootRestored.ContainerDescription.IdProvider.ToString()))
                {
                    throw new PackageException("The restoration of a packet can not be held without providing a root's description.");
                }

                //
                // Après récupération du descriptif du conteneur.
                // La description du package n'est pas en mode lecture seule. Elle doit être destituée!
                rootRestored.ContainerDescription.Freeze();

                //
                // Seconde étape :
                // Restauration du container.
                //

                ContainerProviderBase provider = this.GetProvider(rootRestored.ContainerDescription.IdProvider);

                if (provider != null)
                {
                    // Restoration runs inside the using block, before the serializer is disposed.
                    provider.RestoreContainer(rootRestored);
                }
                else
                {
                    throw new PackageException("The root provider's instance could be received.");
                }

                Trace.WriteLine("Parcours de la description de la sauvegarde à restaurer terminé", TraceLevel.Verbose);
            }
        }

        public ContainerProviderManager(Dictionary<string, string> registerOfProviders)
        {
            // The dictionary is kept by reference, so later changes to it affect lookups.
            _registerOfProviders = registerOfProviders;
        }
    }
}
