/*
 * Supplies the access token used for Web API calls, reusing a stored or context token when it can
 * and otherwise posting credentials to an authentication URL derived from the request URL.
 * RetrieveAccessToken reads the token store (client side only), then falls back to the client
 * context token under implicit endpoint security, dropping it when the requested dataset label
 * differs from the context one. If nothing usable remains, Authenticate builds credentials from
 * the client or service context, posts them and, on client side, saves the returned token.
 * BuildDataSetLabel's rule feeds both credential and tenant building.
 */
using System;
using System.Globalization;
using System.Collections.Generic;

using Lanlavik.Data;
using Lanlavik.Progiciel.Data.Domain;
using Lanlavik.Progiciel.Security;
using Lanlavik.Progiciel.Startup;
using Lanlavik.ServiceModel;
using Lanlavik.Security;
using Lanlavik.ServiceModel.Security;
using Lanlavik.ServiceModel.Configuration;
using Lanlavik.ServiceModel.Runtime;

namespace Lanlavik.Progiciel.ServiceModel.WebApiClient.Internal
{
    internal class WebApiAuthentication
    {
        private readonly WebApiRequestHelperParameter _webApiRequestHelperParameter;
        private readonly string _requestUrl;
        private readonly IServiceEndpointsSecurityContext _securityContext;
        /// <summary>
        /// Token store, read and written only when running on client side.
        /// </summary>
        private readonly TokensContext _tokenRepository;

        public WebApiAuthentication(string requestUrl, WebApiRequestHelperParameter param, ITokensContextAccessor tokenRepositoryAccessor)
        {
            Requires.NotNull(requestUrl, "requestUrl");
            Requires.NotNull(param, "param");

            this._webApiRequestHelperParameter = param;
            this._requestUrl = requestUrl;
            // Its ServiceEndpointsAuthentication setting decides whether the client context token
            // may be reused.
            this._securityContext = new Lanlavik.Security.ServiceEndpointsSecurityContext();

            this._tokenRepository = tokenRepositoryAccessor.TokensContext;
        }

        public BusinessResult<string> RetrieveAccessToken()
        {
            BusinessResult<string> result = new BusinessResult<string>();

            // On service side none of the branches below set a value, so every call there
            // authenticates anew.
            if (StandardServiceParametersBase.StandardParameters.Side == Side.ClientSide)
            {
                result.Value = this._tokenRepository.ReadAccessToken(BuildTenantFromClientContext());
            }

            if (string.IsNullOrEmpty(result.Value))
            {
                if (_securityContext.ServiceEndpointsAuthentication == ServiceEndpointsSecurityActivation.Implicit)
                {
                    if (StandardServiceParametersBase.StandardParameters.Side == Side.ClientSide)
                    {
                        if (!string.IsNullOrEmpty(ClientContext.Current?.AccessToken))
                        {
                            result.Value = ClientContext.Current.AccessToken;
                        }
                    }
                }

                if (StandardServiceParametersBase.StandardParameters.Side == Side.ClientSide)
                {
                    // Case-insensitive, so "PROD" matches a context label "prod" and the token is
                    // kept; an empty parameter label "" never matches a context label "X", so the
                    // token is dropped and a fresh authentication is forced.
                    if (this._webApiRequestHelperParameter.DataSetLabel != null &&
                        !this._webApiRequestHelperParameter.DataSetLabel.Equals(ClientContext.Current.DataSetLabel, StringComparison.OrdinalIgnoreCase))
                    {
                        result.Value = null;
                    }
                }
            }

            // Covers both a null and an empty token, whichever branch left it.
            if (string.IsNullOrEmpty(result.Value))
            {
                Lanlavik.Diagnostics.Trace.WriteLine("WebApiAuthentication :\u00A0Pas de jeton trouvé. Authentification.", Diagnostics.TraceLevel.Verbose);
                result = this.Authenticate();
            }
            else
            {
                Lanlavik.Diagnostics.Trace.WriteLine("WebApiAuthentication :\u00A0Un jeton d'authentification est trouvé.", Diagnostics.TraceLevel.Verbose);
            }

            return result;
        }

        private BusinessResult<string> Authenticate()
        {
            Credentials credentials = BuildCredentialsFromContext();

            Dictionary<string, string> headers = WebApiRequestClientContextHelper.CreateClientContextHeader();
            // Posts the credentials as the request body, together with the client context headers.
            var getHelper = new WebApiPostRequestLauncher<Credentials>(_webApiRequestHelperParameter);

            // Derived from the request URL through the handler chain, not configured separately.
            string url = BuildAuthenticateWebApiUrl( );

            Lanlavik.Diagnostics.Trace.WriteLine(
                String.Format(
                    CultureInfo.InvariantCulture,
                    "WebApiAuthentication : Authentification sur l'url={0}",
                    url), Diagnostics.TraceLevel.Verbose);

            BusinessResult<string> result = getHelper.LaunchRequestInternal<string>(url, headers, credentials);

            if (result.IsSuccess)
            {
                Lanlavik.Diagnostics.Trace.WriteLine("WebApiAuthentication : Authentification réussie.", Diagnostics.TraceLevel.Verbose);

                //on ne sauvegarde pas de token côté services, car :
                //-- mauvaise gestion des réinitialisations de pool avec httpModule ASP.NET
                //-- L'Impersonation implique de stocker les tokens d'authentification en mémoire et non dans un cookie
                if ( StandardServiceParametersBase.StandardParameters.Side == Side.ClientSide )
                {
                    _tokenRepository.SaveTokens( result.Value , "" , BuildTenantFromClientContext( ) );
                }
            }

            return result;
        }

