/*
 * Keeps the client-side values of a session: client id, domain id, dataset label, database name,
 * access token and flags. These live in the key/value store of the base class, while the
 * authenticated user and the installed licence are plain fields. Current picks the instance in
 * effect in this order: a thread-static test context, then the context of the test service
 * provider, then the context of the regular service provider. Clone copies the stored values and
 * then assigns the user and licence references onto the copy. ConnectionStringCache, also declared
 * here, joins application name, version bounds, domain id and dataset label into an '@'-separated
 * key and can rebuild itself from such a key; DomainConnectionStringRule uses that key for its
 * domain location cache.
 */
using System;
using System.ServiceModel;
using System.Text;

using Lanlavik.Data.Internal.ServiceModel;
using Lanlavik.Progiciel.Data.Domain;
using Lanlavik.Progiciel.Data.Licence;
using Lanlavik.Progiciel.ServiceModel.Description;
using Lanlavik.ServiceModel;
using Lanlavik.ServiceModel.Description;

namespace Lanlavik.Progiciel.ServiceModel
{
    /// <summary>
    /// Contains the contextual information for the Lanlavik.Progiciel application
    /// </summary>
    public class ClientContext : ClientContextBase
    {
        /// <summary>
        /// Each thread sees its own value. When set through TestContext, it takes precedence over
        /// every service provider in both Current and Clone.
        /// </summary>
        [ThreadStatic]
        private static ClientContext _testContext;
        /// <summary>
        /// Held as a field rather than a store entry; Clone and Clear handle it by hand.
        /// </summary>
        private InstalledLicence _installedLicence;
        private Lanlavik.Progiciel.Data.Domain.User _authenticatedUser = null;

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the ClientContext class
        /// </summary>
        public ClientContext()
        { }
        #endregion

        #region Factory

        /// <summary>
        /// Gets the current client context
        /// </summary>
        /// <returns>The current client context</returns>
        public static ClientContext Current
        {
            get
            {
                ClientContext clientContext;
                // The thread's test context wins over any service provider, so a test can swap the
                // context without building a provider.
                if (_testContext != null)
                {
                    clientContext = _testContext;
                }
                else
                {
                    // In this branch a provider whose context is not a ClientContext yields null
                    // from the 'as' cast, and that null is returned without the exception below.
                    if (Lanlavik.ServiceModel.ServiceProviderHelperBase.TestServiceProvider != null)
                        clientContext = ((IServiceProviderForMWC)Lanlavik.ServiceModel.ServiceProviderHelperBase.TestServiceProvider).ClientContext as ClientContext;
                    else
                    {
                        clientContext = ((IServiceProviderForMWC)Lanlavik.ServiceModel.ServiceProviderHelperBase.ServiceProvider).ClientContext as ClientContext;
                        if (clientContext == null)
                        {
                            // Reached only on the non-test path, when the regular provider's
                            // context is missing or of another type.
                            throw new NotSupportedException("You can not access information in context because you do not initialize the ServiceProvider with the type of context 'ProgicielClientContext'");
                        }
                    }
                }

                return clientContext;
            }
        }

