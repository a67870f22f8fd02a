namespace Lanlavik.Data.Internal
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>Class qui reference les proprietes ou champs de l'entite ayant leve des erreurs</summary>
    [Serializable]
    [CollectionDataContract]
    public class RuleViolationCollection : BusinessViolationCollectionBase
    {
        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="RuleViolationCollection"/> class.</summary>
        public RuleViolationCollection()
        {
        }

        #endregion

        /// <summary>Return all violations errors</summary>
        /// <returns>the BusinessViolationCollection</returns>
        public BusinessViolationCollection Errors()
        {
            // Returns null when nothing matches, unlike PropertyRefCollection.Errors.
            return this.AllViolations(BusinessErrorKinds.Empty);
        }

        /// <summary>Return all violations comming from errors for parameters</summary>
        /// <param name="errorToSearch">The instance error to search.</param>
        /// <returns>the BusinessViolationCollection</returns>
        public BusinessViolationCollection AllViolations(int errorToSearch)
        {
            BusinessViolationCollection bvc = new BusinessViolationCollection();

            foreach (BusinessViolation bv in this)
            {
                // -1 matches every error kind.
                if (bv.ErrorKind == errorToSearch || errorToSearch == -1)
                {
                    bvc.Add(bv);
                }
            }

            if (bvc.Count == 0)
            {
                bvc = null;
            }

            return bvc;
        }
    }
}
