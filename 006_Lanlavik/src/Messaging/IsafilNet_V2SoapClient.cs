namespace Lanlavik.Messaging
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public class IsafilNet_V2SoapClient : System.ServiceModel.ClientBase<IsafilNet_V2Soap>, IsafilNet_V2Soap
    {
        public IsafilNet_V2SoapClient() { }
        public IsafilNet_V2SoapClient(string endpointConfigurationName) : base(endpointConfigurationName) { }
        public IsafilNet_V2SoapClient(string endpointConfigurationName, string remoteAddress) : base(endpointConfigurationName, remoteAddress) { }
        public IsafilNet_V2SoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : base(endpointConfigurationName, remoteAddress) { }
        public IsafilNet_V2SoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : base(binding, remoteAddress) { }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.IdentificationResponse Lanlavik.Messaging.IsafilNet_V2Soap.Identification(Lanlavik.Messaging.IdentificationRequest request)
        {
            return base.Channel.Identification(request);
        }
        public int Identification(string strIdent, string strPwd)
        {
            Lanlavik.Messaging.IdentificationRequest request = new Lanlavik.Messaging.IdentificationRequest();
            request.Body = new Lanlavik.Messaging.IdentificationRequestBody { strIdent = strIdent, strPwd = strPwd };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).Identification(request).Body.IdentificationResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.GetCoorResponse Lanlavik.Messaging.IsafilNet_V2Soap.GetCoor(Lanlavik.Messaging.GetCoorRequest request)
        {
            return base.Channel.GetCoor(request);
        }
        public string GetCoor(string strIdent, string strPwd)
        {
            Lanlavik.Messaging.GetCoorRequest request = new Lanlavik.Messaging.GetCoorRequest();
            request.Body = new Lanlavik.Messaging.GetCoorRequestBody { strIdent = strIdent, strPwd = strPwd };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).GetCoor(request).Body.GetCoorResult;
        }
        public bool CompteVigne(int intNumCompte)
        {
            return base.Channel.CompteVigne(intNumCompte);
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.GetNomGroupeResponse Lanlavik.Messaging.IsafilNet_V2Soap.GetNomGroupe(Lanlavik.Messaging.GetNomGroupeRequest request)
        {
            return base.Channel.GetNomGroupe(request);
        }
        public string GetNomGroupe(string strIdent, string strPwd, int intNumGroupe)
        {
            Lanlavik.Messaging.GetNomGroupeRequest request = new Lanlavik.Messaging.GetNomGroupeRequest();
            request.Body = new Lanlavik.Messaging.GetNomGroupeRequestBody { strIdent = strIdent, strPwd = strPwd, intNumGroupe = intNumGroupe };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).GetNomGroupe(request).Body.GetNomGroupeResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.SetNomGroupeResponse Lanlavik.Messaging.IsafilNet_V2Soap.SetNomGroupe(Lanlavik.Messaging.SetNomGroupeRequest request)
        {
            return base.Channel.SetNomGroupe(request);
        }
        public int SetNomGroupe(string strIdent, string strPwd, int intNumGroupe, string sNomGroupe)
        {
            Lanlavik.Messaging.SetNomGroupeRequest request = new Lanlavik.Messaging.SetNomGroupeRequest();
            request.Body = new Lanlavik.Messaging.SetNomGroupeRequestBody { strIdent = strIdent, strPwd = strPwd, intNumGroupe = intNumGroupe, sNomGroupe = sNomGroupe };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).SetNomGroupe(request).Body.SetNomGroupeResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.ListeElementResponse Lanlavik.Messaging.IsafilNet_V2Soap.ListeElement(Lanlavik.Messaging.ListeElementRequest request)
        {
            return base.Channel.ListeElement(request);
        }
        public string ListeElement(string strIdent, string strPwd, int intTypeListe, string strParams)
        {
            Lanlavik.Messaging.ListeElementRequest request = new Lanlavik.Messaging.ListeElementRequest();
            request.Body = new Lanlavik.Messaging.ListeElementRequestBody { strIdent = strIdent, strPwd = strPwd, intTypeListe = intTypeListe, strParams = strParams };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).ListeElement(request).Body.ListeElementResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.ListeElementSortedResponse Lanlavik.Messaging.IsafilNet_V2Soap.ListeElementSorted(Lanlavik.Messaging.ListeElementSortedRequest request)
        {
            return base.Channel.ListeElementSorted(request);
        }
        public string ListeElementSorted(string strIdent, string strPwd, int intTypeListe, string strParams, string order)
        {
            Lanlavik.Messaging.ListeElementSortedRequest request = new Lanlavik.Messaging.ListeElementSortedRequest();
            request.Body = new Lanlavik.Messaging.ListeElementSortedRequestBody { strIdent = strIdent, strPwd = strPwd, intTypeListe = intTypeListe, strParams = strParams, order = order };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).ListeElementSorted(request).Body.ListeElementSortedResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.GetListOfGroupsResponse Lanlavik.Messaging.IsafilNet_V2Soap.GetListOfGroups(Lanlavik.Messaging.GetListOfGroupsRequest request)
        {
            return base.Channel.GetListOfGroups(request);
        }
        public string GetListOfGroups(string strIdent, string strPwd)
        {
            Lanlavik.Messaging.GetListOfGroupsRequest request = new Lanlavik.Messaging.GetListOfGroupsRequest();
            request.Body = new Lanlavik.Messaging.GetListOfGroupsRequestBody { strIdent = strIdent, strPwd = strPwd };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).GetListOfGroups(request).Body.GetListOfGroupsResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.GetListOfDocsResponse Lanlavik.Messaging.IsafilNet_V2Soap.GetListOfDocs(Lanlavik.Messaging.GetListOfDocsRequest request)
        {
            return base.Channel.GetListOfDocs(request);
        }
        public string GetListOfDocs(string strIdent, string strPwd)
        {
            Lanlavik.Messaging.GetListOfDocsRequest request = new Lanlavik.Messaging.GetListOfDocsRequest();
            request.Body = new Lanlavik.Messaging.GetListOfDocsRequestBody { strIdent = strIdent, strPwd = strPwd };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).GetListOfDocs(request).Body.GetListOfDocsResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.GetListOfAnnuResponse Lanlavik.Messaging.IsafilNet_V2Soap.GetListOfAnnu(Lanlavik.Messaging.GetListOfAnnuRequest request)
        {
            return base.Channel.GetListOfAnnu(request);
        }
        public string GetListOfAnnu(string strIdent, string strPwd)
        {
            Lanlavik.Messaging.GetListOfAnnuRequest request = new Lanlavik.Messaging.GetListOfAnnuRequest();
            request.Body = new Lanlavik.Messaging.GetListOfAnnuRequestBody { strIdent = strIdent, strPwd = strPwd };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).GetListOfAnnu(request).Body.GetListOfAnnuResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.GetListOfDestiSortedResponse Lanlavik.Messaging.IsafilNet_V2Soap.GetListOfDestiSorted(Lanlavik.Messaging.GetListOfDestiSortedRequest request)
        {
            return base.Channel.GetListOfDestiSorted(request);
        }
        public string GetListOfDestiSorted(string strIdent, string strPwd, int intGrp, string order)
        {
            Lanlavik.Messaging.GetListOfDestiSortedRequest request = new Lanlavik.Messaging.GetListOfDestiSortedRequest();
            request.Body = new Lanlavik.Messaging.GetListOfDestiSortedRequestBody { strIdent = strIdent, strPwd = strPwd, intGrp = intGrp, order = order };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).GetListOfDestiSorted(request).Body.GetListOfDestiSortedResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.GetListOfDestiResponse Lanlavik.Messaging.IsafilNet_V2Soap.GetListOfDesti(Lanlavik.Messaging.GetListOfDestiRequest request)
        {
            return base.Channel.GetListOfDesti(request);
        }
        public string GetListOfDesti(string strIdent, string strPwd, int intGrp, string order)
        {
            Lanlavik.Messaging.GetListOfDestiRequest request = new Lanlavik.Messaging.GetListOfDestiRequest();
            request.Body = new Lanlavik.Messaging.GetListOfDestiRequestBody { strIdent = strIdent, strPwd = strPwd, intGrp = intGrp, order = order };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).GetListOfDesti(request).Body.GetListOfDestiResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.GetListOfMailingDestiResponse Lanlavik.Messaging.IsafilNet_V2Soap.GetListOfMailingDesti(Lanlavik.Messaging.GetListOfMailingDestiRequest request)
        {
            return base.Channel.GetListOfMailingDesti(request);
        }
        public string GetListOfMailingDesti(string strIdent, string strPwd, int intMlg)
        {
            Lanlavik.Messaging.GetListOfMailingDestiRequest request = new Lanlavik.Messaging.GetListOfMailingDestiRequest();
            request.Body = new Lanlavik.Messaging.GetListOfMailingDestiRequestBody { strIdent = strIdent, strPwd = strPwd, intMlg = intMlg };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).GetListOfMailingDesti(request).Body.GetListOfMailingDestiResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.GetMailingBilanResponse Lanlavik.Messaging.IsafilNet_V2Soap.GetMailingBilan(Lanlavik.Messaging.GetMailingBilanRequest request)
        {
            return base.Channel.GetMailingBilan(request);
        }
        public string GetMailingBilan(string strIdent, string strPwd, int intMlg)
        {
            Lanlavik.Messaging.GetMailingBilanRequest request = new Lanlavik.Messaging.GetMailingBilanRequest();
            request.Body = new Lanlavik.Messaging.GetMailingBilanRequestBody { strIdent = strIdent, strPwd = strPwd, intMlg = intMlg };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).GetMailingBilan(request).Body.GetMailingBilanResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.GetListOfMailingsResponse Lanlavik.Messaging.IsafilNet_V2Soap.GetListOfMailings(Lanlavik.Messaging.GetListOfMailingsRequest request)
        {
            return base.Channel.GetListOfMailings(request);
        }
        public string GetListOfMailings(string strIdent, string strPwd)
        {
            Lanlavik.Messaging.GetListOfMailingsRequest request = new Lanlavik.Messaging.GetListOfMailingsRequest();
            request.Body = new Lanlavik.Messaging.GetListOfMailingsRequestBody { strIdent = strIdent, strPwd = strPwd };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).GetListOfMailings(request).Body.GetListOfMailingsResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.GetEnvFromMailingResponse Lanlavik.Messaging.IsafilNet_V2Soap.GetEnvFromMailing(Lanlavik.Messaging.GetEnvFromMailingRequest request)
        {
            return base.Channel.GetEnvFromMailing(request);
        }
        public string GetEnvFromMailing(string strIdent, string strPwd, int intMlg)
        {
            Lanlavik.Messaging.GetEnvFromMailingRequest request = new Lanlavik.Messaging.GetEnvFromMailingRequest();
            request.Body = new Lanlavik.Messaging.GetEnvFromMailingRequestBody { strIdent = strIdent, strPwd = strPwd, intMlg = intMlg };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).GetEnvFromMailing(request).Body.GetEnvFromMailingResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.GetListOfAcountsResponse Lanlavik.Messaging.IsafilNet_V2Soap.GetListOfAcounts(Lanlavik.Messaging.GetListOfAcountsRequest request)
        {
            return base.Channel.GetListOfAcounts(request);
        }
        public string GetListOfAcounts(string strIdent, string strPwd)
        {
            Lanlavik.Messaging.GetListOfAcountsRequest request = new Lanlavik.Messaging.GetListOfAcountsRequest();
            request.Body = new Lanlavik.Messaging.GetListOfAcountsRequestBody { strIdent = strIdent, strPwd = strPwd };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).GetListOfAcounts(request).Body.GetListOfAcountsResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.CsvToXmlResponse Lanlavik.Messaging.IsafilNet_V2Soap.CsvToXml(Lanlavik.Messaging.CsvToXmlRequest request)
        {
            return base.Channel.CsvToXml(request);
        }
        public int CsvToXml(string strIdent, string strPwd, int intIdAnnu)
        {
            Lanlavik.Messaging.CsvToXmlRequest request = new Lanlavik.Messaging.CsvToXmlRequest();
            request.Body = new Lanlavik.Messaging.CsvToXmlRequestBody { strIdent = strIdent, strPwd = strPwd, intIdAnnu = intIdAnnu };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).CsvToXml(request).Body.CsvToXmlResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.Asp2HtmResponse Lanlavik.Messaging.IsafilNet_V2Soap.Asp2Htm(Lanlavik.Messaging.Asp2HtmRequest request)
        {
            return base.Channel.Asp2Htm(request);
        }
        public string Asp2Htm(string strAdressePage)
        {
            Lanlavik.Messaging.Asp2HtmRequest request = new Lanlavik.Messaging.Asp2HtmRequest();
            request.Body = new Lanlavik.Messaging.Asp2HtmRequestBody { strAdressePage = strAdressePage };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).Asp2Htm(request).Body.Asp2HtmResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.RechercheDestiResponse Lanlavik.Messaging.IsafilNet_V2Soap.RechercheDesti(Lanlavik.Messaging.RechercheDestiRequest request)
        {
            return base.Channel.RechercheDesti(request);
        }
        public string RechercheDesti(string strIdent, string strPwd, string sCriteres)
        {
            Lanlavik.Messaging.RechercheDestiRequest request = new Lanlavik.Messaging.RechercheDestiRequest();
            request.Body = new Lanlavik.Messaging.RechercheDestiRequestBody { strIdent = strIdent, strPwd = strPwd, sCriteres = sCriteres };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).RechercheDesti(request).Body.RechercheDestiResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.GetUrlOfDocResponse Lanlavik.Messaging.IsafilNet_V2Soap.GetUrlOfDoc(Lanlavik.Messaging.GetUrlOfDocRequest request)
        {
            return base.Channel.GetUrlOfDoc(request);
        }
        public string GetUrlOfDoc(string strIdent, string strPwd, int iIdDoc)
        {
            Lanlavik.Messaging.GetUrlOfDocRequest request = new Lanlavik.Messaging.GetUrlOfDocRequest();
            request.Body = new Lanlavik.Messaging.GetUrlOfDocRequestBody { strIdent = strIdent, strPwd = strPwd, iIdDoc = iIdDoc };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).GetUrlOfDoc(request).Body.GetUrlOfDocResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.getLogoResponse Lanlavik.Messaging.IsafilNet_V2Soap.getLogo(Lanlavik.Messaging.getLogoRequest request)
        {
            return base.Channel.getLogo(request);
        }
        public string getLogo(string strIdent, string strPwd)
        {
            Lanlavik.Messaging.getLogoRequest request = new Lanlavik.Messaging.getLogoRequest();
            request.Body = new Lanlavik.Messaging.getLogoRequestBody { strIdent = strIdent, strPwd = strPwd };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).getLogo(request).Body.getLogoResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.getBannerResponse Lanlavik.Messaging.IsafilNet_V2Soap.getBanner(Lanlavik.Messaging.getBannerRequest request)
        {
            return base.Channel.getBanner(request);
        }
        public string getBanner(string strIdent, string strPwd)
        {
            Lanlavik.Messaging.getBannerRequest request = new Lanlavik.Messaging.getBannerRequest();
            request.Body = new Lanlavik.Messaging.getBannerRequestBody { strIdent = strIdent, strPwd = strPwd };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).getBanner(request).Body.getBannerResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.CreeGroupeResponse Lanlavik.Messaging.IsafilNet_V2Soap.CreeGroupe(Lanlavik.Messaging.CreeGroupeRequest request)
        {
            return base.Channel.CreeGroupe(request);
        }
        public int CreeGroupe(string strIdent, string strPwd, string strNom, long lngDep, bool bolEcrase)
        {
            Lanlavik.Messaging.CreeGroupeRequest request = new Lanlavik.Messaging.CreeGroupeRequest();
            request.Body = new Lanlavik.Messaging.CreeGroupeRequestBody { strIdent = strIdent, strPwd = strPwd, strNom = strNom, lngDep = lngDep, bolEcrase = bolEcrase };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).CreeGroupe(request).Body.CreeGroupeResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.VideGroupeResponse Lanlavik.Messaging.IsafilNet_V2Soap.VideGroupe(Lanlavik.Messaging.VideGroupeRequest request)
        {
            return base.Channel.VideGroupe(request);
        }
        public int VideGroupe(string strIdent, string strPwd, long lngIdGrp, bool bolDelete)
        {
            Lanlavik.Messaging.VideGroupeRequest request = new Lanlavik.Messaging.VideGroupeRequest();
            request.Body = new Lanlavik.Messaging.VideGroupeRequestBody { strIdent = strIdent, strPwd = strPwd, lngIdGrp = lngIdGrp, bolDelete = bolDelete };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).VideGroupe(request).Body.VideGroupeResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.ImportXmlExpressResponse Lanlavik.Messaging.IsafilNet_V2Soap.ImportXmlExpress(Lanlavik.Messaging.ImportXmlExpressRequest request)
        {
            return base.Channel.ImportXmlExpress(request);
        }
        public int ImportXmlExpress(string strIdent, string strPwd, int intIdGroupe, byte[] xmlContenu, bool bolEcrase)
        {
            Lanlavik.Messaging.ImportXmlExpressRequest request = new Lanlavik.Messaging.ImportXmlExpressRequest();
            request.Body = new Lanlavik.Messaging.ImportXmlExpressRequestBody { strIdent = strIdent, strPwd = strPwd, intIdGroupe = intIdGroupe, xmlContenu = xmlContenu, bolEcrase = bolEcrase };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).ImportXmlExpress(request).Body.ImportXmlExpressResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.ImportXmlResponse Lanlavik.Messaging.IsafilNet_V2Soap.ImportXml(Lanlavik.Messaging.ImportXmlRequest request)
        {
            return base.Channel.ImportXml(request);
        }
        public int ImportXml(string strIdent, string strPwd, int intIdGroupe, int intIdAnnu, bool bolEcrase)
        {
            Lanlavik.Messaging.ImportXmlRequest request = new Lanlavik.Messaging.ImportXmlRequest();
            request.Body = new Lanlavik.Messaging.ImportXmlRequestBody { strIdent = strIdent, strPwd = strPwd, intIdGroupe = intIdGroupe, intIdAnnu = intIdAnnu, bolEcrase = bolEcrase };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).ImportXml(request).Body.ImportXmlResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.CreeDestiResponse Lanlavik.Messaging.IsafilNet_V2Soap.CreeDesti(Lanlavik.Messaging.CreeDestiRequest request)
        {
            return base.Channel.CreeDesti(request);
        }
        public int CreeDesti(string strIdent, string strPwd, int intIdGroupe, string sNom, string sPrenom, string sSociete, string sAd1, string sAd2, string sAd3, string sCP, string sVille, string sPays, string sNFax, string sNGsm, string sEmail, string sRefClient)
        {
            Lanlavik.Messaging.CreeDestiRequest request = new Lanlavik.Messaging.CreeDestiRequest();
            request.Body = new Lanlavik.Messaging.CreeDestiRequestBody
            {
                strIdent = strIdent,
                strPwd = strPwd,
                intIdGroupe = intIdGroupe,
                sNom = sNom,
                sPrenom = sPrenom,
                sSociete = sSociete,
                sAd1 = sAd1,
                sAd2 = sAd2,
                sAd3 = sAd3,
                sCP = sCP,
                sVille = sVille,
                sPays = sPays,
                sNFax = sNFax,
                sNGsm = sNGsm,
                sEmail = sEmail,
                sRefClient = sRefClient
            };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).CreeDesti(request).Body.CreeDestiResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.SupprDestiMailingResponse Lanlavik.Messaging.IsafilNet_V2Soap.SupprDestiMailing(Lanlavik.Messaging.SupprDestiMailingRequest request)
        {
            return base.Channel.SupprDestiMailing(request);
        }
        public int SupprDestiMailing(string strIdent, string strPwd, int intIdMlg, long intIdDesti)
        {
            Lanlavik.Messaging.SupprDestiMailingRequest request = new Lanlavik.Messaging.SupprDestiMailingRequest();
            request.Body = new Lanlavik.Messaging.SupprDestiMailingRequestBody { strIdent = strIdent, strPwd = strPwd, intIdMlg = intIdMlg, intIdDesti = intIdDesti };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).SupprDestiMailing(request).Body.SupprDestiMailingResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.SupprDestiResponse Lanlavik.Messaging.IsafilNet_V2Soap.SupprDesti(Lanlavik.Messaging.SupprDestiRequest request)
        {
            return base.Channel.SupprDesti(request);
        }
        public int SupprDesti(string strIdent, string strPwd, long IdDesti)
        {
            Lanlavik.Messaging.SupprDestiRequest request = new Lanlavik.Messaging.SupprDestiRequest();
            request.Body = new Lanlavik.Messaging.SupprDestiRequestBody { strIdent = strIdent, strPwd = strPwd, IdDesti = IdDesti };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).SupprDesti(request).Body.SupprDestiResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.StockeDocLocalResponse Lanlavik.Messaging.IsafilNet_V2Soap.StockeDocLocal(Lanlavik.Messaging.StockeDocLocalRequest request)
        {
            return base.Channel.StockeDocLocal(request);
        }
        public int StockeDocLocal(string strIdent, string strPwd, string strNom, string strComm, bool bOverWrite, string fullPath)
        {
            Lanlavik.Messaging.StockeDocLocalRequest request = new Lanlavik.Messaging.StockeDocLocalRequest();
            request.Body = new Lanlavik.Messaging.StockeDocLocalRequestBody { strIdent = strIdent, strPwd = strPwd, strNom = strNom, strComm = strComm, bOverWrite = bOverWrite, fullPath = fullPath };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).StockeDocLocal(request).Body.StockeDocLocalResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.StockeDocFtpResponse Lanlavik.Messaging.IsafilNet_V2Soap.StockeDocFtp(Lanlavik.Messaging.StockeDocFtpRequest request)
        {
            return base.Channel.StockeDocFtp(request);
        }
        public int StockeDocFtp(string strIdent, string strPwd, string strNom, string strComm, bool bOverWrite, string ftpServer, string ftpMode, string ftpLogin, string ftpPwd, string ftpFolder)
        {
            Lanlavik.Messaging.StockeDocFtpRequest request = new Lanlavik.Messaging.StockeDocFtpRequest();
            request.Body = new Lanlavik.Messaging.StockeDocFtpRequestBody
            {
                strIdent = strIdent,
                strPwd = strPwd,
                strNom = strNom,
                strComm = strComm,
                bOverWrite = bOverWrite,
                ftpServer = ftpServer,
                ftpMode = ftpMode,
                ftpLogin = ftpLogin,
                ftpPwd = ftpPwd,
                ftpFolder = ftpFolder
            };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).StockeDocFtp(request).Body.StockeDocFtpResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.StockeDocResponse Lanlavik.Messaging.IsafilNet_V2Soap.StockeDoc(Lanlavik.Messaging.StockeDocRequest request)
        {
            return base.Channel.StockeDoc(request);
        }
        public int StockeDoc(string strIdent, string strPwd, string strNom, string strComm, byte[] varContenu, bool bOverWrite)
        {
            Lanlavik.Messaging.StockeDocRequest request = new Lanlavik.Messaging.StockeDocRequest();
            request.Body = new Lanlavik.Messaging.StockeDocRequestBody { strIdent = strIdent, strPwd = strPwd, strNom = strNom, strComm = strComm, varContenu = varContenu, bOverWrite = bOverWrite };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).StockeDoc(request).Body.StockeDocResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.StockeAnnuResponse Lanlavik.Messaging.IsafilNet_V2Soap.StockeAnnu(Lanlavik.Messaging.StockeAnnuRequest request)
        {
            return base.Channel.StockeAnnu(request);
        }
        public int StockeAnnu(string strIdent, string strPwd, string strNom, string strComm, byte intType, byte[] varContenu, bool bOverWrite, string strChamps, bool bSauteLigne, string strSepar)
        {
            Lanlavik.Messaging.StockeAnnuRequest request = new Lanlavik.Messaging.StockeAnnuRequest();
            request.Body = new Lanlavik.Messaging.StockeAnnuRequestBody
            {
                strIdent = strIdent,
                strPwd = strPwd,
                strNom = strNom,
                strComm = strComm,
                intType = intType,
                varContenu = varContenu,
                bOverWrite = bOverWrite,
                strChamps = strChamps,
                bSauteLigne = bSauteLigne,
                strSepar = strSepar
            };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).StockeAnnu(request).Body.StockeAnnuResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.ConversionPdfGetUrlResponse Lanlavik.Messaging.IsafilNet_V2Soap.ConversionPdfGetUrl(Lanlavik.Messaging.ConversionPdfGetUrlRequest request)
        {
            return base.Channel.ConversionPdfGetUrl(request);
        }
        public string ConversionPdfGetUrl(string strIdent, string strPwd, string strNom, string strComm, string strURL, bool bOverWrite)
        {
            Lanlavik.Messaging.ConversionPdfGetUrlRequest request = new Lanlavik.Messaging.ConversionPdfGetUrlRequest();
            request.Body = new Lanlavik.Messaging.ConversionPdfGetUrlRequestBody { strIdent = strIdent, strPwd = strPwd, strNom = strNom, strComm = strComm, strURL = strURL, bOverWrite = bOverWrite };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).ConversionPdfGetUrl(request).Body.ConversionPdfGetUrlResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.ConversionPDFResponse Lanlavik.Messaging.IsafilNet_V2Soap.ConversionPDF(Lanlavik.Messaging.ConversionPDFRequest request)
        {
            return base.Channel.ConversionPDF(request);
        }
        public int ConversionPDF(string strIdent, string strPwd, string strNom, string strComm, string strURL, bool bOverWrite)
        {
            Lanlavik.Messaging.ConversionPDFRequest request = new Lanlavik.Messaging.ConversionPDFRequest();
            request.Body = new Lanlavik.Messaging.ConversionPDFRequestBody { strIdent = strIdent, strPwd = strPwd, strNom = strNom, strComm = strComm, strURL = strURL, bOverWrite = bOverWrite };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).ConversionPDF(request).Body.ConversionPDFResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.SupprDocResponse Lanlavik.Messaging.IsafilNet_V2Soap.SupprDoc(Lanlavik.Messaging.SupprDocRequest request)
        {
            return base.Channel.SupprDoc(request);
        }
        public int SupprDoc(string strIdent, string strPwd, int iIdDoc)
        {
            Lanlavik.Messaging.SupprDocRequest request = new Lanlavik.Messaging.SupprDocRequest();
            request.Body = new Lanlavik.Messaging.SupprDocRequestBody { strIdent = strIdent, strPwd = strPwd, iIdDoc = iIdDoc };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).SupprDoc(request).Body.SupprDocResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.SupprAnnuResponse Lanlavik.Messaging.IsafilNet_V2Soap.SupprAnnu(Lanlavik.Messaging.SupprAnnuRequest request)
        {
            return base.Channel.SupprAnnu(request);
        }
        public int SupprAnnu(string strIdent, string strPwd, int iIdAnnu)
        {
            Lanlavik.Messaging.SupprAnnuRequest request = new Lanlavik.Messaging.SupprAnnuRequest();
            request.Body = new Lanlavik.Messaging.SupprAnnuRequestBody { strIdent = strIdent, strPwd = strPwd, iIdAnnu = iIdAnnu };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).SupprAnnu(request).Body.SupprAnnuResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.GetAnnuResponse Lanlavik.Messaging.IsafilNet_V2Soap.GetAnnu(Lanlavik.Messaging.GetAnnuRequest request)
        {
            return base.Channel.GetAnnu(request);
        }
        public string GetAnnu(string strIdent, string strPwd, int iIdAnnu)
        {
            Lanlavik.Messaging.GetAnnuRequest request = new Lanlavik.Messaging.GetAnnuRequest();
            request.Body = new Lanlavik.Messaging.GetAnnuRequestBody { strIdent = strIdent, strPwd = strPwd, iIdAnnu = iIdAnnu };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).GetAnnu(request).Body.GetAnnuResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.InitEnvoiResponse Lanlavik.Messaging.IsafilNet_V2Soap.InitEnvoi(Lanlavik.Messaging.InitEnvoiRequest request)
        {
            return base.Channel.InitEnvoi(request);
        }
        public int InitEnvoi(string strIdent, string strPwd, int intIdGroupe, int intPFax, int intPInet, int intPLet, int intPSms)
        {
            Lanlavik.Messaging.InitEnvoiRequest request = new Lanlavik.Messaging.InitEnvoiRequest();
            request.Body = new Lanlavik.Messaging.InitEnvoiRequestBody { strIdent = strIdent, strPwd = strPwd, intIdGroupe = intIdGroupe, intPFax = intPFax, intPInet = intPInet, intPLet = intPLet, intPSms = intPSms };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).InitEnvoi(request).Body.InitEnvoiResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.InitEnvoiMonoResponse Lanlavik.Messaging.IsafilNet_V2Soap.InitEnvoiMono(Lanlavik.Messaging.InitEnvoiMonoRequest request)
        {
            return base.Channel.InitEnvoiMono(request);
        }
        public int InitEnvoiMono(string strIdent, string strPwd, int intIdGroupe, int intPFax, int intPInet, int intPLet, int intPSms)
        {
            Lanlavik.Messaging.InitEnvoiMonoRequest request = new Lanlavik.Messaging.InitEnvoiMonoRequest();
            request.Body = new Lanlavik.Messaging.InitEnvoiMonoRequestBody { strIdent = strIdent, strPwd = strPwd, intIdGroupe = intIdGroupe, intPFax = intPFax, intPInet = intPInet, intPLet = intPLet, intPSms = intPSms };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).InitEnvoiMono(request).Body.InitEnvoiMonoResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.InitEnvoiMonoWithExpResponse Lanlavik.Messaging.IsafilNet_V2Soap.InitEnvoiMonoWithExp(Lanlavik.Messaging.InitEnvoiMonoWithExpRequest request)
        {
            return base.Channel.InitEnvoiMonoWithExp(request);
        }
        public int InitEnvoiMonoWithExp(string strIdent, string strPwd, int intIdGroupe, int intPFax, int intPInet, int intPLet, int intPSms, string sNomExp, string sAdrExp)
        {
            Lanlavik.Messaging.InitEnvoiMonoWithExpRequest request = new Lanlavik.Messaging.InitEnvoiMonoWithExpRequest();
            request.Body = new Lanlavik.Messaging.InitEnvoiMonoWithExpRequestBody
            {
                strIdent = strIdent,
                strPwd = strPwd,
                intIdGroupe = intIdGroupe,
                intPFax = intPFax,
                intPInet = intPInet,
                intPLet = intPLet,
                intPSms = intPSms,
                sNomExp = sNomExp,
                sAdrExp = sAdrExp
            };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).InitEnvoiMonoWithExp(request).Body.InitEnvoiMonoWithExpResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.AddGroupsToMailingResponse Lanlavik.Messaging.IsafilNet_V2Soap.AddGroupsToMailing(Lanlavik.Messaging.AddGroupsToMailingRequest request)
        {
            return base.Channel.AddGroupsToMailing(request);
        }
        public int AddGroupsToMailing(string strIdent, string strPwd, int intIdGroupe, int iMlg, int intPFax, int intPInet, int intPLet, int intPSms)
        {
            Lanlavik.Messaging.AddGroupsToMailingRequest request = new Lanlavik.Messaging.AddGroupsToMailingRequest();
            request.Body = new Lanlavik.Messaging.AddGroupsToMailingRequestBody
            {
                strIdent = strIdent,
                strPwd = strPwd,
                intIdGroupe = intIdGroupe,
                iMlg = iMlg,
                intPFax = intPFax,
                intPInet = intPInet,
                intPLet = intPLet,
                intPSms = intPSms
            };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).AddGroupsToMailing(request).Body.AddGroupsToMailingResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.setDocsResponse Lanlavik.Messaging.IsafilNet_V2Soap.setDocs(Lanlavik.Messaging.setDocsRequest request)
        {
            return base.Channel.setDocs(request);
        }
        public int setDocs(string strIdent, string strPwd, int intIdMailing, int intDocF, int intDocI, int intDocL, string strMailObj, string strMailTxt, string strSms)
        {
            Lanlavik.Messaging.setDocsRequest request = new Lanlavik.Messaging.setDocsRequest();
            request.Body = new Lanlavik.Messaging.setDocsRequestBody
            {
                strIdent = strIdent,
                strPwd = strPwd,
                intIdMailing = intIdMailing,
                intDocF = intDocF,
                intDocI = intDocI,
                intDocL = intDocL,
                strMailObj = strMailObj,
                strMailTxt = strMailTxt,
                strSms = strSms
            };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).setDocs(request).Body.setDocsResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.setDocsNotRemoveResponse Lanlavik.Messaging.IsafilNet_V2Soap.setDocsNotRemove(Lanlavik.Messaging.setDocsNotRemoveRequest request)
        {
            return base.Channel.setDocsNotRemove(request);
        }
        public int setDocsNotRemove(string strIdent, string strPwd, int intIdMailing, int intDocF, int intDocI, int intDocL, string strMailObj, string strMailTxt, string strSms)
        {
            Lanlavik.Messaging.setDocsNotRemoveRequest request = new Lanlavik.Messaging.setDocsNotRemoveRequest();
            request.Body = new Lanlavik.Messaging.setDocsNotRemoveRequestBody
            {
                strIdent = strIdent,
                strPwd = strPwd,
                intIdMailing = intIdMailing,
                intDocF = intDocF,
                intDocI = intDocI,
                intDocL = intDocL,
                strMailObj = strMailObj,
                strMailTxt = strMailTxt,
                strSms = strSms
            };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).setDocsNotRemove(request).Body.setDocsNotRemoveResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.setLetOpsResponse Lanlavik.Messaging.IsafilNet_V2Soap.setLetOps(Lanlavik.Messaging.setLetOpsRequest request)
        {
            return base.Channel.setLetOps(request);
        }
        public int setLetOps(string strIdent, string strPwd, int intIdMailing, string strCouleur, string strEnveloppe, string strRecto, string strAffranch, bool bolLogo, string strOrdreNPS, string strCoordAff, string strLigne1, string strLigne2, string strLigne3, string strLigne4, string strLigne5, string strLigne6)
        {
            Lanlavik.Messaging.setLetOpsRequest request = new Lanlavik.Messaging.setLetOpsRequest();
            request.Body = new Lanlavik.Messaging.setLetOpsRequestBody
            {
                strIdent = strIdent,
                strPwd = strPwd,
                intIdMailing = intIdMailing,
                strCouleur = strCouleur,
                strEnveloppe = strEnveloppe,
                strRecto = strRecto,
                strAffranch = strAffranch,
                bolLogo = bolLogo,
                strOrdreNPS = strOrdreNPS,
                strCoordAff = strCoordAff,
                strLigne1 = strLigne1,
                strLigne2 = strLigne2,
                strLigne3 = strLigne3,
                strLigne4 = strLigne4,
                strLigne5 = strLigne5,
                strLigne6 = strLigne6
            };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).setLetOps(request).Body.setLetOpsResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.AddNewPageToPaperResponse Lanlavik.Messaging.IsafilNet_V2Soap.AddNewPageToPaper(Lanlavik.Messaging.AddNewPageToPaperRequest request)
        {
            return base.Channel.AddNewPageToPaper(request);
        }
        public int AddNewPageToPaper(string strIdent, string strPwd, int intIdMailing, string strAddPage)
        {
            Lanlavik.Messaging.AddNewPageToPaperRequest request = new Lanlavik.Messaging.AddNewPageToPaperRequest();
            request.Body = new Lanlavik.Messaging.AddNewPageToPaperRequestBody { strIdent = strIdent, strPwd = strPwd, intIdMailing = intIdMailing, strAddPage = strAddPage };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).AddNewPageToPaper(request).Body.AddNewPageToPaperResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.setFaxOpsResponse Lanlavik.Messaging.IsafilNet_V2Soap.setFaxOps(Lanlavik.Messaging.setFaxOpsRequest request)
        {
            return base.Channel.setFaxOps(request);
        }
        public int setFaxOps(string strIdent, string strPwd, int intIdMailing, bool bolBanner, int intNbRetFF, bool bolRetFC)
        {
            Lanlavik.Messaging.setFaxOpsRequest request = new Lanlavik.Messaging.setFaxOpsRequest();
            request.Body = new Lanlavik.Messaging.setFaxOpsRequestBody { strIdent = strIdent, strPwd = strPwd, intIdMailing = intIdMailing, bolBanner = bolBanner, intNbRetFF = intNbRetFF, bolRetFC = bolRetFC };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).setFaxOps(request).Body.setFaxOpsResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.setDateEnvoiResponse Lanlavik.Messaging.IsafilNet_V2Soap.setDateEnvoi(Lanlavik.Messaging.setDateEnvoiRequest request)
        {
            return base.Channel.setDateEnvoi(request);
        }
        public int setDateEnvoi(string strIdent, string strPwd, int intIdMailing, string dteEnvoi)
        {
            Lanlavik.Messaging.setDateEnvoiRequest request = new Lanlavik.Messaging.setDateEnvoiRequest();
            request.Body = new Lanlavik.Messaging.setDateEnvoiRequestBody { strIdent = strIdent, strPwd = strPwd, intIdMailing = intIdMailing, dteEnvoi = dteEnvoi };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).setDateEnvoi(request).Body.setDateEnvoiResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.setInsertPapierResponse Lanlavik.Messaging.IsafilNet_V2Soap.setInsertPapier(Lanlavik.Messaging.setInsertPapierRequest request)
        {
            return base.Channel.setInsertPapier(request);
        }
        public int setInsertPapier(string strIdent, string strPwd, int intIdMailing, string sRefInsert, string sRefPrestation, string sCustomRef)
        {
            Lanlavik.Messaging.setInsertPapierRequest request = new Lanlavik.Messaging.setInsertPapierRequest();
            request.Body = new Lanlavik.Messaging.setInsertPapierRequestBody { strIdent = strIdent, strPwd = strPwd, intIdMailing = intIdMailing, sRefInsert = sRefInsert, sRefPrestation = sRefPrestation, sCustomRef = sCustomRef };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).setInsertPapier(request).Body.setInsertPapierResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.LanceEnvoiResponse Lanlavik.Messaging.IsafilNet_V2Soap.LanceEnvoi(Lanlavik.Messaging.LanceEnvoiRequest request)
        {
            return base.Channel.LanceEnvoi(request);
        }
        public int LanceEnvoi(string strIdent, string strPwd, int intIdMailing, string strDesacF, string strDesacI, string strDesacL, string strDesacS)
        {
            Lanlavik.Messaging.LanceEnvoiRequest request = new Lanlavik.Messaging.LanceEnvoiRequest();
            request.Body = new Lanlavik.Messaging.LanceEnvoiRequestBody { strIdent = strIdent, strPwd = strPwd, intIdMailing = intIdMailing, strDesacF = strDesacF, strDesacI = strDesacI, strDesacL = strDesacL, strDesacS = strDesacS };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).LanceEnvoi(request).Body.LanceEnvoiResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.AnnuleEnvoiResponse Lanlavik.Messaging.IsafilNet_V2Soap.AnnuleEnvoi(Lanlavik.Messaging.AnnuleEnvoiRequest request)
        {
            return base.Channel.AnnuleEnvoi(request);
        }
        public int AnnuleEnvoi(string strIdent, string strPwd, int intIdMailing)
        {
            Lanlavik.Messaging.AnnuleEnvoiRequest request = new Lanlavik.Messaging.AnnuleEnvoiRequest();
            request.Body = new Lanlavik.Messaging.AnnuleEnvoiRequestBody { strIdent = strIdent, strPwd = strPwd, intIdMailing = intIdMailing };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).AnnuleEnvoi(request).Body.AnnuleEnvoiResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.ExecEnvoiResponse Lanlavik.Messaging.IsafilNet_V2Soap.ExecEnvoi(Lanlavik.Messaging.ExecEnvoiRequest request)
        {
            return base.Channel.ExecEnvoi(request);
        }
        public int ExecEnvoi(string strIdent, string strPwd, int intIdMailing, string strDesacF, string strDesacI, string strDesacL, string strDesacS)
        {
            Lanlavik.Messaging.ExecEnvoiRequest request = new Lanlavik.Messaging.ExecEnvoiRequest();
            request.Body = new Lanlavik.Messaging.ExecEnvoiRequestBody { strIdent = strIdent, strPwd = strPwd, intIdMailing = intIdMailing, strDesacF = strDesacF, strDesacI = strDesacI, strDesacL = strDesacL, strDesacS = strDesacS };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).ExecEnvoi(request).Body.ExecEnvoiResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.RelanceEnvoiResponse Lanlavik.Messaging.IsafilNet_V2Soap.RelanceEnvoi(Lanlavik.Messaging.RelanceEnvoiRequest request)
        {
            return base.Channel.RelanceEnvoi(request);
        }
        public int RelanceEnvoi(string strIdent, string strPwd, int intIdMailing)
        {
            Lanlavik.Messaging.RelanceEnvoiRequest request = new Lanlavik.Messaging.RelanceEnvoiRequest();
            request.Body = new Lanlavik.Messaging.RelanceEnvoiRequestBody { strIdent = strIdent, strPwd = strPwd, intIdMailing = intIdMailing };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).RelanceEnvoi(request).Body.RelanceEnvoiResult;
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Lanlavik.Messaging.TestFonctionnementResponse Lanlavik.Messaging.IsafilNet_V2Soap.TestFonctionnement(Lanlavik.Messaging.TestFonctionnementRequest request)
        {
            return base.Channel.TestFonctionnement(request);
        }
        public int TestFonctionnement(string strIdent, string strPwd)
        {
            Lanlavik.Messaging.TestFonctionnementRequest request = new Lanlavik.Messaging.TestFonctionnementRequest();
            request.Body = new Lanlavik.Messaging.TestFonctionnementRequestBody { strIdent = strIdent, strPwd = strPwd };
            return ((Lanlavik.Messaging.IsafilNet_V2Soap)this).TestFonctionnement(request).Body.TestFonctionnementResult;
        }
    }
}
