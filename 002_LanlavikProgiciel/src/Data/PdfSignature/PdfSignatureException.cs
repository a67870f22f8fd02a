using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization;
using Lanlavik.Rights;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Lanlavik.Progiciel.Data.PdfSignature
{
    /// <summary>
    /// Exception levée lors de la signature d'un fichier PDF.
    /// </summary>
    [Serializable]
    public sealed class PdfSignatureException : Exception
    {
        private readonly string _returnedContent;
        private readonly string _returnedCode;
        private readonly string _returnedMessage;

        #region constructors

        /// <summary>
        /// Constructeur principal.
        /// </summary>
        /// <param name="response">Le message de réponse HTTP à l'origine de l'exception.</param>
        public PdfSignatureException(HttpResponseMessage response):base(GetMessage(response))
        {
            // The base constructor has already called GetMessage(response), so a null response
            // fails there before this check is reached.
            if (response == null)
            {
                throw new ArgumentNullException("response");
            }

            // Result blocks the calling thread until the whole body is read; the body is read a
            // second time here after GetMessage.
            _returnedContent = response.Content.ReadAsStringAsync().Result;

            // A body that is not a JSON object is read as no object.
            JObject deserializedObject = ParseContent(_returnedContent);
            // A missing details or code property is read as an empty string.
            _returnedMessage = deserializedObject != null ? ((string)deserializedObject["details"] ?? string.Empty) : string.Empty ;
            _returnedCode = deserializedObject != null ? ((string)deserializedObject["code"] ?? string.Empty) : string.Empty;
        }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="PdfSignatureException"/>.
        /// </summary>
        public PdfSignatureException()
        {   
        }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="PdfSignatureException"/>.
        /// </summary>
        /// <param name="message">Le message décrivant l'erreur.</param>
        public PdfSignatureException(string message)
            : base(message)
        {   
        }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="PdfSignatureException"/>.
        /// </summary>
        /// <param name="message">Le message décrivant l'erreur.</param>
        /// <param name="innerException">L'erreur originale.</param>
        public PdfSignatureException(string message, Exception innerException)
            : base(message, innerException)
        {   
        }
        
        /// <summary>
        /// Called only when deserializing; the three returned fields are not written to the stream,
        /// so they come back null.
        /// </summary>
        private PdfSignatureException(SerializationInfo serializationInfo, StreamingContext streamingContext):base(serializationInfo,streamingContext)
        {
            
        }

        #endregion

        #region propriétés

        /// <summary>
        /// Contenu textuel complet de l'exception retournée par le service de signature.
        /// </summary>
        public string ReturnedContent
        {
            get { return _returnedContent; }
        }

        /// <summary>
        /// Code d'erreur renvoyé par le service de signature.
        /// </summary>
        public string ReturnedCode
        {
            get { return _returnedCode; }
        }

        /// <summary>
        /// Message retourné par le service de signature.
        /// </summary>
        public string ReturnedMessage
        {
            get { return _returnedMessage; }
        }

        #endregion

        #region méthodes publiques

        #region ISerializable members

        /// <summary>
        /// Définit le <see cref="System.Runtime.Serialization.SerializationInfo"/> avec des informations concernant l'exception.
        /// </summary>
        /// <param name="info">Le <see cref="System.Runtime.Serialization.SerializationInfo"/> à remplir avec les données.</param>
        /// <param name="context">Informations contextuelles concernant la source ou la destination.</param>
        /// <exception cref="System.ArgumentNullException">Lorsque le paramètre <paramref name="info"/> est <c>null</c>.</exception>
        [System.Security.SecurityCritical]
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Only the base exception data is stored, so ReturnedContent, ReturnedCode and
            // ReturnedMessage are lost across serialization.
            base.GetObjectData(info, context);
        }
        #endregion 

        #endregion

        #region méthodes privées

        /// <summary>
        /// Static because it runs before the instance exists, as the argument of the base
        /// constructor.
        /// </summary>
        private static string GetMessage(HttpResponseMessage response)
        {
            var returnedContent = response.Content.ReadAsStringAsync().Result;

            JObject deserializedObject = ParseContent(returnedContent);
            var returnedMessage = string.Empty;
            if (deserializedObject != null)
            {
                // The details text fills the resource format; an empty body leaves it empty.
                returnedMessage = (string)deserializedObject["details"] ?? string.Empty;
            }
            var formattedMessage = FrameworkResources.Instance.GetString(@"PdfSignature.JeSigneExpert.ErrorReturnedByProvider", returnedMessage);

            return formattedMessage;
        }

        private static JObject ParseContent(string content)
        {
            try
            {
                return JsonConvert.DeserializeObject(content) as JObject;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        #endregion
    }
}
