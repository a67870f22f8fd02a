/*
 * Holds the server-side values of one operation: client id, domain id, dataset label, application
 * kind and employee flag in the base key/value store. It also keeps fields for the lazily loaded
 * licence and the connection overrides read by DomainConnectionStringRule. Current returns the
 * base's current context when it already is a ServiceContext. Otherwise it uses a thread test
 * context, or wraps the base context in a new ServiceContext and stores that in the WCF incoming
 * message properties or in NonWcfContext. Init resets the non-stored state and is called by Clear
 * and after copying a V1 external context.
 */
using System;
using System.ServiceModel;
using System.Xml.Serialization;

using Lanlavik.Data;
using Lanlavik.Data.SqlClient;
using Lanlavik.Progiciel.Data.Domain;
using Lanlavik.Progiciel.Data.Licence;
using Lanlavik.Progiciel.ServiceModel.Description;
using Lanlavik.ServiceModel;
using Lanlavik.ServiceModel.Configuration;
using Lanlavik.ServiceModel.Description;

namespace Lanlavik.Progiciel.ServiceModel
{
    /// <summary>
    /// Contains the contextual information for the Lanlavik.Progiciel application
    /// </summary>
    public class ServiceContext : ServiceContextBase
    {
        /// <summary>
        /// Per-thread test source; Current builds _testServiceContext from it on first use and
        /// reuses that instance afterwards.
        /// </summary>
        [ThreadStatic]
        private static ClientContext _testContext;

        [ThreadStatic]
        private static ServiceContext _testServiceContext;

        /// <summary>
        /// Gets value that specified communication technology used by the Lanlavik.Progiciel application during this operation
        /// </summary>
        public RadicalApplication RadicalApplication
        {
            get
            {
                // Enum.Parse throws when the stored value is missing or is not a member name of
                // RadicalApplication.
                return (RadicalApplication)Enum.Parse(typeof(RadicalApplication), this.GetValue("Radical"));
            }
            internal set
            {
                SetValue("Radical", value.ToString());
            }
        }

        /// <summary>
        /// Gets value Lanlavik.Progiciel DomainId of the Lanlavik.Progiciel application during this operation
        /// </summary>
        public int DomainId
        {
            get
            {
                // A missing or non-numeric value reads as -1, e.g. "abc" gives -1 and "12" gives
                // 12.
                if (Int32.TryParse(GetValue("DomainId"), out Int32 val))
                {
                    return val;
                }
                else
                {
                    return -1;
                }
            }
            internal set
            {
                SetValue("DomainId", value);
            }
        }

        /// <summary>
        /// Gets value Lanlavik.Progiciel ClientId of the Lanlavik.Progiciel application current
        /// </summary>
        public string ClientId
        {
            get
            {
                return GetValue("ClientId");
            }
            internal set
            {
                SetValue("ClientId", value);
            }
        }

        /// <summary>
        /// Gets value Lanlavik.Progiciel DataSet of the Lanlavik.Progiciel application during this operation
        /// </summary>
        public string DataSetLabel
        {
            get
            {
                return GetValue("DataSetLabel");
            }
            internal set
            {
                SetValue("DataSetLabel", value);
            }
        }

        #region Gestion restriction

        /// <summary>
        /// Gets value InstalledLicence of the Lanlavik.Progiciel application during this operation
        /// </summary>
        public InstalledLicence InstalledLicence
        {
            get
            {
                BusinessResult result = null;
                // Loaded on first read from InstalledLicenceProvider, with
                // DBLicenceProvider.GetLicence as the source, and the used-volumes bytes are
                // attached. It returns null when the provider reports failure or a
                // NullReferenceException is raised during loading.
                if (_installedLicence == null)
                {
                    try
                    {
                        _installedLicence = InstalledLicenceProvider.GetLicence(ClientId, DomainId, ConfigurationDeployment.ApplicationInformations.ApplicationName,
                                                                                    DBLicenceProvider.GetLicence, out _usedVolumesStream, out result);
                        if (result.IsSuccess == false)
                        {
                            return null;
                        }

                        _installedLicence.UsedVolumesData = _usedVolumesStream;
                    }
                    catch (NullReferenceException)
                    {
                        return null;
                    }

                    return _installedLicence;
                }
                else
                {
                    return _installedLicence;
                }
            }
        }
        #endregion

        internal bool PreferOldSqlVersion
        {
            get
            {
                // The string overload is chosen so that a missing value comes back as null and
                // fails TryParse.
                var val = GetValue("InitDomainInOldVersion", (string)null);
                if (Boolean.TryParse(val, out Boolean val2))
                {
                    return val2;
                }
                else
                {
                    // Without a parseable value in the context, the command-line domain
                    // initialization setting decides.
                    return Configuration.CommandLineParameters.Default.DomainInitialization.InitDomainInOldVersion.Value;
                }
            }
        }

