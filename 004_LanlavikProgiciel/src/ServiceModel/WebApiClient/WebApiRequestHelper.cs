using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Lanlavik.Progiciel.ServiceModel.WebApiClient.Internal;
using Lanlavik.Data;
using Lanlavik.ServiceModel.Security;
using Lanlavik.ServiceModel.Streaming;

namespace Lanlavik.Progiciel.ServiceModel.WebApiClient
{
    /// <summary>
    /// Facade over the GET, POST, PUT and DELETE launchers; each call builds a new launcher from
    /// the same parameter object, so changes made to that object after construction apply to later
    /// calls.
    /// </summary>
    public class WebApiRequestHelper
    {
        /// <summary>
        /// Shared by reference with every launcher this class creates; it holds credentials, data
        /// set label and timeout.
        /// </summary>
        private readonly WebApiRequestHelperParameter _webApiRequestHelperParameter;

        public WebApiRequestHelper(WebApiRequestHelperParameter param)
        {
            _webApiRequestHelperParameter = param;
        }

        #region Public GET
        /// <summary>
        /// Méthode envoyant une requête Get web api de façon synchrone.  
        /// </summary>
        /// <typeparam name="TOut">type du résultat d'une requête post</typeparam>
        /// <param name="requestUrl">Url complète de l'appel api avec querystring. Ex : http://localhost:40390/api/cis/findPaginate?objectToFind={fieltToFind:'test'}</param>
        /// <returns>Résultat de l'appel api sous forme de BusinessResult</returns>
        /// <remarks>En Web Api, l'authentification est gérée par Token, aussi la méthode fait automatiquement appel à une méthode d'authentification (en fonction du contexte client)</remarks>
        public BusinessResult<TOut> LaunchGetRequest<TOut>(string requestUrl)
        {
            return LaunchGetRequest<TOut>(requestUrl, null);
        }

        /// <summary>
        /// Méthode envoyant une requête Get web api
        /// </summary>
        /// <typeparam name="TOut">type du résultat d'une requête post</typeparam>
        /// <param name="requestUrl">Url complète de l'appel api avec querystring. Ex : http://localhost:40390/api/cis/findPaginate?objectToFind={fieltToFind:'test'}</param>
        /// <param name="headers">Liste des headers à ajouter à la requête</param>
        /// <returns>Résultat de l'appel api sous forme de BusinessResult</returns>
        /// <remarks>En Web Api, l'authentification est gérée par Token, aussi la méthode fait automatiquement appel à une méthode d'authentification (en fonction du contexte client)</remarks>
        public BusinessResult<TOut> LaunchGetRequest<TOut>(string requestUrl, Dictionary<string, string> headers)
        {
            // The launcher's own type argument is only the body type; GET sends no body, so object
            // is used and null is passed as content.
            var launcher = new WebApiGetRequestLauncher<object>(_webApiRequestHelperParameter);
            // The null third argument is the request body, which a GET never carries.
            return launcher.LaunchRequest<TOut>(requestUrl, headers, null);    
        }

        /// <summary>
        /// Méthode envoyant une requête Get web api de façon synchrone.  
        /// </summary>
        /// <param name="requestUrl">Url complète de l'appel api avec querystring. Ex : http://localhost:40390/api/cis/findPaginate?objectToFind={fieltToFind:'test'}</param>
        /// <returns>Résultat de l'appel api sous forme de BusinessResult</returns>
        /// <remarks>En Web Api, l'authentification est gérée par Token, aussi la méthode fait automatiquement appel à une méthode d'authentification (en fonction du contexte client)</remarks>
        public HttpStreamResponse LaunchGetRequest(string requestUrl)
        {             
            return LaunchGetRequest(requestUrl,null);
        }