        /// <summary>
        /// Writes only the calling thread's slot; other threads keep their own value or none.
        /// </summary>
        internal static ClientContext TestContext
        {
            get
            {
                return _testContext;
            }
            set
            {
                _testContext = value;
            }
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Set and Get Radical application
        /// </summary>
        public string RadicalApplication
        {
            get
            {
                return GetValue("Radical");
            }
            set
            {
                SetValue("Radical", value);
            }
        }

        /// <summary>
        /// Set and Get Client id
        /// </summary>
        public string ClientId
        {
            get
            {
                return GetValue("ClientId");
            }
            set
            {
                SetValue("ClientId", value);
            }
        }

        /// <summary>
        /// Set and Get Domain id
        /// </summary>
        public int DomainId
        {
            get
            {
                // -1 is the default when no domain has been set; ServiceContext and
                // DomainConnectionStringRule treat -1 as "no domain".
                return GetValue("DomainId", -1);
            }
            set
            {
                SetValue("DomainId", value);
                // After the value is stored, the DomainIdChangedNative callback is invoked with
                // the new id, if one is registered; SetDomainIdWithoutInteropCall writes the same
                // key without this call.
                if (OperationContextFunc.DomainIdChangedNative != null)
                {
                    OperationContextFunc.DomainIdChangedNative(value);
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
        /// Stored under ContextNames.IsEmployee and read as false when absent;
        /// ServiceContext.IsEmployee uses the same key.
        /// </summary>
        public bool IsEmploye
        {
            get { return GetValue(ContextNames.IsEmployee, false); }
            set { SetValue(ContextNames.IsEmployee, value); }
        }

        /// <summary>
        /// Writes the same "DomainId" key as the DomainId setter but skips the
        /// DomainIdChangedNative callback.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void SetDomainIdWithoutInteropCall(int domainId)
        {
            SetValue("DomainId", domainId);
        }

        /// <summary>
        /// Set and Get DataSet label
        /// </summary>
        public string DataSetLabel
        {
            get
            {
                return GetValue("DataSetLabel");
            }
            set
            {
                SetValue("DataSetLabel", value);
            }
        }

        /// <summary>
        /// Set and Get Database Name
        /// </summary>
        public string DataBaseName
        {
            get
            {
                return GetValue(ContextNamesBase.DataBaseName);
            }
            set
            {
                SetValue(ContextNamesBase.DataBaseName, value);
            }
        }

        /// <summary>
        /// Only code inside this assembly can assign it; Clear resets it to null.
        /// </summary>
        public User AuthenticatedUser
        {
            get { return _authenticatedUser; }
            internal set { _authenticatedUser = value; }
        }

        /// <summary>
        /// Get InstalledLicence
        /// </summary>
        public InstalledLicence InstalledLicence
        {
            get
            {
                return _installedLicence;
            }
            internal set
            {
                _installedLicence = value;
            }
        }

        /// <summary>
        /// Write-only here. ServiceContext.PreferOldSqlVersion reads the same key with
        /// Boolean.TryParse and falls back to the command-line setting when the value does not
        /// parse.
        /// </summary>
        internal bool InitDomainInOldVersion
        {
            set
            {
                SetValue("InitDomainInOldVersion", value);
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Does a full copy of ClientContext
        /// </summary>
        /// <returns>A ClientContext copy</returns>
        public ClientContext Clone()
        {
            // With a thread test context set, the copy is taken from it rather than from this
            // instance, so the result mirrors the test context's stored values.
            ClientContext context;
            if (_testContext != null)
            {
                context = _testContext.Clone<ClientContext>();
            }
            else
            {
                context = base.Clone<ClientContext>();
            }

            // The references are assigned, not duplicated, so the copy and this instance share the
            // same User and InstalledLicence objects.
            context.AuthenticatedUser = AuthenticatedUser;
            context.InstalledLicence = InstalledLicence;
            return context;
        }

        /// <summary>
        /// Does a full copy of the given ClientContext into current ClientContext
        /// </summary>
        /// <param name="clientContext">The ClientContext to copy</param>
        public void CopyFrom(ClientContext clientContext)
        {
            // This method itself does not assign AuthenticatedUser or InstalledLicence, unlike
            // Clone.
            base.CopyFrom(clientContext);
        }
        #endregion

        /// <summary>
        /// With no service provider attached the calling thread counts as the owner; otherwise the
        /// provider decides.
        /// </summary>
        internal bool IsCurrentThreadOwner
        {
            get
            {
                if (_serviceProvider == null)
                {
                    return true;
                }
                else
                {
                    return _serviceProvider.IsCurrentThreadOwner;
                }
            }
        }

        public string AccessToken
        {
            get { return GetValue(ContextNamesBase.AccessToken); }
            set { SetValue(ContextNamesBase.AccessToken, value); }
        }

        /// <summary>
        /// Put context in start status
        /// </summary>
        internal void Clear()
        {
            // DomainId is reset through its setter, so the DomainIdChangedNative callback fires
            // with -1; UserId and Password are properties of the base class.
            ClientId = null;
            DataBaseName = null;
            DataSetLabel = null;
            DomainId = -1;
            UserId = null;
            InstalledLicence = null;
            Password = null;
            AuthenticatedUser = null;
            AccessToken = null;
        }       
    }
    /// <summary>
    /// An identity for one domain database lookup: what a deployed application asks for (name,
    /// version range, domain, dataset), plus the resolved location text in ConnectionStringInfo.
    /// </summary>
    public class ConnectionStringCache
    {
        #region Public Properties

        public string ApplicationName { get; internal set; }

        public string DatabaseVersionMin { get; internal set; }

        public string DatabaseVersionMax { get; internal set; }

        public string DataSetLabel { get; internal set; }

        public int DomainId { get; internal set; }

        /// <summary>
        /// The constructor leaves it unset; DomainConnectionStringRule.CacheConnectionStrings fills
        /// it as "DataSource@DataBaseName".
        /// </summary>
        public string ConnectionStringInfo { get; internal set; }
        #endregion

        #region Constructors

        internal ConnectionStringCache(string applicationName, string databaseVersionMin, string databaseVersionMax, string dataSetLabel, int domainId)
        {
            this.ApplicationName = applicationName;
            this.DatabaseVersionMax = databaseVersionMax;
            this.DatabaseVersionMin = databaseVersionMin;
            this.DataSetLabel = dataSetLabel;
            this.DomainId = domainId;
        }
        #endregion

        #region Internal Properties

        internal string Key
        {
            get
            {
                StringBuilder sb = new StringBuilder();

                sb.Append(this.ApplicationName);
                sb.Append("@");
                sb.Append(this.DatabaseVersionMin);
                sb.Append("@");
                sb.Append(this.DatabaseVersionMax);
                sb.Append("@");
                sb.Append(this.DomainId.ToString(System.Globalization.CultureInfo.InvariantCulture));
                sb.Append("@");
                sb.Append(this.DataSetLabel);

                return sb.ToString();
            }
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Reads the parts back by position in the same order as Key; the label (position 5) is
        /// passed before the domain id (position 4) because that is the constructor's parameter
        /// order. Int32.Parse throws FormatException when the fourth part is not a number.
        /// </summary>
        internal static ConnectionStringCache CreateInstanceFromKey(string key)
        {
            ConnectionStringCache connectionStringCache = new ConnectionStringCache(Lanlavik.StringHelper.ExtractWord(1, key, "@"),
                                                                                    Lanlavik.StringHelper.ExtractWord(2, key, "@"),
                                                                                    Lanlavik.StringHelper.ExtractWord(3, key, "@"),
                                                                                    Lanlavik.StringHelper.ExtractWord(5, key, "@"),
                                                                                    Int32.Parse(Lanlavik.StringHelper.ExtractWord(4, key, "@"), System.Globalization.CultureInfo.InvariantCulture)
                                                                                   );
            return connectionStringCache;

        }
        #endregion


        public override string ToString()
        {
            return this.Key + "@" + this.ConnectionStringInfo;
        }

    }

}
