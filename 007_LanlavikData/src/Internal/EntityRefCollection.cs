namespace Lanlavik.Data.Internal
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.Serialization;

    /// <summary>Class principale qui contient la liste des EntityRef pour un objet entite principale gere du systeme. Ce sont
    ///     les entites qui seront recuperer par le MetaData Framework pour la validation.The start of a EntityRef tree of validations</summary>
    [Serializable]
    [CollectionDataContract]
    public class EntityRefCollection : Collection<EntityRef>
    {
        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="EntityRefCollection"/> class.</summary>
        public EntityRefCollection()
        {
        }

        #endregion

        /// <summary>Gets the <see cref="EntityRef"/> at the specified value.</summary>
        public EntityRef this[int value]
        {
            // Index access is read-only here, so only the object indexer can replace an entry.
            get
            {
                return base[value];
            }
        }

        /// <summary>Remplace un chemin d'entity ou propriete</summary>
        /// <param name="obj">Entite principale obligatoire</param>
        /// <param name="newER">Nouvelle propriete de reference d'entites et contenant ou pas des PropertyRef ( pas de .)</param>
        private void ReplaceEntityRef(object obj, EntityRef newER)
        {
            // Only the first entry whose key matches obj is removed. The new entry always goes to
            // the end, so the order of entries changes.
            EntityRef found = null;
            foreach (EntityRef er in this)
            {
                if (er.IdEntity.Match(obj))
                {
                    found = er;
                    break;
                }
            }

            if (found != null)
            {
                this.Remove(found);
            }

            this.Add(newER);
        }

        /// <summary>Gets or sets the <see cref="EntityRef"/> with the specified object.</summary>
        /// <param name="obj">base object to search or to create to build the tree of violations</param>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "obj"), SuppressMessage("Microsoft.Design", "CA1061:DoNotHideBaseClassMethods")]
        public EntityRef this[object obj]
        {
            // Reading is not side-effect free. An object that is not yet in the collection gets a
            // new empty entry, which is added and returned.
            get
            {
                bool found = false;
                EntityRef entityFound = null;

                if (this != null)
                {
                    foreach (EntityRef er in this)
                    {
                        if (er.IdEntity.Match(obj))
                        {
                            entityFound = er;
                            found = true;
                            break;
                        }
                    }
                }

                if (found)
                {
                    return entityFound;
                }

                // entity not found. Build it
                EntityRef newer = new EntityRef(EntityKey.Create(obj));
                this.Add(newer);

                return newer;
            }

            set
            {
                this.ReplaceEntityRef(obj, value);
            }
        }

        /// <summary>Return all violations from errors</summary>
        /// <returns>the BusinessViolationCollection</returns>
        public BusinessViolationCollection AllViolations()
        {
            // BusinessErrorKinds.Empty is passed as the search kind. The -1 checks in the Errors
            // methods treat -1 as matching every kind.
            return this.AllViolations(BusinessErrorKinds.Empty);
        }

        /// <summary>Return all violations from errors</summary>
        /// <param name="errorToSearch">The instance error to search.</param>
        /// <returns>the BusinessViolationCollection</returns>
        public BusinessViolationCollection AllViolations(int errorToSearch)
        {
            BusinessViolationCollection result = new BusinessViolationCollection();
            BusinessViolationCollection temp = new BusinessViolationCollection();
            foreach (EntityRef er in this)
            {
                // EntityRef.Errors returns null when it finds nothing, so Merge must accept a null
                // argument here.
                temp = er.Errors(errorToSearch);
                result = result.Merge(temp);
            }

            // Gives null instead of an empty collection, so callers must check for null.
            if (result.Count == 0)
            {
                result = null;
            }

            return result;
        }
    }
}