        /// <summary>
        /// Méthode envoyant une requête Get web api
        /// </summary>
        /// <param name="requestUrl">Url complète de l'appel api avec querystring. Ex : http://localhost:40390/api/cis/findPaginate?objectToFind={fieldToFind:'test'}</param>
        /// <param name="headers">Liste des headers à ajouter à la requête</param>
        /// <returns>Résultat de l'appel api sous forme de BusinessResult</returns>
        /// <remarks>En Web Api, l'authentification est gérée par Token, aussi la méthode fait automatiquement appel à une méthode d'authentification (en fonction du contexte client)</remarks>
        public HttpStreamResponse LaunchGetRequest(string requestUrl, Dictionary<string, string> headers)
        {
            var launcher = new WebApiGetRequestLauncher<object>(_webApiRequestHelperParameter);
            // Response headers come back through the out parameter so they can travel with the
            // stream in the returned HttpStreamResponse.
            StreamResponse stream = launcher.LaunchStreamRequest(requestUrl, headers, null, out Dictionary<string, string> responseHeaders);
            return new HttpStreamResponse(stream, responseHeaders);
        }
        #endregion

        #region Public POST
        /// <summary>
        /// Méthode envoyant une requête Post web api de façon synchrone.   
        /// </summary>
        /// <typeparam name="TIn">type d'objet à envoyer dans la méthode post</typeparam>
        /// <typeparam name="TOut">type du résultat d'une requête post</typeparam>
        /// <param name="requestUrl">Url complète de l'appel api avec querystring. Ex : http://localhost:40390/api/cis/update</param>
        /// <param name="content">instance de type TIn, à envoyer dans la méthode post</param>
        /// <returns>Résultat de l'appel api sous forme de BusinessResult</returns>
        public BusinessResult<TOut> LaunchPostRequest<TIn, TOut>(string requestUrl, TIn content) where TIn : class
        {
            return LaunchPostRequest<TIn, TOut>(requestUrl, null, content);
        }

        /// <summary>
        /// Méthode envoyant une requête Post web api
        /// </summary>    
        /// <typeparam name="TIn">type d'objet à envoyer dans la méthode post</typeparam>
        /// <typeparam name="TOut">type du résultat d'une requête post</typeparam>
        /// <param name="requestUrl">Url complète de l'appel api avec querystring. Ex : http://localhost:40390/api/cis/update</param>
        /// <param name="headers">Liste des headers à ajouter à la requête</param>
        /// <param name="content">instance de type TIn, à envoyer dans la méthode post</param>
        /// <returns>Résultat de l'appel api sous forme de BusinessResult</returns>
        public BusinessResult<TOut> LaunchPostRequest<TIn, TOut>(string requestUrl, Dictionary<string, string> headers, TIn content) where TIn : class
        {
            // TIn drives how the body is serialized, TOut how the answer is read back.
            var launcher = new WebApiPostRequestLauncher<TIn>(_webApiRequestHelperParameter);
            return launcher.LaunchRequest<TOut>(requestUrl, headers, content);
        }

        /// <summary>
        /// Méthode envoyant une requête Post web api de façon synchrone.   
        /// </summary>
        /// <typeparam name="TIn">type d'objet à envoyer dans la méthode post</typeparam>
        /// <param name="requestUrl">Url complète de l'appel api avec querystring. Ex : http://localhost:40390/api/cis/update</param>
        /// <param name="content">instance de type TIn, à envoyer dans la méthode post</param>
        /// <returns>Résultat de l'appel api sous forme de BusinessResult</returns>
        public HttpStreamResponse LaunchPostRequest<TIn>(string requestUrl, TIn content) where TIn : class
        {
            return LaunchPostRequest<TIn>(requestUrl, null, content);
        }