        private Credentials BuildCredentialsFromContext()
        {
            // Client side takes the identity of the logged-in user; service side relies on the
            // login and password set on the parameter.
            if (StandardServiceParametersBase.StandardParameters.Side == Side.ClientSide)
            {
                return this.BuildCredentialsFromClientContext();
            }
            else
            {
                return this.BuildCredentialsFromServiceContext();
            }
        }

        private Credentials BuildCredentialsFromClientContext()
        {
            var dataSetLabel = this.BuildDataSetLabel(ClientContext.Current.DataSetLabel);
            // The password leaves its SecureString here and may be crypted before being sent.
            var clientPwd = EncryptUserPass(ClientContext.Current.AuthenticatedUser.ClientPassword);

            return new Credentials()
            {
                ClientId = ClientContext.Current.ClientId,
                DataSetLabel = dataSetLabel,
                DomainId = ClientContext.Current.DomainId.ToString(CultureInfo.InvariantCulture),
                UserLogin = ClientContext.Current.AuthenticatedUser.Login,
                UserPassword = clientPwd
            };
        }

        private Credentials BuildCredentialsFromServiceContext()
        {
            // Only null is rejected; an empty login or password passes this check.
            if (this._webApiRequestHelperParameter.UserLogon == null || this._webApiRequestHelperParameter.UserPassword == null)
            {
                throw new UserInfoNotFoundException();
            }

            // Service side takes the client, domain and dataset from ServiceContext rather than
            // ClientContext.
            var dataSetLabel = this.BuildDataSetLabel(ServiceContext.Current.DataSetLabel);

            return new Credentials()
            {
                ClientId = ServiceContext.Current.ClientId,
                DataSetLabel = dataSetLabel,
                DomainId = ServiceContext.Current.DomainId.ToString(CultureInfo.InvariantCulture),
                UserLogin = this._webApiRequestHelperParameter.UserLogon,
                UserPassword = this._webApiRequestHelperParameter.UserPassword
            };
        }

        /// <summary>
        /// A null parameter label falls back to the context label, an empty one yields null, and
        /// any other value wins: null with context "A" gives "A", "" gives null, "B" gives "B".
        /// </summary>
        internal string BuildDataSetLabel(string contextLabel)
        {
            string dataSetLabel = this._webApiRequestHelperParameter.DataSetLabel;
            if (dataSetLabel == null)
            {
                dataSetLabel = contextLabel;
            }
            else if (string.IsNullOrEmpty(dataSetLabel))
            {
                dataSetLabel = null;
            }

            return dataSetLabel;
        }

        /// <summary>
        /// Encryptes the user pass.
        /// </summary>
        /// <param name="pwd">The PWD.</param>
        private string EncryptUserPass(System.Security.SecureString pwd)
        {
            // A null SecureString stays null and is never crypted, unlike the string overload,
            // which crypts null as an empty string.
            string clearPwd = null;

            if (pwd != null)
            {
                clearPwd = this.EncryptUserPass(SecureStringHelper.ConvertToString(pwd));
            }

            return clearPwd;
        }

        /// <summary>
        /// Encrypts the user pass.
        /// </summary>
        /// <param name="clearUserPass">The clear user pass.</param>
        private string EncryptUserPass(string clearUserPass)
        {
            string clientPwd = clearUserPass;

            // UseEmbeddedSecurityForClientSide defaults to true, so passwords are crypted unless
            // the caller turns it off.
            if (this._webApiRequestHelperParameter.UseEmbeddedSecurityForClientSide)
            {
                clientPwd = PasswordHelper.CryptPassword(clientPwd ?? string.Empty);
            }
            return clientPwd;
        }

        internal string BuildAuthenticateWebApiUrl()
        {
            WebApiAuthenticateUrlHandler handler = new WebApiAuthenticateUrlHandlerWithVersion(
                                                new WebApiAuthenticateUrlHandlerWithoutVersion(
                                                        new WebApiAuthenticateUrlDefaultHandler()));

            return handler.Handle(this._requestUrl);
        }

        private TenantScheme BuildTenantFromClientContext()
        {
            // Cloned so the dataset label override does not alter ClientContext.Current.
            ClientContext originalContext = ClientContext.Current.Clone();
            originalContext.DataSetLabel = BuildDataSetLabel(ClientContext.Current.DataSetLabel);

            AuthenticationInfoProvider aip = new AuthenticationInfoProvider( );
            // The resulting tenant is the key for both reading and saving tokens.
            return aip.GetTenantScheme( string.Empty , originalContext );
        }
    }
}
