using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.ServiceModel;
using Lanlavik.Data;
using Lanlavik.Diagnostics.Tracing;
using Lanlavik.ServiceModel.Description;


namespace Lanlavik.ServiceModel
{
    /// <summary>
    /// 
    /// <suite>TakeOver - WCF Service sans Base de données</suite>
    ///     Fournit un modèle de contexte pour les services Web.
    /// </summary>
    /// 
    /// <remarks>
    ///     Méthode d'utilisation :
    ///     <para>
    ///         Instancier soit un contexte service ou bien un contexte client
    ///         selon le besoin de l'application.
    ///     </para>
    ///     <para>
    ///         Le contexte service fonctionne uniquement durant les transferts
    ///         de données et permet de transporter un contexte depuis l'application
    ///         Cliente vers le service Web.
    ///     </para>
    ///     <para>
    ///         Le contexte client permet de regrouper l'ensemble des informations
    ///         qui seront envoyées au service Web.
    ///     </para>
    /// </remarks>
    public class ServiceContextBase : ContextBase
    {
        #region Fields (12) 

        /// <summary>
        /// Created lazily from Scheme on first access to Communication; a later change to Scheme is
        /// not reflected in it.
        /// </summary>
        private Communication _communication = null;
        /// <summary>
        /// Static, so one session GUID is shared by every context in the process for its whole
        /// lifetime.
        /// </summary>
        private static Nullable<Guid> _appInsightsSessionIdGuid;
        /// <summary>
        /// Process-wide and incremented without locking, so concurrent external calls can lose
        /// increments.
        /// </summary>
        private static uint _externalServiceCallsCount;
        // Used to hold context informations created from test code. Used when there is no OperationContext.Current available. 
        [ThreadStatic]
        private static ClientContextBase _testContext;
        /// <summary>
        /// Per thread, so an override set on one thread is invisible on others, including async
        /// continuations that resume on another thread.
        /// </summary>
        [ThreadStatic]
        private static ServiceContextBase _nonWcfContext;
        /// <summary>
        /// A plain field shared by the instance; nothing shown here guards its updates.
        /// </summary>
        internal int StartedSqlTracesCount = 0;
        //Static members are lazily initialized.
        //.NET guarantees thread safety for static initialization
        private static CallBackContext _callBackContext;
        private Collection<SqlTrace> _sqlTraces = null;
        private readonly Object _sqlTracesLock = new Object();
        private Collection<WeakReference<ConnectBase>> _sqlConnectBaseList = null;
        private readonly Object _sqlConnectBaseListLock = new Object();

        #endregion

        #region Constructors (2)

        /// <summary>
        /// The scheme feeds Communication.Protocol, for example "net.pipe" for test contexts.
        /// </summary>
        protected internal ServiceContextBase(string scheme)
        {
            Scheme = scheme;
        }

        #endregion Constructors

        #region Properties (16) 

        /// <summary>
        /// Port négocié par le service via le Central
        /// </summary>
        internal string Scheme { get; set; }

        /// <summary>
        /// Gets les données de l'utilisateur
        /// </summary>
        public string UserId
        {
            get { return GetValue(ContextNamesBase.UserName); }
            internal set { SetValue(ContextNamesBase.UserName, value); }
        }

        public string Password
        {
            get { return GetValue(ContextNamesBase.PassWord); }
            internal set { SetValue(ContextNamesBase.PassWord, value); }
        }

        public string Country
        {
            get
            {
                // Language must be a specific culture; a neutral one such as "fr" makes RegionInfo
                // throw ArgumentException.
                var regionInfo = new RegionInfo(Language.Name);
                return regionInfo.TwoLetterISORegionName;
            }
        }