        /// <summary>
        /// Méthode envoyant une requête Post web api
        /// </summary>    
        /// <typeparam name="TIn">type d'objet à envoyer dans la méthode post</typeparam>
        /// <param name="requestUrl">Url complète de l'appel api avec querystring. Ex : http://localhost:40390/api/cis/update</param>
        /// <param name="headers">Liste des headers à ajouter à la requête</param>
        /// <param name="content">instance de type TIn, à envoyer dans la méthode post</param>
        /// <returns>Résultat de l'appel api sous forme de BusinessResult</returns>
        public HttpStreamResponse LaunchPostRequest<TIn>(string requestUrl, Dictionary<string, string> headers, TIn content) where TIn : class
        {
            var launcher = new WebApiPostRequestLauncher<TIn>(_webApiRequestHelperParameter);
            // Same flow as the GET stream variant, but the content instance is sent as the request
            // body.
            StreamResponse stream = launcher.LaunchStreamRequest(requestUrl, headers, content, out Dictionary<string, string> responseHeaders);
            return new HttpStreamResponse(stream, responseHeaders);
        }

        /// <summary>
        /// Méthode envoyant une requête Put web api avec paramètre de type TIn
        /// </summary>
        /// <typeparam name="TIn">type d'objet à envoyer dans la méthode put</typeparam>
        /// <param name="requestUrl">Url complète de l'appel api avec querystring. Ex : http://localhost:40390/api/cis/update</param>
        /// <param name="content">instance de type TIn, à envoyer dans la méthode put</param>
        /// <returns>Résultat de l'appel api sous forme de BusinessResult</returns>
        public BusinessResult LaunchPutRequest<TIn>(string requestUrl, TIn content) where TIn : class
        {
            // Unlike GET and POST, PUT returns a non-generic BusinessResult, so no response value
            // is read back.
            return LaunchPutRequest(requestUrl, null, content);
        }

        /// <summary>
        /// Méthode envoyant une requête Put web api avec paramètre de type TIn
        /// </summary>
        /// <typeparam name="TIn">type d'objet à envoyer dans la méthode put</typeparam>
        /// <param name="requestUrl">Url complète de l'appel api avec querystring. Ex : http://localhost:40390/api/cis/update</param>
        /// <param name="headers">Liste des headers à ajouter à la requête</param>
        /// <param name="content">instance de type TIn, à envoyer dans la méthode put</param>
        /// <returns>Résultat de l'appel api sous forme de BusinessResult</returns>
        public BusinessResult LaunchPutRequest<TIn>(string requestUrl, Dictionary<string, string> headers, TIn content) where TIn : class
        {
            var launcher = new WebApiPutRequestLauncher<TIn>(_webApiRequestHelperParameter);
            return launcher.LaunchRequest(requestUrl, headers, content);
        }


        /// <summary>
        /// Méthode envoyant une requête Delete web api avec paramètre de type TIn
        /// </summary>
        /// <typeparam name="TIn">type d'objet à envoyer dans la méthode put</typeparam>
        /// <param name="requestUrl">Url complète de l'appel api avec querystring. Ex : http://localhost:40390/api/cis/update</param>
        /// <param name="content">instance de type TIn, à envoyer dans la méthode put</param>
        /// <returns>Résultat de l'appel api sous forme de BusinessResult</returns>
        public BusinessResult LaunchDeleteRequest<TIn>(string requestUrl, TIn content) where TIn : class
        {
            return LaunchDeleteRequest(requestUrl, null, content);
        }

        /// <summary>
        /// Méthode envoyant une requête Delete web api avec paramètre de type TIn
        /// </summary>
        /// <typeparam name="TIn">type d'objet à envoyer dans la méthode put</typeparam>
        /// <param name="requestUrl">Url complète de l'appel api avec querystring. Ex : http://localhost:40390/api/cis/update</param>
        /// <param name="headers">Liste des headers à ajouter à la requête</param>
        /// <param name="content">instance de type TIn, à envoyer dans la méthode put</param>
        /// <returns>Résultat de l'appel api sous forme de BusinessResult</returns>
        public BusinessResult LaunchDeleteRequest<TIn>(string requestUrl, Dictionary<string, string> headers, TIn content) where TIn : class
        {
            // DELETE here carries a body of type TIn, just like PUT.
            var launcher = new WebApiDeleteRequestLauncher<TIn>(_webApiRequestHelperParameter);
            return launcher.LaunchRequest(requestUrl, headers, content);
        }

