// Stand-in for the vendor's bulk-mailing SOAP service "IsafilNet_V2" (a remote service that cannot be had here).
// It implements the contract Lanlavik.Messaging.IsafilNet_V2Soap on a loopback HTTP address (basicHttpBinding) and keeps
// in memory what it is sent: recipient groups, documents and mailings. Only the operations that BulkMessenger calls
// do work; the others answer with a fault.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Lanlavik.Messaging;

namespace Stubs.Messaging
{
    public sealed class MessagingGroup
    {
        internal MessagingGroup(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public int Id { get; }
        public string Name { get; }
        public List<CreeDestiRequestBody> Recipients { get; } = new List<CreeDestiRequestBody>();
    }

    public sealed class MessagingDocument
    {
        internal MessagingDocument(int id, string name, byte[] content)
        {
            Id = id;
            Name = name;
            Content = content;
        }

        public int Id { get; }
        public string Name { get; }
        public byte[] Content { get; }
    }

    public sealed class Mailing
    {
        internal Mailing(int id, MessagingGroup group, string senderName, string senderAddress)
        {
            Id = id;
            Group = group;
            SenderName = senderName;
            SenderAddress = senderAddress;
        }

        public int Id { get; }
        public MessagingGroup Group { get; }
        public string SenderName { get; }
        public string SenderAddress { get; }
        public List<MessagingDocument> Documents { get; } = new List<MessagingDocument>();
        public string Subject { get; internal set; }
        public string Html { get; internal set; }
        public string Sms { get; internal set; }

        /// <summary>Channels switched on at launch ("N" flags): F(ax), I(nternet mail), L(etter), S(ms).</summary>
        public string Channels { get; internal set; }

        public bool Launched { get; internal set; }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single, AddressFilterMode = AddressFilterMode.Any)]
    public sealed class MessagingStandIn : IsafilNet_V2Soap, IDisposable
    {
        // The service's return codes, as BulkMessenger reads them.
        private const int AccountOk = 50;
        private const int AccountRefused = 10;
        private const int IdOffset = 100;
        private const int Done = 0;
        private const int Refused = -1;
        private const int Unknown = -2;

        private readonly string _ident;
        private readonly string _password;
        private readonly List<MessagingGroup> _groups = new List<MessagingGroup>();
        private readonly List<MessagingDocument> _documents = new List<MessagingDocument>();
        private readonly List<Mailing> _mailings = new List<Mailing>();
        private ServiceHost _host;

        public MessagingStandIn(string ident, string password)
        {
            _ident = ident;
            _password = password;
        }

        public IReadOnlyList<MessagingGroup> Groups => _groups;
        public IReadOnlyList<MessagingDocument> Documents => _documents;
        public IReadOnlyList<Mailing> Mailings => _mailings;

        /// <summary>Starts answering on the address (e.g. http://127.0.0.1:8737/IsafilNet_V2.asmx).</summary>
        public void Start(Uri address)
        {
            _host = new ServiceHost(this, address);
            _host.AddServiceEndpoint(typeof(IsafilNet_V2Soap), CreateBinding(), string.Empty);
            _host.Open();
        }

        public static BasicHttpBinding CreateBinding()
        {
            return new BasicHttpBinding { MaxReceivedMessageSize = 64 * 1024 * 1024, ReaderQuotas = { MaxArrayLength = 64 * 1024 * 1024 } };
        }

        public void Dispose()
        {
            if (_host != null)
            {
                try
                {
                    _host.Close();
                }
                catch (CommunicationException)
                {
                    _host.Abort();
                }

                _host = null;
            }
        }

        private bool Allowed(string ident, string password) => ident == _ident && password == _password;

        public TestFonctionnementResponse TestFonctionnement(TestFonctionnementRequest request)
        {
            return new TestFonctionnementResponse(new TestFonctionnementResponseBody(Allowed(request.Body.strIdent, request.Body.strPwd) ? AccountOk : AccountRefused));
        }

