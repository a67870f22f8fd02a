namespace Lanlavik.Data.Internal
{
    using System;
    using System.Collections.ObjectModel;
    using System.Runtime.Serialization;

    /// <summary>Class Collection qui stock la liste des EntityRef pour un objet entite principale gerer du systeme. Ce sont
    ///     les entites qui seront recuperer par le MetaData Framework pour la validation.</summary>
    [Serializable]
    [CollectionDataContract]
    public class PropertyRefCollection : Collection<PropertyRef>
    {
        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="PropertyRefCollection"/> class.</summary>
        public PropertyRefCollection()
        {
        }

        #endregion

        /// <summary>Gets the <see cref="PropertyRef"/> with the specified property name.</summary>
        public PropertyRef this[string propertyName]
        {
            // Names are compared ordinally, so case matters. A name that is not found adds a new
            // entry to the collection on read.
            get
            {
                bool found = false;
                PropertyRef pr = null;
                foreach (PropertyRef pr2 in this)
                {
                    if (string.Equals(pr2.PropertyName, propertyName, StringComparison.Ordinal))
                    {
                        pr = pr2;
                        found = true;
                        break;
                    }
                }

                if (found)
                {
                    return pr;
                }

                // entity not found, let's build it
                PropertyRef newPr = new PropertyRef(propertyName);
                this.Add(newPr);

                return newPr;
            }
        }

        /// <summary>Return all violations errors</summary>
        /// <returns>the BusinessViolationCollection</returns>
        public BusinessViolationCollection Errors()
        {
            return this.Errors(BusinessErrorKinds.Empty);
        }

        /// <summary>Return all violations error for parameters</summary>
        /// <param name="errorToSearch">The instance error to search.</param>
        /// <returns>the BusinessViolationCollection</returns>
        public BusinessViolationCollection Errors(int errorToSearch)
        {
            // Unlike EntityRef.Errors, this returns an empty collection and never null.
            BusinessViolationCollection results = new BusinessViolationCollection();
            BusinessViolationCollection temp = new BusinessViolationCollection();
            foreach (PropertyRef entityRef in this)
            {
                temp = entityRef.Errors(errorToSearch);
                results = results.Merge(temp);
            }

            return results;
        }
    }
}
