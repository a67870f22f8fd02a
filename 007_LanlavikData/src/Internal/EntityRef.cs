namespace Lanlavik.Data.Internal
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>Classe qui reference l'entite ayant leve des erreurs et contenant une collection de violations</summary>
    [Serializable]
    [DataContract]
    public class EntityRef : IBusinessViolationProvider
    {
        #region Fields

        /// <summary>Field for <see cref="IdEntity"/>.</summary>
        private EntityKey _idEntity;

        /// <summary>Field for <see cref="ClassName"/>.</summary>
        private string _className;

        /// <summary>Field for <see cref="Violations"/>.</summary>
        private BusinessViolationCollection _violations;

        /// <summary>Field for <see cref="PropertiesRef"/>.</summary>
        private PropertyRefCollection _fieldsRef;

        #endregion

        #region Public Properties

        /// <summary>Gets or sets  identifier of the item validation</summary>
        [DataMember]
        public EntityKey IdEntity
        {
            get
            {
                return this._idEntity;
            }

            set
            {
                this._idEntity = value;
            }
        }

        /// <summary>Gets or sets le type de l'objet du model relatif à l'identifiant </summary>
        [DataMember]
        public string ClassName
        {
            get
            {
                return this._className;
            }

            set
            {
                this._className = value;
            }
        }

        /// <summary>Gets all violations for entity</summary>
        [DataMember]
        public BusinessViolationCollection Violations
        {
            get
            {
                if (this._violations == null)
                {
                    // The collection is created with this entity key, so violations added through
                    // it carry the key. Setting IdEntity after the first access does not update
                    // that key.
                    this._violations = new BusinessViolationCollection(this.IdEntity);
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

        /// <summary>Return all violations attach to entityId depending of their errorID</summary>
        /// <param name="error">The instance error.</param>
        /// <returns>A collection of violations iDepending on their error id.</returns>
        public BusinessViolationCollection AllViolations(int error)
        {
            // Only violations directly on this entity are included. Property and child violations
            // are left out, unlike Errors.
            BusinessViolationCollection bvc = new BusinessViolationCollection();

            foreach (BusinessViolation bv in this.Violations)
            {
                if (bv.ErrorKind == error)
                {
                    bvc.Add(bv);
                }
            }

            return bvc;
        }

        /// <summary>Gets all entities's violations for a particular entity</summary>
        [DataMember]
        public PropertyRefCollection PropertiesRef
        {
            get
            {
                if (this._fieldsRef == null)
                {
                    this._fieldsRef = new PropertyRefCollection();
                }

                return this._fieldsRef;
            }
        }

        #endregion

        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="EntityRef"/> class.</summary>
        public EntityRef()
        {
        }

        /// <summary>Initializes a new instance of the <see cref="EntityRef"/> class .</summary>
        /// <param name="idEntity">Identifiant de l'entity.</param>
        public EntityRef(EntityKey idEntity)
        {
            this.IdEntity = idEntity;
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>Return all violations errors</summary>
        /// <returns>the BusinessViolationCollection</returns>
        public BusinessViolationCollection Errors()
        {
            // Returns null when there is nothing to report. HasViolations relies on this null
            // check.
            return this.Errors(BusinessErrorKinds.Empty);
        }

        /// <summary>Return all violations choosen</summary>
        /// <param name="errorToSearch">The instance error to search.</param>
        /// <returns>the BusinessViolationCollection</returns>
        public BusinessViolationCollection Errors(int errorToSearch)
        {
            BusinessViolationCollection results = new BusinessViolationCollection();
            BusinessViolationCollection temp = new BusinessViolationCollection();

            // add all violation for this entity
            if (this.Violations != null)
            {
                foreach (BusinessViolation bv in this.Violations)
                {
                    if (bv.ErrorKind == errorToSearch || errorToSearch == -1)
                    {
                        results.Add(bv);
                    }
                }
            }

            // add all violation for all sub-entity.
            if (this.PropertiesRef != null)
            {
                foreach (PropertyRef pr in this.PropertiesRef)
                {
                    // Property violations are stamped with this entity's key while they are
                    // collected.
                    temp = pr.Errors(this.IdEntity, errorToSearch);
                    results = results.Merge(temp);
                }
            }

            // Null stands for no results, the same as in the collection Errors methods.
            if (results.Count == 0)
            {
                results = null;
            }

            return results;
        }

        /// <summary>Clears the specified error kind for all violations in all child trees.</summary>
        /// <param name="errorKind">The error kind.</param>
        internal void Clear(int errorKind)
        {
            // Clear the errors trigged by the instance entity
            if (this._violations != null)
            {
                // The loop runs backwards, so removing an item does not shift the items still to
                // be checked.
                for (int iError = this._violations.Count - 1; iError >= 0; iError--)
                {
                    if (this._violations[iError].ErrorKind == errorKind)
                    {
                        this._violations.Remove(this._violations[iError]);
                    }
                }
            }

            // Clear the errors of the properties
            if (this._fieldsRef != null)
            {
                for (int iPropertiesRef = this._fieldsRef.Count - 1; iPropertiesRef >= 0; iPropertiesRef--)
                {
                    // CanRemoveAfterClear clears the child as a side effect. Children that are not
                    // removed are still cleared.
                    if (this._fieldsRef[iPropertiesRef].CanRemoveAfterClear(errorKind))
                    {
                        this._fieldsRef.Remove(this._fieldsRef[iPropertiesRef]);
                    }
                }
            }
        }

        /// <summary>Determines whether this instance can remove after clear the specified error kind.</summary>
        /// <param name="errorKind">The error kind.</param>
        /// <returns>Tells if the EntityRef can be removed.</returns>
        internal bool CanRemoveAfterClear(int errorKind)
        {
            // The clear happens first. Emptiness is then tested on the fields themselves, so an
            // entry whose collections were never created counts as empty.
            this.Clear(errorKind);

            return (this._fieldsRef == null || this._fieldsRef.Count <= 0) && (this._violations == null || !(this._violations.Count > 0));
        }

        /// <summary>Determines whether this instance has violations for the specified action.</summary>
        /// <param name="action">The action.</param>
        /// <returns>
        ///     <c>true</c> if ths instance has violations of level for the specified action; otherwise, <c>false</c>.
        /// </returns>
        public bool HasViolations(BusinessViolationLevel action)
        {
            // Errors returns null when there is nothing, so the null check stands for no
            // violations of any level.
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