        /// <summary>Creates the group, or finds the group of that name (its id + 100).</summary>
        public CreeGroupeResponse CreeGroupe(CreeGroupeRequest request)
        {
            var body = request.Body;
            if (!Allowed(body.strIdent, body.strPwd) || string.IsNullOrEmpty(body.strNom))
            {
                return new CreeGroupeResponse(new CreeGroupeResponseBody(Refused));
            }

            MessagingGroup group = _groups.FirstOrDefault(g => g.Name == body.strNom);
            if (group == null)
            {
                group = new MessagingGroup(_groups.Count + 1, body.strNom);
                _groups.Add(group);
            }

            return new CreeGroupeResponse(new CreeGroupeResponseBody(group.Id + IdOffset));
        }

        public VideGroupeResponse VideGroupe(VideGroupeRequest request)
        {
            var body = request.Body;
            MessagingGroup group = Allowed(body.strIdent, body.strPwd) ? _groups.FirstOrDefault(g => g.Id == body.lngIdGrp) : null;
            if (group == null)
            {
                return new VideGroupeResponse(new VideGroupeResponseBody(Unknown));
            }

            group.Recipients.Clear();
            if (body.bolDelete)
            {
                _groups.Remove(group);
            }

            return new VideGroupeResponse(new VideGroupeResponseBody(Done));
        }

        public CreeDestiResponse CreeDesti(CreeDestiRequest request)
        {
            var body = request.Body;
            MessagingGroup group = Allowed(body.strIdent, body.strPwd) ? _groups.FirstOrDefault(g => g.Id == body.intIdGroupe) : null;
            if (group == null)
            {
                return new CreeDestiResponse(new CreeDestiResponseBody(Unknown));
            }

            if (string.IsNullOrEmpty(body.sEmail) && string.IsNullOrEmpty(body.sNGsm))
            {
                return new CreeDestiResponse(new CreeDestiResponseBody(Refused));
            }

            group.Recipients.Add(body);
            return new CreeDestiResponse(new CreeDestiResponseBody(Done));
        }

        /// <summary>Creates a mailing to a group (its id + 100).</summary>
        public InitEnvoiMonoWithExpResponse InitEnvoiMonoWithExp(InitEnvoiMonoWithExpRequest request)
        {
            var body = request.Body;
            MessagingGroup group = Allowed(body.strIdent, body.strPwd) ? _groups.FirstOrDefault(g => g.Id == body.intIdGroupe) : null;
            if (group == null)
            {
                return new InitEnvoiMonoWithExpResponse(new InitEnvoiMonoWithExpResponseBody(Unknown));
            }

            var mailing = new Mailing(_mailings.Count + 1, group, body.sNomExp, body.sAdrExp);
            _mailings.Add(mailing);
            return new InitEnvoiMonoWithExpResponse(new InitEnvoiMonoWithExpResponseBody(mailing.Id + IdOffset));
        }

        /// <summary>Stores a document (its id + 100); with overwrite, a document of the same name is replaced.</summary>
        public StockeDocResponse StockeDoc(StockeDocRequest request)
        {
            var body = request.Body;
            if (!Allowed(body.strIdent, body.strPwd) || body.varContenu == null)
            {
                return new StockeDocResponse(new StockeDocResponseBody(Refused));
            }

            if (body.bOverWrite)
            {
                _documents.RemoveAll(d => d.Name == body.strNom);
            }

            var document = new MessagingDocument(_documents.Count == 0 ? 1 : _documents.Max(d => d.Id) + 1, body.strNom, body.varContenu);
            _documents.Add(document);
            return new StockeDocResponse(new StockeDocResponseBody(document.Id + IdOffset));
        }

        public setDocsResponse setDocs(setDocsRequest request)
        {
            var body = request.Body;
            return new setDocsResponse(new setDocsResponseBody(SetContent(body.strIdent, body.strPwd, body.intIdMailing, body.intDocI, body.strMailObj, body.strMailTxt, body.strSms, true)));
        }

