using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;
using System.ServiceModel;
using Lanlavik.Data.Messaging;

namespace Lanlavik.Messaging
{
    /// <summary>
    /// Défintion du contrat de service IsafilNet_V2Soap
    /// </summary>
    [GeneratedCode("System.ServiceModel", "3.0.0.0")]
    [ServiceContract(Namespace = "http://services.example/", ConfigurationName = "Lanlavik.Messaging.IsafilNet_V2Soap")]
    public interface IsafilNet_V2Soap
    {

        [OperationContract(Action = "http://services.example/Identification", ReplyAction = "*")]
        IdentificationResponse Identification(IdentificationRequest request);

        [OperationContract(Action = "http://services.example/GetCoor", ReplyAction = "*")]
        GetCoorResponse GetCoor(GetCoorRequest request);

        [OperationContract(Action = "http://services.example/CompteVigne", ReplyAction = "*")]
        bool CompteVigne(int intNumCompte);

        [OperationContract(Action = "http://services.example/GetNomGroupe", ReplyAction = "*")]
        GetNomGroupeResponse GetNomGroupe(GetNomGroupeRequest request);

        [OperationContract(Action = "http://services.example/SetNomGroupe", ReplyAction = "*")]
        SetNomGroupeResponse SetNomGroupe(SetNomGroupeRequest request);

        [OperationContract(Action = "http://services.example/ListeElement", ReplyAction = "*")]
        ListeElementResponse ListeElement(ListeElementRequest request);

        [OperationContract(Action = "http://services.example/ListeElementSorted", ReplyAction = "*")]
        ListeElementSortedResponse ListeElementSorted(ListeElementSortedRequest request);

        [OperationContract(Action = "http://services.example/GetListOfGroups", ReplyAction = "*")]
        GetListOfGroupsResponse GetListOfGroups(GetListOfGroupsRequest request);

        [OperationContract(Action = "http://services.example/GetListOfDocs", ReplyAction = "*")]
        GetListOfDocsResponse GetListOfDocs(GetListOfDocsRequest request);

        [OperationContract(Action = "http://services.example/GetListOfAnnu", ReplyAction = "*")]
        GetListOfAnnuResponse GetListOfAnnu(GetListOfAnnuRequest request);

        [OperationContract(Action = "http://services.example/GetListOfDestiSorted", ReplyAction = "*")]
        GetListOfDestiSortedResponse GetListOfDestiSorted(GetListOfDestiSortedRequest request);

        [OperationContract(Action = "http://services.example/GetListOfDesti", ReplyAction = "*")]
        GetListOfDestiResponse GetListOfDesti(GetListOfDestiRequest request);

        [OperationContract(Action = "http://services.example/GetListOfMailingDesti", ReplyAction = "*")]
        GetListOfMailingDestiResponse GetListOfMailingDesti(GetListOfMailingDestiRequest request);

        [OperationContract(Action = "http://services.example/GetMailingBilan", ReplyAction = "*")]
        GetMailingBilanResponse GetMailingBilan(GetMailingBilanRequest request);

        [OperationContract(Action = "http://services.example/GetListOfMailings", ReplyAction = "*")]
        GetListOfMailingsResponse GetListOfMailings(GetListOfMailingsRequest request);

        [OperationContract(Action = "http://services.example/GetEnvFromMailing", ReplyAction = "*")]
        GetEnvFromMailingResponse GetEnvFromMailing(GetEnvFromMailingRequest request);

        [OperationContract(Action = "http://services.example/GetListOfAcounts", ReplyAction = "*")]
        GetListOfAcountsResponse GetListOfAcounts(GetListOfAcountsRequest request);

        [OperationContract(Action = "http://services.example/CsvToXml", ReplyAction = "*")]
        CsvToXmlResponse CsvToXml(CsvToXmlRequest request);

        [OperationContract(Action = "http://services.example/Asp2Htm", ReplyAction = "*")]
        Asp2HtmResponse Asp2Htm(Asp2HtmRequest request);

        [OperationContract(Action = "http://services.example/RechercheDesti", ReplyAction = "*")]
        RechercheDestiResponse RechercheDesti(RechercheDestiRequest request);

        [OperationContract(Action = "http://services.example/GetUrlOfDoc", ReplyAction = "*")]
        GetUrlOfDocResponse GetUrlOfDoc(GetUrlOfDocRequest request);

        [OperationContract(Action = "http://services.example/getLogo", ReplyAction = "*")]
        getLogoResponse getLogo(getLogoRequest request);

        [OperationContract(Action = "http://services.example/getBanner", ReplyAction = "*")]
        getBannerResponse getBanner(getBannerRequest request);

        [OperationContract(Action = "http://services.example/CreeGroupe", ReplyAction = "*")]
        CreeGroupeResponse CreeGroupe(CreeGroupeRequest request);

        [OperationContract(Action = "http://services.example/VideGroupe", ReplyAction = "*")]
        VideGroupeResponse VideGroupe(VideGroupeRequest request);

        [OperationContract(Action = "http://services.example/ImportXmlExpress", ReplyAction = "*")]
        ImportXmlExpressResponse ImportXmlExpress(ImportXmlExpressRequest request);

        [OperationContract(Action = "http://services.example/ImportXml", ReplyAction = "*")]
        ImportXmlResponse ImportXml(ImportXmlRequest request);