        /// <summary>
        /// Gets value AppInsights folder in order to save local log
        /// </summary>
        internal string AppInsightsFolder
        {
            get { return GetValue(ContextNames.AppInsightsFolder, string.Empty); }
            set { SetValue(ContextNames.AppInsightsFolder, value); }
        }

        /// <summary>
        /// Gets value is current user is a employee
        /// </summary>
        public bool IsEmployee
        {
            get { return GetValue(ContextNames.IsEmployee, false); }
            internal set { SetValue(ContextNames.IsEmployee, value); }
        }

        #region Only for test purpose
        internal static ClientContext TestContext
        {
            get
            {
                return _testContext;
            }
            // Clearing the test context also drops the service context built from it, so the next
            // Current does not return a stale one.
            set
            {
                _testContext = value;
                if (value == null)
                {
                    _testServiceContext = null;
                }
            }
        }

        #endregion

        /// <summary>
        /// Get current server context on service side
        /// </summary>
        public static new ServiceContext Current
        {
            get
            {
                ServiceContext context = ServiceContextBase.Current as ServiceContext;

                if (context == null)
                {
                    // It's a test context
                    if (_testServiceContext != null)
                    {
                        return _testServiceContext;
                    }
                    else if (_testContext != null)
                    {
                        // The test context's values are copied into a new ServiceContext with the
                        // net.pipe scheme, which is cached for this thread.
                        _testServiceContext = new ServiceContext(_testContext, Uri.UriSchemeNetPipe);
                        return _testServiceContext;
                    }
                    else if (ServiceContextBase.Current != null) // Non WCF context
                    {

                        // Wraps a base context that is not a ServiceContext by copying its values
                        // and reusing its scheme.
                        context = new ServiceContext(ServiceContextBase.Current, ServiceContextBase.Current.Scheme);

                        if (OperationContext.Current != null)
                        {
                            // Outside WCF, NonWcfContext is replaced only when it already holds a
                            // context; otherwise the new context is just returned.
                            OperationContext.Current.IncomingMessageProperties["ServiceContext"] = context;
                        }
                        else if (NonWcfContext != null)
                        {
                            NonWcfContext = context;
                        }
                    }
                }

                // Null when there is no base context and no test context.
                return context;
            }
        }

        private byte[] _usedVolumesStream = null;
        private InstalledLicence _installedLicence = null;

        #region Constructor

        /// <summary>
        /// CopyFrom fills the key/value store from the given context; the licence and override
        /// fields start empty.
        /// </summary>
        internal ServiceContext(ContextBase contextBase, string scheme) : base(scheme)
        {
            CopyFrom(contextBase);
        }

        #endregion

        #region Private methods

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override void Clear()
        {
            // Base values are cleared first, then Init resets the licence and connection overrides
            // that the base does not know about.
            base.Clear();
            Init();
        }

        /// <summary>
        /// Leaves the key/value store untouched; only the fields kept outside it are reset.
        /// </summary>
        private void Init()
        {
            DomainLocation = null;
            ConnectDataSource = null;
            ConnectDataBase = null;
            ConnectUser = null;
            ConnectUserPassword = null;
            IsDomainIdUnspecified = false;
            _installedLicence = null;
        }

        #endregion

        /// <summary>
        /// A V1 external context is mapped field by field: Language from its culture name and
        /// RadicalApplication parsed by name. Init then drops the cached licence and overrides,
        /// which belonged to the previous identity. Other context types are handled by the base.
        /// </summary>
        public override void CopyFromExternalContext(ExternalContextBase context)
        {
            if (context is ExternalContextV1)
            {
                ExternalContextV1 clientContext = context as ExternalContextV1;

                ClientId = clientContext.ClientId;
                DataSetLabel = clientContext.DataSetLabel;
                DomainId = clientContext.DomainId;
                Language = new System.Globalization.CultureInfo(clientContext.Language);
                RadicalApplication = (RadicalApplication)Enum.Parse(typeof(RadicalApplication), clientContext.RadicalApplication);
                UserId = clientContext.UserId;
                Init();
            }
            else
            {
                base.CopyFromExternalContext(context);
            }
        }

        #region Disconnection specific

        /// <summary>
        /// Set by DomainConnectionStringRule after the first domain lookup on this context and
        /// reset to null by its clear methods and by Init.
        /// </summary>
        internal DomainLocation DomainLocation { get; set; }

        internal string ConnectDataSource { get; set; }

        internal string ConnectDataBase { get; set; }

        internal string ConnectUser { get; set; }

        internal string ConnectUserPassword { get; set; }

        internal bool IsDomainIdUnspecified { get; set; }

        #endregion
    }
}
