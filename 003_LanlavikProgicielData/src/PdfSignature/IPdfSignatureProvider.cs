using Lanlavik.Data;
using System.Collections.Generic;
using System.IO;

namespace Lanlavik.Progiciel.Data.PdfSignature
{
    /// <summary>
    /// Enumeration for TransactionStatus of JeSignExpert
    /// </summary>
    public enum TransactionStatus : int
    {
        /// <summary>
        /// État d'une transaction qui vient d'être créée par le producteur de documents.
        /// </summary>
        Created = 0,
        
        /// <summary>
        /// Values 0 to 9 follow the signature service's transaction states; keep them aligned with
        /// that service.
        /// </summary>
        Draft = 1,

        Prepared = 2,

        /// <summary>
        /// État d'une transaction où un signataire ou un groupe de signataire au plus est impliqué.
        /// </summary>
        InProgress = 3,

        /// <summary>
        /// État d'une transaction où tous les signataires n'ont pas participé à la conclusion de la transaction, dans le délai d'action imparti.
        /// Ce qui annule tous les signatures déjà validées.
        /// </summary>
        Expired = 4,

        /// <summary>
        /// État d'une transaction qui n'est plus exploitable puisqu'elle est placée en corbeille par le signataire ou le producteur de documents, avec les documents de celui-ci.
        /// </summary>
        Canceled = 5,

        /// <summary>
        /// État d'une transaction à laquelle a participé tous les signataires et où chacun d'entre eux a participé à la conclusion de la transaction, dans le délai d'action imparti.
        /// Ce qui valide tous les signatures
        /// </summary>
        Finished = 6,

        /// <summary>
        /// État d'une transaction où un des signataires  a participé à la conclusion de la transaction en cliquant sur le bouton "je refuse".
        /// Ce qui annule tous les signatures déjà validées.
        /// </summary>
        Refused = 7,

        /// <summary>
        /// État d'une transaction qui n'est plus exploitable puisqu'elle est placée en corbeille par le signataire, mais pas corbeille par le producteur de documents, avec les documents de celui-ci.
        /// </summary>
        Classified = 8,

        Error = 9,
    }

    /// <summary>
    /// Enumeration for DocumentStatus of JeSignExpert
    /// </summary>
    public enum DocumentSignatureStatus : int
    {
        /// <summary>
        /// 0 and 1 follow the service's document states.
        /// </summary>
        NotSigned = 0,
        Signed = 1,
    }

    /// <summary>
    /// Enumeration for SignatorySignatureStatus of JeSignExpert
    /// </summary>
    public enum SignatorySignatureStatus : int
    {
        /// <summary>
        /// Soit le signataire est créé via le WS pour signer, 
        /// soit l'utilisateur accède à un document pour signer mais n'agit pas. Dans ce cas, le status reste à created et l'utilisateur ne pourra jamais signer à posteriori.
        /// </summary>
        Created = 0,

        /// <summary>
        /// Signataire dont c'est le tour de signer le document.
        /// </summary>
        Waiting = 1,

        /// <summary>
        /// Signataires signant déjà le document.
        /// </summary>
        InProgress = 2,

        /// <summary>
        /// Signataire ayant déjà signé le document.
        /// </summary>
        Signed = 3,

        /// <summary>
        /// Signataire ayant déjà refusé de signer le document.
        /// </summary>
        Refused = 4,

        /// <summary>
        /// Signataire ne respectant pas la sequence d'invitation.
        /// </summary>
        Simultaneous = 5,
    }