        public CultureInfo Language
        {
            get
            {
                string language = GetValue(ContextNamesBase.Language);
                // A missing value falls back to the thread culture, but an invalid name makes
                // CultureInfo throw.
                if (language == null)
                {
                    return System.Threading.Thread.CurrentThread.CurrentCulture;
                }
                return new CultureInfo(language);
            }
            internal set { SetValue(ContextNamesBase.Language, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is sql tracing enabled.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is sql tracing enabled; otherwise, <c>false</c>.
        /// </value>
        internal bool IsSqlTracingEnabled
        {
            get
            {
                string sqlActivatedString = GetValue(ContextNamesBase.SqlTracing);
                bool sqlActivatedbool = false;
                // Any value that is not "true" or "false", ignoring case, including null, counts
                // as disabled.
                if (Boolean.TryParse(sqlActivatedString, out sqlActivatedbool))
                {
                    return sqlActivatedbool;
                }
                return false;
            }
            set { SetValue(ContextNamesBase.SqlTracing, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is sql queries collecting is enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is sql queries collecting enabled; otherwise, <c>false</c>.
        /// </value>
        internal bool IsCollectingSqlQueriesEnabled
        {
            get
            {
                bool collectedSqlTracesActivated;
                if (Boolean.TryParse(GetValue(ContextNamesBase.SqlQueriesCollecting), out collectedSqlTracesActivated))
                {
                    return collectedSqlTracesActivated;
                }
                return false;
            }
            set { SetValue(ContextNamesBase.SqlQueriesCollecting, value); }
        }

        public Communication Communication
        {
            get
            {
                if(this._communication == null)
                {
                    this._communication = new Communication();
                    this._communication.Protocol = Communication.SchemeToProtocol(Scheme);
                }
                return this._communication;
            }
        }

        internal string AppInsightsInstrumentationKey
        {
            get
            {
                return GetValue(ContextNamesBase.AppInsightsInstrumentationKey, String.Empty);
            }
            set
            {
                SetValue(ContextNamesBase.AppInsightsInstrumentationKey, value);
            }
        }

        internal string AppInsightsSessionId
        {
            get
            {
                return GetValue(ContextNamesBase.AppInsightsSessionId, String.Empty);
            }
            set
            {
                SetValue(ContextNamesBase.AppInsightsSessionId, value);
            }
        }

        internal int AppInsigthsTraceLevel
        {
            get
            {
                string traceLevelString = GetValue(ContextNamesBase.AppInsigthsTraceLevel, "0");
                // The default "0" makes a missing key read as 0. The Caller level applies only
                // when the stored value is empty, and a non-numeric value throws FormatException.
                int appInsigthsTraceLevel = (!String.IsNullOrEmpty(traceLevelString) ? Convert.ToInt32(traceLevelString, CultureInfo.InvariantCulture) : (int)AppInsightsNotificationTraceLevel.Caller);
                
                return appInsigthsTraceLevel;
            }
            set
            {
                SetValue(ContextNamesBase.AppInsigthsTraceLevel, value);
                // Setting the level also changes the shared listener's level at once, not only
                // this context.
                AppInsightsTraceListener.CurrentTraceLevel = (AppInsightsNotificationTraceLevel) value;
            }
        }

        internal bool IsCallFromLanlavikClient
        {
            get
            {
                // Convert.ToBoolean returns false for null but throws FormatException on an
                // unrecognized string.
                return Convert.ToBoolean(GetValue(ContextNamesBase.CallFromLanlavikClient), CultureInfo.InvariantCulture);
            }
            set
            {
                SetValue(ContextNamesBase.CallFromLanlavikClient, Convert.ToString(value, CultureInfo.InvariantCulture));
            }
        }

        public string DataBaseName
        {
            get { return GetValue(ContextNamesBase.DataBaseName); }
        }

        internal Collection<SqlTrace> SqlTraces
        {
            get
            {
                if (_sqlTraces == null)
                {
                    // Double-checked locking, so concurrent first readers share one collection.
                    // The collection itself is not synchronized.
                    lock (_sqlTracesLock)
                    {
                        if (_sqlTraces == null)
                        {
                            _sqlTraces = new Collection<SqlTrace>();
                        }
                    }
                }
                return _sqlTraces;
            }
        }

        internal Collection<WeakReference<ConnectBase>> SqlConnectBaseList
        {
            get
            {
                if (_sqlConnectBaseList == null)
                {
                    lock (_sqlConnectBaseListLock)
                    {
                        if (_sqlConnectBaseList == null)
                        {
                            // Weak references let connections be collected while listed here;
                            // readers must handle targets that are gone.
                            _sqlConnectBaseList = new Collection<WeakReference<ConnectBase>>();
                        }
                    }
                }
                return _sqlConnectBaseList;
            }
        }

        internal static Nullable<Guid> AppInsightsSessionIdGuid
        {
            get
            {
                // Not locked, so two threads racing at first use may each see a different GUID
                // before one is kept.
                if (!_appInsightsSessionIdGuid.HasValue)
                {
                    _appInsightsSessionIdGuid = Guid.NewGuid();
                }

                return _appInsightsSessionIdGuid;
            }
        }

        internal static uint ExternalServiceCallCount
        {
            get
            {
                return _externalServiceCallsCount;
            }
        }

        internal static ServiceContextBase NonWcfContext
        {
            get { return _nonWcfContext; }
            set { _nonWcfContext = value; }
        }
    
        #endregion Properties

        #region Public Acceseurs (3) 

        /// <summary>
        /// Gets le contexte applicatif courant de la classe <see cref="ServiceContextBase"/>.
        /// </summary>
        /// <value>
        /// Le contexte courant.
        /// </value>
        /// <remarks>
        /// Dans le cas des tests unitaires, ce contexte peut être retrouvé grâce au ManualTest*FixtureBase dans un contexte WCF.
        /// </remarks>
        public static ServiceContextBase Current
        {
            get
            {
                // A WCF context is used only when the incoming message carries "ServiceContext";
                // otherwise the fallbacks below apply.
                if (OperationContext.Current == null || !OperationContext.Current.IncomingMessageProperties.Keys.Contains("ServiceContext"))
                {
                    // Si on n'est pas dans un contexte WCF, on propose le contexte spécifique puis le contexte de test
                    if (NonWcfContext != null)
                    {
                        return NonWcfContext;
                    }
                    if (_testContext != null)
                    {
                        // le scheme est 'net pipe' pour ne pas écrire en base avec le scheme 'http' par défaut lorsqu'on est dans un test (plusieurs dizaines de milliers de lignes pour rien) 
                        var context = new ServiceContextBase("net.pipe");
                        // A fresh copy is built on every read, so changes made to the returned
                        // context are lost on the next call to Current.
                        context.CopyFrom(_testContext);
                        return context;
                    }
                    // Outside WCF, with no override and no test context, Current is null and
                    // callers must check it.
                    return null;
                }
                // Sinon on propose le contexte WCF
                return OperationContext.Current.IncomingMessageProperties["ServiceContext"] as ServiceContextBase;
            }
        }

        public static void OverrideCurrentServiceContextBase(ServiceContextBase serviceContextBase)
        {
            // Only the calling thread is affected, because the backing field is thread-static.
            NonWcfContext = serviceContextBase;
        }

        /// <summary>
        /// Gets le contexte CallBack courant.
        /// </summary>
        /// <value>
        /// Le contexte courant.
        /// </value>
        internal static CallBackContext CurrentCallBack
        {
            get
            {
                // Not locked; a race at first use can create two instances, and only one is kept.
                if (_callBackContext == null)
                {
                    _callBackContext = new CallBackContext();
                }
                return _callBackContext;
            }
        }

        /// <summary>
        /// Gets le <see cref="ClientContextBase"/> uniquement utilisé dans les tests unitaires.
        /// </summary>
        /// <value>
        /// The panier.
        /// </value>
        internal static ClientContextBase TestContext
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
        #endregion Public Acceseurs 

        #region Public Methods (6)

        /// <summary>
        /// Copie les données d'un contexte externe vers le contexte service.
        /// </summary>
        /// <param name="context">Le contexte source.</param>
        /// <exception cref="ArgumentNullException">
        /// Si le paramètre <paramref name="context"/> vaut <see langword="null"/>.
        /// </exception>
        #region Le mécanisme de propagation des informations du contexte WCF est devenu obsolète
        public virtual void CopyFromExternalContext(ExternalContextBase context)
        {
            // Existing properties are removed first, so keys missing from the source do not
            // survive.
            Clear();
            foreach(var key in context.Properties.Keys)
            {
                // Add is used, so the source keys must be distinct.
                Properties.Add(key, context.Properties[key]);
            }
        }
        #endregion

        #endregion

        #region Internal Methods (1)

        internal virtual void NotifyContextChange()
        {
            // Only calls not flagged as coming from a Lanlavik client raise the counter that
            // numbers session ids.
            if (!IsCallFromLanlavikClient)
            {
                _externalServiceCallsCount++;
            }

            // An instrumentation key in the context wins: the listener takes level, key and
            // session from the caller.
            if (!String.IsNullOrEmpty(AppInsightsInstrumentationKey))
            {
                AppInsightsTraceListener.CurrentTraceLevel = (AppInsightsNotificationTraceLevel) AppInsigthsTraceLevel;
                AppInsightsTraceListener.AppInsightsInstrumentationKey = AppInsightsInstrumentationKey;
                AppInsightsTraceListener.AppInsightsSessionId = AppInsightsSessionId;
            }
            else
            {
                if (!IsCallFromLanlavikClient)
                {
                    // Builds "GUID_count" with the count zero-padded to ten digits, for example
                    // the 7th external call gives "..._0000000007".
                    AppInsightsTraceListener.AppInsightsSessionId = String.Format(
                        CultureInfo.InvariantCulture,
                        "{0}_{1}",
                        AppInsightsSessionIdGuid.ToString(),
                        ExternalServiceCallCount.ToString("D10", CultureInfo.InvariantCulture)
                    );
                    // External callers without their own key get telemetry disabled.
                    AppInsightsTraceListener.CurrentTraceLevel = AppInsightsNotificationTraceLevel.Disable;
                }
            }
        }

        #endregion //Internal Methods
    }
}