        public setDocsNotRemoveResponse setDocsNotRemove(setDocsNotRemoveRequest request)
        {
            var body = request.Body;
            return new setDocsNotRemoveResponse(new setDocsNotRemoveResponseBody(SetContent(body.strIdent, body.strPwd, body.intIdMailing, body.intDocI, body.strMailObj, body.strMailTxt, body.strSms, false)));
        }

        /// <summary>Sets the content of a mailing and attaches the document (0 for none); setDocs first removes the earlier documents.</summary>
        private int SetContent(string ident, string password, int mailingId, int documentId, string subject, string html, string sms, bool replace)
        {
            Mailing mailing = Allowed(ident, password) ? _mailings.FirstOrDefault(m => m.Id == mailingId) : null;
            MessagingDocument document = _documents.FirstOrDefault(d => d.Id == documentId);
            if (mailing == null || mailing.Launched || (documentId != 0 && document == null))
            {
                return Unknown;
            }

            if (replace)
            {
                mailing.Documents.Clear();
            }

            if (document != null)
            {
                mailing.Documents.Add(document);
            }

            mailing.Subject = subject;
            mailing.Html = html;
            mailing.Sms = sms;
            return Done;
        }

        /// <summary>Launches a mailing; each "O" flag (fax, mail, letter, SMS) turns that channel off.</summary>
        public LanceEnvoiResponse LanceEnvoi(LanceEnvoiRequest request)
        {
            var body = request.Body;
            Mailing mailing = Allowed(body.strIdent, body.strPwd) ? _mailings.FirstOrDefault(m => m.Id == body.intIdMailing) : null;
            if (mailing == null || mailing.Launched || mailing.Group.Recipients.Count == 0)
            {
                return new LanceEnvoiResponse(new LanceEnvoiResponseBody(Unknown));
            }

            mailing.Channels = (body.strDesacF == "N" ? "F" : string.Empty) + (body.strDesacI == "N" ? "I" : string.Empty)
                + (body.strDesacL == "N" ? "L" : string.Empty) + (body.strDesacS == "N" ? "S" : string.Empty);
            if (mailing.Channels.Length == 0)
            {
                return new LanceEnvoiResponse(new LanceEnvoiResponseBody(Refused));
            }

            mailing.Launched = true;
            return new LanceEnvoiResponse(new LanceEnvoiResponseBody(Done));
        }

        private static FaultException NotProvided([System.Runtime.CompilerServices.CallerMemberName] string operation = null)
        {
            return new FaultException("The messaging stand-in does not provide " + operation + ".");
        }

