/*
 * Immutable holder for the installed licence, the domain creation response and whether the
 * database already exists. The constructor sets all three read-only fields once and the properties
 * only return them, so a different combination needs a new instance.
 */
using Lanlavik.Progiciel.Data.Licence;

namespace Lanlavik.Progiciel.Data.Domain
{
    public class DataBaseCreationContext
    {
        private readonly DomainCreationResponse _domainCreationMode;
        private readonly InstalledLicence _licence;
        private readonly bool _isDataBaseAlreadyExisting;

        public DomainCreationResponse DomainCreationMode
        {
            get { return _domainCreationMode; }
        }

        public InstalledLicence Licence
        {
            get { return _licence; }
        }

        public bool IsDatabaseAlreadyExisting
        {
            get { return _isDataBaseAlreadyExisting; }
        }

        public DataBaseCreationContext(InstalledLicence licence, DomainCreationResponse domainCreationMode, bool isDatabaseAlreadyExisting)
        {
            _licence = licence;
            _domainCreationMode = domainCreationMode;
            _isDataBaseAlreadyExisting = isDatabaseAlreadyExisting;
        }
    }
}