        [OperationContract(Action = "http://services.example/CreeDesti", ReplyAction = "*")]
        CreeDestiResponse CreeDesti(CreeDestiRequest request);

        [OperationContract(Action = "http://services.example/SupprDestiMailing", ReplyAction = "*")]
        SupprDestiMailingResponse SupprDestiMailing(SupprDestiMailingRequest request);

        [OperationContract(Action = "http://services.example/SupprDesti", ReplyAction = "*")]
        SupprDestiResponse SupprDesti(SupprDestiRequest request);

        [OperationContract(Action = "http://services.example/StockeDocLocal", ReplyAction = "*")]
        StockeDocLocalResponse StockeDocLocal(StockeDocLocalRequest request);

        [OperationContract(Action = "http://services.example/StockeDocFtp", ReplyAction = "*")]
        StockeDocFtpResponse StockeDocFtp(StockeDocFtpRequest request);
        
        [OperationContract(Action = "http://services.example/StockeDoc", ReplyAction = "*")]
        StockeDocResponse StockeDoc(StockeDocRequest request);

        [OperationContract(Action = "http://services.example/StockeAnnu", ReplyAction = "*")]
        StockeAnnuResponse StockeAnnu(StockeAnnuRequest request);

        [OperationContract(Action = "http://services.example/ConversionPdfGetUrl", ReplyAction = "*")]
        ConversionPdfGetUrlResponse ConversionPdfGetUrl(ConversionPdfGetUrlRequest request);

        [OperationContract(Action = "http://services.example/ConversionPDF", ReplyAction = "*")]
        ConversionPDFResponse ConversionPDF(ConversionPDFRequest request);

        [OperationContract(Action = "http://services.example/SupprDoc", ReplyAction = "*")]
        SupprDocResponse SupprDoc(SupprDocRequest request);

        [OperationContract(Action = "http://services.example/SupprAnnu", ReplyAction = "*")]
        SupprAnnuResponse SupprAnnu(SupprAnnuRequest request);

        [OperationContract(Action = "http://services.example/GetAnnu", ReplyAction = "*")]
        GetAnnuResponse GetAnnu(GetAnnuRequest request);

        [OperationContract(Action = "http://services.example/InitEnvoi", ReplyAction = "*")]
        InitEnvoiResponse InitEnvoi(InitEnvoiRequest request);

        [OperationContract(Action = "http://services.example/InitEnvoiMono", ReplyAction = "*")]
        InitEnvoiMonoResponse InitEnvoiMono(InitEnvoiMonoRequest request);

        [OperationContract(Action = "http://services.example/InitEnvoiMonoWithExp", ReplyAction = "*")]
        InitEnvoiMonoWithExpResponse InitEnvoiMonoWithExp(InitEnvoiMonoWithExpRequest request);

        [OperationContract(Action = "http://services.example/AddGroupsToMailing", ReplyAction = "*")]
        AddGroupsToMailingResponse AddGroupsToMailing(AddGroupsToMailingRequest request);

        [OperationContract(Action = "http://services.example/setDocs", ReplyAction = "*")]
        setDocsResponse setDocs(setDocsRequest request);

        [OperationContract(Action = "http://services.example/setDocsNotRemove", ReplyAction = "*")]
        setDocsNotRemoveResponse setDocsNotRemove(setDocsNotRemoveRequest request);

        [OperationContract(Action = "http://services.example/setLetOps", ReplyAction = "*")]
        setLetOpsResponse setLetOps(setLetOpsRequest request);

        [OperationContract(Action = "http://services.example/AddNewPageToPaper", ReplyAction = "*")]
        AddNewPageToPaperResponse AddNewPageToPaper(AddNewPageToPaperRequest request);

        [OperationContract(Action = "http://services.example/setFaxOps", ReplyAction = "*")]
        setFaxOpsResponse setFaxOps(setFaxOpsRequest request);

        [OperationContract(Action = "http://services.example/setDateEnvoi", ReplyAction = "*")]
        setDateEnvoiResponse setDateEnvoi(setDateEnvoiRequest request);

        [OperationContract(Action = "http://services.example/setInsertPapier", ReplyAction = "*")]
        setInsertPapierResponse setInsertPapier(setInsertPapierRequest request);

        [OperationContract(Action = "http://services.example/LanceEnvoi", ReplyAction = "*")]
        LanceEnvoiResponse LanceEnvoi(LanceEnvoiRequest request);

        [OperationContract(Action = "http://services.example/AnnuleEnvoi", ReplyAction = "*")]
        AnnuleEnvoiResponse AnnuleEnvoi(AnnuleEnvoiRequest request);

        [OperationContract(Action = "http://services.example/ExecEnvoi", ReplyAction = "*")]
        ExecEnvoiResponse ExecEnvoi(ExecEnvoiRequest request);

        [OperationContract(Action = "http://services.example/RelanceEnvoi", ReplyAction = "*")]
        RelanceEnvoiResponse RelanceEnvoi(RelanceEnvoiRequest request);

        [OperationContract(Action = "http://services.example/TestFonctionnement", ReplyAction = "*")]
        TestFonctionnementResponse TestFonctionnement(TestFonctionnementRequest request);
       
    }
}