        public IdentificationResponse Identification(IdentificationRequest request) => throw NotProvided();
        public GetCoorResponse GetCoor(GetCoorRequest request) => throw NotProvided();
        public bool CompteVigne(int intNumCompte) => throw NotProvided();
        public GetNomGroupeResponse GetNomGroupe(GetNomGroupeRequest request) => throw NotProvided();
        public SetNomGroupeResponse SetNomGroupe(SetNomGroupeRequest request) => throw NotProvided();
        public ListeElementResponse ListeElement(ListeElementRequest request) => throw NotProvided();
        public ListeElementSortedResponse ListeElementSorted(ListeElementSortedRequest request) => throw NotProvided();
        public GetListOfGroupsResponse GetListOfGroups(GetListOfGroupsRequest request) => throw NotProvided();
        public GetListOfDocsResponse GetListOfDocs(GetListOfDocsRequest request) => throw NotProvided();
        public GetListOfAnnuResponse GetListOfAnnu(GetListOfAnnuRequest request) => throw NotProvided();
        public GetListOfDestiSortedResponse GetListOfDestiSorted(GetListOfDestiSortedRequest request) => throw NotProvided();
        public GetListOfDestiResponse GetListOfDesti(GetListOfDestiRequest request) => throw NotProvided();
        public GetListOfMailingDestiResponse GetListOfMailingDesti(GetListOfMailingDestiRequest request) => throw NotProvided();
        public GetMailingBilanResponse GetMailingBilan(GetMailingBilanRequest request) => throw NotProvided();
        public GetListOfMailingsResponse GetListOfMailings(GetListOfMailingsRequest request) => throw NotProvided();
        public GetEnvFromMailingResponse GetEnvFromMailing(GetEnvFromMailingRequest request) => throw NotProvided();
        public GetListOfAcountsResponse GetListOfAcounts(GetListOfAcountsRequest request) => throw NotProvided();
        public CsvToXmlResponse CsvToXml(CsvToXmlRequest request) => throw NotProvided();
        public Asp2HtmResponse Asp2Htm(Asp2HtmRequest request) => throw NotProvided();
        public RechercheDestiResponse RechercheDesti(RechercheDestiRequest request) => throw NotProvided();
        public GetUrlOfDocResponse GetUrlOfDoc(GetUrlOfDocRequest request) => throw NotProvided();
        public getLogoResponse getLogo(getLogoRequest request) => throw NotProvided();
        public getBannerResponse getBanner(getBannerRequest request) => throw NotProvided();
        public ImportXmlExpressResponse ImportXmlExpress(ImportXmlExpressRequest request) => throw NotProvided();
        public ImportXmlResponse ImportXml(ImportXmlRequest request) => throw NotProvided();
        public SupprDestiMailingResponse SupprDestiMailing(SupprDestiMailingRequest request) => throw NotProvided();
        public SupprDestiResponse SupprDesti(SupprDestiRequest request) => throw NotProvided();
        public StockeDocLocalResponse StockeDocLocal(StockeDocLocalRequest request) => throw NotProvided();
        public StockeDocFtpResponse StockeDocFtp(StockeDocFtpRequest request) => throw NotProvided();
        public StockeAnnuResponse StockeAnnu(StockeAnnuRequest request) => throw NotProvided();
        public ConversionPdfGetUrlResponse ConversionPdfGetUrl(ConversionPdfGetUrlRequest request) => throw NotProvided();
        public ConversionPDFResponse ConversionPDF(ConversionPDFRequest request) => throw NotProvided();
        public SupprDocResponse SupprDoc(SupprDocRequest request) => throw NotProvided();
        public SupprAnnuResponse SupprAnnu(SupprAnnuRequest request) => throw NotProvided();
        public GetAnnuResponse GetAnnu(GetAnnuRequest request) => throw NotProvided();
        public InitEnvoiResponse InitEnvoi(InitEnvoiRequest request) => throw NotProvided();
        public InitEnvoiMonoResponse InitEnvoiMono(InitEnvoiMonoRequest request) => throw NotProvided();
        public AddGroupsToMailingResponse AddGroupsToMailing(AddGroupsToMailingRequest request) => throw NotProvided();
        public setLetOpsResponse setLetOps(setLetOpsRequest request) => throw NotProvided();
        public AddNewPageToPaperResponse AddNewPageToPaper(AddNewPageToPaperRequest request) => throw NotProvided();
        public setFaxOpsResponse setFaxOps(setFaxOpsRequest request) => throw NotProvided();
        public setDateEnvoiResponse setDateEnvoi(setDateEnvoiRequest request) => throw NotProvided();
        public setInsertPapierResponse setInsertPapier(setInsertPapierRequest request) => throw NotProvided();
        public AnnuleEnvoiResponse AnnuleEnvoi(AnnuleEnvoiRequest request) => throw NotProvided();
        public ExecEnvoiResponse ExecEnvoi(ExecEnvoiRequest request) => throw NotProvided();
        public RelanceEnvoiResponse RelanceEnvoi(RelanceEnvoiRequest request) => throw NotProvided();    }
}