    /// <summary>
    /// Enumeration for type of invitation of signers' sequence of Jesignexpert
    /// </summary>
    public enum TransactionInvitationMode : int
    {
        /// <summary>
        /// The EnumMember Value is the text serialised for the data contract. Renaming a member
        /// does not change what is sent, but editing Value does.
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "sequential")]
        Sequential = 0,

        [System.Runtime.Serialization.EnumMember(Value = "parallel")]
        Parallel = 1,
    }

    /// <summary>
    /// Numeric values are given explicitly; keep them stable if they are stored or sent.
    /// </summary>
    public enum AuthenticationMode : int
    {
        OfficeAndUser = 0,
        AllOfficesAndUser = 1
    }

    /// <summary>
    /// Contrat de service d'exploitation fonctionnelle du SaaS JeSignExpert
    /// Documentation : http://dev-online.jesignexpert.net/sfr/fr/documentation/services-api/services-api-echanges/
    /// Documentation : http://dev-online.jesignexpert.net/sfr/fr/documentation/services-api/services-api-developpeurs/#resume-exploitation-ws
    /// </summary>
    public interface IPdfSignatureProvider
    {
        /// <summary>
        /// Takes the current tokens and returns the authentication information to use for the calls
        /// below.
        /// </summary>
        BusinessResult<AuthenticationInformations> Authenticate(AuthenticationInformations currentTokens);

        #region Friendly methods

        /// <summary>
        /// Envoi des documents pour séquestrer
        /// Ne fonctionne que pour des documents type *.pdf
        /// </summary>
        /// <param name="authenticationInformations">Const from class AuthenticationInformations</param>
        /// <param name="documents">Structure PDF</param>
        /// <param name="requestParameters">Structure des paramètres de appel (mode d'authentification, etc)</param>
        /// <returns>Structure de sortie (Transaction Id, URL Endpoint)</returns>
        BusinessResult<TransactionInformations> SendDocumentsForSealing(AuthenticationInformations authenticationInformations, IList<Document> documents, RequestParameters requestParameters = null);

        /// <summary>
        /// Envoi de la transaction pour signature - dans le cas où le signataire n'est pas l'utilisateur connecté
        /// Ne fonctionne que pour des documents type *.pdf
        /// </summary>
        /// <param name="authenticationInformations">Const from class AuthenticationInformations</param>
        /// <param name="documents">Structure PDF</param>
        /// <param name="signatories">Liste des signataires</param>
        /// <param name="addCurrentUserAsSignatory">Si l'on souhaite que la transaction sois visible uniquement par le signataire</param>
        /// <param name="requestParameters">Structure des paramètres de appel (mode d'authentification, etc)</param>
        /// <returns>Structure de sortie (Transaction Id, URL Endpoint)</returns>
        BusinessResult<TransactionInformations> SendDocumentsForSignature(AuthenticationInformations authenticationInformations, IList<Document> documents, IList<AddSignatory> signatories, bool addCurrentUserAsSignatory = false, RequestParameters requestParameters = null);
        /// <summary>
        /// Lists the transactions still waiting for signature for the authenticated account.
        /// </summary>
        BusinessResult<TransactionsPending> GetSignaturesPending(AuthenticationInformations authenticationInformations);

        /// <summary>
        /// Status of one transaction. GetStatuses does the same for several ids in one call.
        /// </summary>
        BusinessResult<TransactionState> GetStatus(AuthenticationInformations authenticationInformations, string transactionId);
        BusinessResult<TransactionStates> GetStatuses(AuthenticationInformations authenticationInformations, IEnumerable<string> transactionIds);

        /// <summary>
        /// Get Signed Document as a FileStream.
        /// </summary>
        /// <param name="authenticationInformations">Const from class AuthenticationInformations</param>
        /// <param name="transactionId">ID de la transaction</param>
        /// <param name="order">index du document</param>
        BusinessResult<System.IO.Stream> GetSignedDocument(AuthenticationInformations authenticationInformations, string transactionId, int order);

        #endregion

        /// <summary>
        /// Prepare transaction
        /// </summary>
        BusinessResult<Transaction> PrepareTransaction(AuthenticationInformations authenticationInformations, RequestParameters requestParameters);

        /// <summary>
        /// Send Draft
        /// </summary>
        BusinessResult SendDraft(AuthenticationInformations authenticationInformations, string transactionId);

        /// <summary>
        /// Send transaction
        /// </summary>
        BusinessResult<TransactionSentDetail> SendTransaction(AuthenticationInformations authenticationInformations, string transactionId);

        /// <summary>
        /// Add signature to transaction
        /// </summary>
        BusinessResult<object> AddOrganizationSignature(AuthenticationInformations authenticationInformations, string transactionId);

        /// <summary>
        /// Add signatory as me to transaction
        /// </summary>
        BusinessResult<List<Signatory>> AddMeAsSignatory(AuthenticationInformations authenticationInformations, string transactionId, int order);

        /// <summary>
        /// Add signatory to transaction
        /// </summary>
        BusinessResult<List<Signatory>> AddSignatory(AuthenticationInformations authenticationInformations, string transactionId, AddSignatory signatory, int order = -1);         
        
        /// <summary>
        /// Send document to transaction
        /// </summary>
        BusinessResult<List<Document>> SendDocument(AuthenticationInformations authenticationInformations, string transactionId, Document document);
    }
}