        /// <summary>
        /// Envoi une requete Post avec contenu MultiPartFormdata
        /// </summary>
        /// <param name="requestUrl">The request URL.</param>
        /// <param name="values">The values.</param>
        /// <param name="streams">The streams.</param>
        public BusinessResult LaunchMultiPartRequest(string requestUrl, Dictionary<string, string> values, Dictionary<string, Stream> streams)
        {
            // Blocks the caller until the async multipart upload ends; object is used as TOut
            // because the caller only needs success or failure.
            return ExecuteSync(
                () => this.LaunchMultiPartRequestAsync<object>(requestUrl, values, streams));
        }

        /// <summary>
        /// Envoi une requete Post avec contenu MultiPartFormdata
        /// </summary>
        /// <typeparam name="TOut">The type of the T out.</typeparam>
        /// <param name="requestUrl">The request URL.</param>
        /// <param name="values">The values.</param>
        /// <param name="streams">The streams.</param>
        public BusinessResult<TOut> LaunchMultiPartRequest<TOut>(string requestUrl, Dictionary<string, string> values, Dictionary<string, Stream> streams)
        {
            return ExecuteSync(
                () => this.LaunchMultiPartRequestAsync<TOut>(requestUrl, values, streams));
        }
        #endregion

        /// <summary>
        /// Null dictionaries become empty ones so the key checks and the launcher never have to
        /// handle null.
        /// </summary>
        private async Task<BusinessResult<TOut>> LaunchMultiPartRequestAsync<TOut>( string requestUrl, Dictionary<string, string> values, Dictionary<string, Stream> streams )
        {
            var valueList = values ?? new Dictionary<string, string>();
            var streamList = streams ?? new Dictionary<string, Stream>();

            // Runs before any network call, so a blank key fails fast without sending a partial
            // form.
            CheckMultipartParameters( valueList , streamList );

            // Multipart uploads always go through the POST launcher; the body type is unused,
            // hence object.
            var getHelper = new WebApiPostRequestLauncher<object>( _webApiRequestHelperParameter );
            BusinessResult<TOut> result = await getHelper.LaunchMultiPartRequest<TOut>( requestUrl , valueList , streamList ).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// Checks the multipart parameters.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <param name="streams">The streams.</param>
        private static void CheckMultipartParameters(Dictionary<string, string> values, Dictionary<string, Stream> streams)
        {
            foreach (var name in streams)
            {
                Requires.NotNullOrEmpty(name.Key, "streams.Key");
            }
            foreach (var value in values)
            {
                Requires.NotNullOrEmpty(value.Key, "values.Key");
            }
        }

        /// <summary>
        /// Start and execute the task in a configured awaiter which will not marshall back to original context
        /// We need it in some scenarii (when a context is not needed and can cause a deadlock, see windows form area used in LightClientWinFormsModern project)
        /// By default, awaited method will try to marshall back to original context(level == not recommended)
        /// </summary>
        /// <typeparam name="TOut">Return type</typeparam>
        /// <param name="funcASync">Action to launch</param>
        /// <returns>funcASync result</returns>
        private static async Task<BusinessResult<TOut>> ExecuteWithoutMarshallingBackToContextASync<TOut>( Func<Task<BusinessResult<TOut>>> funcASync )
        {
            // ConfigureAwait(false) lets the continuation run on a thread pool thread; without it,
            // the blocking .Result in ExecuteSync could deadlock on a UI synchronization context
            // that is waiting for itself.
            return await funcASync().ConfigureAwait(false);
        }

        /// <summary>
        /// sync version of ExecuteWithoutMarshallingBackToContextASync, workaround because base method is not an asynchornous one
        /// </summary>
        private static BusinessResult<TOut> ExecuteSync<TOut>( Func<Task<BusinessResult<TOut>>> funcASync )
        {
            // .Result blocks the calling thread and wraps any failure in an AggregateException
            // rather than rethrowing the original exception.
            return ExecuteWithoutMarshallingBackToContextASync(funcASync).Result;
        }
    }
}
