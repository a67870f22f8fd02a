using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

using Lanlavik.Data.Package;

namespace Lanlavik.Data.Backup
{
    /// <summary>
    /// Représente une collection de packages de sauvegarde
    /// </summary>
    [DataContract]
    [KnownType("KnownTypes")]
    [Serializable]
    public class PackageFileInfoCollection : IEnumerable<PackageFileInfo>
    {
        /// <summary>
        /// La collection des packages
        /// </summary>
        [DataMember(Name = "PackageFileInfos")]
        private Collection<PackageFileInfo> _packageFileInfos;

        /// <summary>
        /// Retourne le PackageFileInfo dont l'index correspond au paramètre index spécifié. 
        /// </summary>
        /// <param name="index">Index du PackageDescription</param>
        /// <returns>PackageDescription correspondant à l'index</returns>
        public PackageFileInfo this[int index]
        {
            get
            {
                // An index out of range returns null instead of throwing.
                if (index >= 0 && index < _packageFileInfos.Count)
                {
                    return _packageFileInfos[index];
                }
                return null;
            }
        }

        /// <summary>
        /// Constructeur par défaut d'une collection de package de sauvegarde
        /// </summary>
        public PackageFileInfoCollection()
        {
            _packageFileInfos = new Collection<PackageFileInfo>();
        }

        /// <summary>
        /// Constructeur initialisant la collection des packages de sauvegarde avec une autre collection
        /// </summary>
        /// <param name="initialCollection">collection avec laquelle on initalise</param>
        public PackageFileInfoCollection(Collection<PackageFileInfo> initialCollection)
        {
            // Copies the elements, so later changes to initialCollection do not affect this
            // collection.
            _packageFileInfos = new Collection<PackageFileInfo>(initialCollection);
        }

        /// <summary>
        /// Constructeur initialisant la collection des packages de sauvegarde avec une autre enumeration
        /// </summary>
        /// <param name="initialList">enumeration avec laquelle on initalise</param>
        public PackageFileInfoCollection(IEnumerable<PackageFileInfo> initialList)
        {
            _packageFileInfos = new Collection<PackageFileInfo>();
            foreach (PackageFileInfo element in initialList)
            {
                _packageFileInfos.Add(element);
            }
        }

        /// <summary>
        /// Predicat unique pour la méthode 'NotFilteredPackagesCount' afin de faire un peu d'optimisation
        /// </summary>
        /// <param name="item">package</param>
        /// <returns>true si le package est valide</returns>
        private static bool PredicateForNotFilteredPackage(PackageFileInfo item)
        {
            // Null entries count as filtered; an empty FilterResult counts as not filtered, just
            // like null.
            return item != null && String.IsNullOrEmpty(item.FilterResult);
        }

        /// <summary>
        /// Rajoute un package à la collection
        /// </summary>
        /// <param name="packageFileInfo">package à rajouter</param>
        public void Add(PackageFileInfo packageFileInfo)
        {
            _packageFileInfos.Add(packageFileInfo);
        }

        /// <summary>
        /// Retourne le nombre de packages qui n'ont pas été filtrés
        /// </summary>
        public Int32 NotFilteredPackagesCount
        {
            get
            {
                return _packageFileInfos.Count(PredicateForNotFilteredPackage);
            }
        }

        /// <summary>
        /// Retourne la liste des packages
        /// </summary>
        public Collection<PackageFileInfo> AllPackages
        {
            get { return _packageFileInfos; }
        }

        /// <summary>
        /// Retourne la liste des packages n'ayant pas été filtrés
        /// </summary>
        public IEnumerable<PackageFileInfo> NotFilteredPackages
        {
            // This is evaluated lazily, so it reflects changes made to the collection after the
            // call.
            get { return _packageFileInfos.Where(PredicateForNotFilteredPackage); }
        }

        /// <summary>
        /// Retourne le nombre de PackageDescription contenus dans la collection. 
        /// </summary>
        public Int32 Count
        {
            // The null check covers a deserialized instance whose field was not set, since
            // DataContract deserialization skips constructors.
            get 
            {
                if(_packageFileInfos != null)
                    return _packageFileInfos.Count;
                return 0;
            }
        }

        public IEnumerator<PackageFileInfo> GetEnumerator()
        {
            foreach (PackageFileInfo info in _packageFileInfos)
            {
                yield return info;
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _packageFileInfos.GetEnumerator();
        }

        /// <summary>
        /// Liste des types connus pouvant être renseigné par l'attribut KnownType de la classe
        /// </summary>
        public static Type[] KnownTypes()
        {
            // When the first type resolves but the second does not, typeInfo stays null and a null
            // entry goes into the known-type array.
            Type type = null;
            Type typeInfo = null;
            try
            {
                type = Type.GetType("Lanlavik.Progiciel.Data.Backup.BackupDescription, IP.Data");
                typeInfo = Type.GetType("Lanlavik.Progiciel.Data.Backup.BackupFileInfo, IP.Data");
            }
            catch (TargetInvocationException)
            {
            }
            catch (TypeLoadException)
            {
            }
            catch (FileNotFoundException)
            {
            }
            catch (FileLoadException)
            {
            }
            Type[] ret = null;
            // Only the first lookup decides whether the optional types are added.
            if (type == null)
            {
                ret = new Type[] { 
                    typeof(ContainerRootDescription),
                    typeof(BackupLocation)
                };
            }
            else
            {
                ret = new Type[] { 
                    typeof(ContainerRootDescription),
                    typeof(BackupLocation),
                    type,
                    typeInfo
                };
            }
            return ret;
        }
    }
}
