namespace Lanlavik.Data.Internal
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>Classe qui reference les proprietes ou champs de l'entite ayant leve des erreurs, il peut y avoir des
    ///     EntityRef fils de type collection par exemple liee à cette propriete</summary>
    [Serializable]
    [DataContract]
    public class PropertyRef : IBusinessViolationProvider
    {
        #region Fields

        /// <summary>Field for <see cref="PropertyName"/>.</summary>
        private string _propertyName;

        /// <summary>Field for <see cref="Violations"/>.</summary>
        private BusinessViolationCollection _violations;

        /// <summary>Field for <see cref="EntityChildRef"/>.</summary>
        private EntityRefCollection _entityChildRef;

        #endregion

        #region Public Properties

        /// <summary>Gets or sets the nom de la propriete</summary>
        [DataMember]
        public string PropertyName
        {
            get
            {
                return this._propertyName;
            }

            set
            {
                this._propertyName = value;
            }
        }

        /// <summary>Gets all violations for properties</summary>
        [DataMember]
        public BusinessViolationCollection Violations
        {
            get
            {
                if (this._violations == null)
                {
                    this._violations = new BusinessViolationCollection(this.PropertyName);
                }

                return this._violations;
            }
        }

        /// <summary>Gets the violations.</summary>
        /// <value>The violations.</value>
        BusinessViolationCollectionBase IBusinessViolationProvider.Violations
        {
            get
            {
                return this.Violations;
            }
        }

        /// <summary>Gets the entity comming from collection</summary>
        [DataMember]
        public EntityRefCollection EntityChildRef
        {
            get
            {
                if (this._entityChildRef == null)
                {
                    this._entityChildRef = new EntityRefCollection();
                }

                return this._entityChildRef;
            }
        }

        #endregion

        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="PropertyRef"/> class.</summary>
        public PropertyRef()
        {
        }

        /// <summary>Initializes a new instance of the <see cref="PropertyRef"/> class.</summary>
        /// <param name="name">The name.</param>
        public PropertyRef(string name)
        {
            this.PropertyName = name;
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>Return all violations errors</summary>
        /// <returns>the BusinessViolationCollection</returns>
        public BusinessViolationCollection Errors()
        {
            return this.Errors(BusinessErrorKinds.Empty);
        }

        /// <summary>Return all violations errors</summary>
        /// <param name="errorToSearch">The instance error to search.</param>
        /// <returns>the BusinessViolationCollection</returns>
        public BusinessViolationCollection Errors(int errorToSearch)
        {
            // Without an owning entity, every matched violation gets a null EntityRefKey.
            return this.Errors(null, errorToSearch);
        }

        /// <summary>Errorses the specified entity key.</summary>
        /// <param name="entityKey">The instance entity key.</param>
        /// <param name="errorToSearch">The instance error to search.</param>
        /// <returns>The business violation collection.</returns>
        internal BusinessViolationCollection Errors(EntityKey entityKey, int errorToSearch)
        {
            BusinessViolationCollection results = new BusinessViolationCollection();
            BusinessViolationCollection temp = new BusinessViolationCollection();

            // add the violation of the referenced entity (child : ex : collection)
            if (this.EntityChildRef != null)
            {
                // Child entities are merged before this property's own violations, so child
                // results come first.
                foreach (EntityRef er in this.EntityChildRef)
                {
                    temp = er.Errors(errorToSearch);
                    results = results.Merge(temp);
                }
            }

            // add all violation for this property
            if (this.Violations != null)
            {
                foreach (BusinessViolation bv in this.Violations)
                {
                    if (bv.ErrorKind == errorToSearch || errorToSearch == -1)
                    {
                        // This overwrites the stored key on the violation itself, not on a copy.
                        // The last call through a given path decides the key that is kept.
                        bv.EntityRefKey = entityKey;
                        results.Add(bv);
                    }
                }
            }

            return results;
        }

        /// <summary>Clears the specified error kind for all violations in all child tree for the instance.</summary>
        /// <param name="errorKind">The error kind.</param>
        internal void Clear(int errorKind)
        {
            // Clear the errors trigged by the instance entity
            if (this._violations != null)
            {
                for (int iError = this._violations.Count - 1; iError >= 0; iError--)
                {
                    if (this._violations[iError].ErrorKind == errorKind)
                    {
                        this._violations.Remove(this._violations[iError]);
                    }
                }
            }

            // Clear the errors comming from the sub entities
            if (this._entityChildRef != null)
            {
                for (int iEntityChildRef = this._entityChildRef.Count - 1; iEntityChildRef >= 0; iEntityChildRef--)
                {
                    // The child is cleared first, then removed only when it has no direct
                    // violations and its properties report none. Child entities that still have
                    // their own properties are kept.
                    this._entityChildRef[iEntityChildRef].Clear(errorKind);
                    // PropertyRefCollection.Errors never returns null, so reading Count here is
                    // safe from a null result.
                    if (this._entityChildRef[iEntityChildRef].Violations.Count == 0 && this._entityChildRef[iEntityChildRef].PropertiesRef.Errors().Count == 0)
                    {
                        this._entityChildRef.Remove(this._entityChildRef[iEntityChildRef]);
                    }
                }
            }
        }

        /// <summary>Determines whether this instance can remove after clear the specified error kind.</summary>
        /// <param name="errorKind">The error kind.</param>
        /// <returns>Tells if the PropertyRef can be removed.</returns>
        internal bool CanRemoveAfterClear(int errorKind)
        {
            this.Clear(errorKind);

            return (this._entityChildRef == null || this._entityChildRef.Count <= 0) && (this._violations == null || !(this._violations.Count > 0));
        }

        /// <summary>Determines whether this instance has violations for the specified action.</summary>
        /// <param name="action">The action.</param>
        /// <returns>
        ///     <c>true</c> if ths instance has violations of level for the specified action; otherwise, <c>false</c>.
        /// </returns>
        public bool HasViolations(BusinessViolationLevel action)
        {
            // PropertyRef.Errors never returns null, so the null check never fails here.
            BusinessViolationCollection errors = this.Errors();
            if (errors != null)
            {
                foreach (BusinessViolation violation in errors)
                {
                    if (violation.Level == action)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        #endregion
    }
}
