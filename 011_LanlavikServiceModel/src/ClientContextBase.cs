using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Lanlavik.ServiceModel.Description;
using System.ServiceModel;


namespace Lanlavik.ServiceModel
{
    /// <summary>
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
    public class ClientContextBase : ContextBase
    {
        #region Constructors (1)

        public ClientContextBase()
        {
        }

        #endregion Constructors

        #region Properties (5) 

        /// <summary>
        /// Gets les données de l'utilisateur
        /// </summary>
        public string UserId
        {
            get
            {
                return GetValue(ContextNamesBase.UserName);
            }
            set
            {
                SetValue(ContextNamesBase.UserName, value);
            }
        }

        public string Password
        {
            get { return GetValue(ContextNamesBase.PassWord); }
            set { SetValue(ContextNamesBase.PassWord, value); }
        }

        public CultureInfo Language
        {
            get
            {
                string language = GetValue(ContextNamesBase.Language);
                if (language == null)
                {
                    return System.Threading.Thread.CurrentThread.CurrentCulture;
                }
                return new CultureInfo(language);
            }
            set
            {
                // Stored as an IETF tag so the service side can rebuild it with new CultureInfo;
                // assigning null throws NullReferenceException.
                SetValue(ContextNamesBase.Language, value.IetfLanguageTag);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [is SQL tracing enabled].
        /// </summary>
        /// <value><c>true</c> if [is SQL tracing enabled]; otherwise, <c>false</c>.</value>
        internal bool IsSqlTracingEnabled
        {
            get
            {
                string sqlActivatedString = GetValue(ContextNamesBase.SqlTracing);
                bool sqlActivatedbool = false;
                if (Boolean.TryParse(sqlActivatedString, out sqlActivatedbool))
                {
                    return sqlActivatedbool;
                }
                return false;
            }
            set
            {
                SetValue(ContextNamesBase.SqlTracing, value);
            }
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
                // This local is never read; the same key is read again below.
                string collectedSqlTracesActivatedString = GetValue(ContextNamesBase.SqlQueriesCollecting);
                bool collectedSqlTracesActivatedBool = false;
                // Values other than "true" or "false", in any case, read as disabled.
                if (Boolean.TryParse(GetValue(ContextNamesBase.SqlQueriesCollecting), out collectedSqlTracesActivatedBool))
                {
                    return collectedSqlTracesActivatedBool;
                }
                return false;
            }
            set { SetValue(ContextNamesBase.SqlQueriesCollecting, value); }
        }

        #endregion Properties
    }
}
