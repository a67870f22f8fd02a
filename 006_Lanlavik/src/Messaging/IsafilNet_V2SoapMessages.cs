// The message contracts of the IsafilNet_V2Soap operations: each carries its body unwrapped, as element <operation>
// (request) or <operation>Response (response) of the service namespace.
namespace Lanlavik.Messaging {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class IdentificationRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="Identification", Namespace="http://services.example/", Order=0)]
        public IdentificationRequestBody Body;

        public IdentificationRequest() {
        }

        public IdentificationRequest(IdentificationRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class IdentificationResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="IdentificationResponse", Namespace="http://services.example/", Order=0)]
        public IdentificationResponseBody Body;

        public IdentificationResponse() {
        }

        public IdentificationResponse(IdentificationResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetCoorRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetCoor", Namespace="http://services.example/", Order=0)]
        public GetCoorRequestBody Body;

        public GetCoorRequest() {
        }

        public GetCoorRequest(GetCoorRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetCoorResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetCoorResponse", Namespace="http://services.example/", Order=0)]
        public GetCoorResponseBody Body;

        public GetCoorResponse() {
        }

        public GetCoorResponse(GetCoorResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetNomGroupeRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetNomGroupe", Namespace="http://services.example/", Order=0)]
        public GetNomGroupeRequestBody Body;

        public GetNomGroupeRequest() {
        }

        public GetNomGroupeRequest(GetNomGroupeRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetNomGroupeResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetNomGroupeResponse", Namespace="http://services.example/", Order=0)]
        public GetNomGroupeResponseBody Body;

        public GetNomGroupeResponse() {
        }

        public GetNomGroupeResponse(GetNomGroupeResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetNomGroupeRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetNomGroupe", Namespace="http://services.example/", Order=0)]
        public SetNomGroupeRequestBody Body;

        public SetNomGroupeRequest() {
        }

        public SetNomGroupeRequest(SetNomGroupeRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetNomGroupeResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetNomGroupeResponse", Namespace="http://services.example/", Order=0)]
        public SetNomGroupeResponseBody Body;

        public SetNomGroupeResponse() {
        }

        public SetNomGroupeResponse(SetNomGroupeResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ListeElementRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="ListeElement", Namespace="http://services.example/", Order=0)]
        public ListeElementRequestBody Body;

        public ListeElementRequest() {
        }

        public ListeElementRequest(ListeElementRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ListeElementResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="ListeElementResponse", Namespace="http://services.example/", Order=0)]
        public ListeElementResponseBody Body;

        public ListeElementResponse() {
        }

        public ListeElementResponse(ListeElementResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ListeElementSortedRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="ListeElementSorted", Namespace="http://services.example/", Order=0)]
        public ListeElementSortedRequestBody Body;

        public ListeElementSortedRequest() {
        }

        public ListeElementSortedRequest(ListeElementSortedRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ListeElementSortedResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="ListeElementSortedResponse", Namespace="http://services.example/", Order=0)]
        public ListeElementSortedResponseBody Body;

        public ListeElementSortedResponse() {
        }

        public ListeElementSortedResponse(ListeElementSortedResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetListOfGroupsRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetListOfGroups", Namespace="http://services.example/", Order=0)]
        public GetListOfGroupsRequestBody Body;

        public GetListOfGroupsRequest() {
        }

        public GetListOfGroupsRequest(GetListOfGroupsRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetListOfGroupsResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetListOfGroupsResponse", Namespace="http://services.example/", Order=0)]
        public GetListOfGroupsResponseBody Body;

        public GetListOfGroupsResponse() {
        }

        public GetListOfGroupsResponse(GetListOfGroupsResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetListOfDocsRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetListOfDocs", Namespace="http://services.example/", Order=0)]
        public GetListOfDocsRequestBody Body;

        public GetListOfDocsRequest() {
        }

        public GetListOfDocsRequest(GetListOfDocsRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetListOfDocsResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetListOfDocsResponse", Namespace="http://services.example/", Order=0)]
        public GetListOfDocsResponseBody Body;

        public GetListOfDocsResponse() {
        }

        public GetListOfDocsResponse(GetListOfDocsResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetListOfAnnuRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetListOfAnnu", Namespace="http://services.example/", Order=0)]
        public GetListOfAnnuRequestBody Body;

        public GetListOfAnnuRequest() {
        }

        public GetListOfAnnuRequest(GetListOfAnnuRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetListOfAnnuResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetListOfAnnuResponse", Namespace="http://services.example/", Order=0)]
        public GetListOfAnnuResponseBody Body;

        public GetListOfAnnuResponse() {
        }

        public GetListOfAnnuResponse(GetListOfAnnuResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetListOfDestiSortedRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetListOfDestiSorted", Namespace="http://services.example/", Order=0)]
        public GetListOfDestiSortedRequestBody Body;

        public GetListOfDestiSortedRequest() {
        }

        public GetListOfDestiSortedRequest(GetListOfDestiSortedRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetListOfDestiSortedResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetListOfDestiSortedResponse", Namespace="http://services.example/", Order=0)]
        public GetListOfDestiSortedResponseBody Body;

        public GetListOfDestiSortedResponse() {
        }

        public GetListOfDestiSortedResponse(GetListOfDestiSortedResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetListOfDestiRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetListOfDesti", Namespace="http://services.example/", Order=0)]
        public GetListOfDestiRequestBody Body;

        public GetListOfDestiRequest() {
        }

        public GetListOfDestiRequest(GetListOfDestiRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetListOfDestiResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetListOfDestiResponse", Namespace="http://services.example/", Order=0)]
        public GetListOfDestiResponseBody Body;

        public GetListOfDestiResponse() {
        }

        public GetListOfDestiResponse(GetListOfDestiResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetListOfMailingDestiRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetListOfMailingDesti", Namespace="http://services.example/", Order=0)]
        public GetListOfMailingDestiRequestBody Body;

        public GetListOfMailingDestiRequest() {
        }

        public GetListOfMailingDestiRequest(GetListOfMailingDestiRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetListOfMailingDestiResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetListOfMailingDestiResponse", Namespace="http://services.example/", Order=0)]
        public GetListOfMailingDestiResponseBody Body;

        public GetListOfMailingDestiResponse() {
        }

        public GetListOfMailingDestiResponse(GetListOfMailingDestiResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetMailingBilanRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetMailingBilan", Namespace="http://services.example/", Order=0)]
        public GetMailingBilanRequestBody Body;

        public GetMailingBilanRequest() {
        }

        public GetMailingBilanRequest(GetMailingBilanRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetMailingBilanResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetMailingBilanResponse", Namespace="http://services.example/", Order=0)]
        public GetMailingBilanResponseBody Body;

        public GetMailingBilanResponse() {
        }

        public GetMailingBilanResponse(GetMailingBilanResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetListOfMailingsRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetListOfMailings", Namespace="http://services.example/", Order=0)]
        public GetListOfMailingsRequestBody Body;

        public GetListOfMailingsRequest() {
        }

        public GetListOfMailingsRequest(GetListOfMailingsRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetListOfMailingsResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetListOfMailingsResponse", Namespace="http://services.example/", Order=0)]
        public GetListOfMailingsResponseBody Body;

        public GetListOfMailingsResponse() {
        }

        public GetListOfMailingsResponse(GetListOfMailingsResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetEnvFromMailingRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetEnvFromMailing", Namespace="http://services.example/", Order=0)]
        public GetEnvFromMailingRequestBody Body;

        public GetEnvFromMailingRequest() {
        }

        public GetEnvFromMailingRequest(GetEnvFromMailingRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetEnvFromMailingResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetEnvFromMailingResponse", Namespace="http://services.example/", Order=0)]
        public GetEnvFromMailingResponseBody Body;

        public GetEnvFromMailingResponse() {
        }

        public GetEnvFromMailingResponse(GetEnvFromMailingResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetListOfAcountsRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetListOfAcounts", Namespace="http://services.example/", Order=0)]
        public GetListOfAcountsRequestBody Body;

        public GetListOfAcountsRequest() {
        }

        public GetListOfAcountsRequest(GetListOfAcountsRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetListOfAcountsResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetListOfAcountsResponse", Namespace="http://services.example/", Order=0)]
        public GetListOfAcountsResponseBody Body;

        public GetListOfAcountsResponse() {
        }

        public GetListOfAcountsResponse(GetListOfAcountsResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CsvToXmlRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="CsvToXml", Namespace="http://services.example/", Order=0)]
        public CsvToXmlRequestBody Body;

        public CsvToXmlRequest() {
        }

        public CsvToXmlRequest(CsvToXmlRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CsvToXmlResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="CsvToXmlResponse", Namespace="http://services.example/", Order=0)]
        public CsvToXmlResponseBody Body;

        public CsvToXmlResponse() {
        }

        public CsvToXmlResponse(CsvToXmlResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class Asp2HtmRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="Asp2Htm", Namespace="http://services.example/", Order=0)]
        public Asp2HtmRequestBody Body;

        public Asp2HtmRequest() {
        }

        public Asp2HtmRequest(Asp2HtmRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class Asp2HtmResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="Asp2HtmResponse", Namespace="http://services.example/", Order=0)]
        public Asp2HtmResponseBody Body;

        public Asp2HtmResponse() {
        }

        public Asp2HtmResponse(Asp2HtmResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class RechercheDestiRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="RechercheDesti", Namespace="http://services.example/", Order=0)]
        public RechercheDestiRequestBody Body;

        public RechercheDestiRequest() {
        }

        public RechercheDestiRequest(RechercheDestiRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class RechercheDestiResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="RechercheDestiResponse", Namespace="http://services.example/", Order=0)]
        public RechercheDestiResponseBody Body;

        public RechercheDestiResponse() {
        }

        public RechercheDestiResponse(RechercheDestiResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetUrlOfDocRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetUrlOfDoc", Namespace="http://services.example/", Order=0)]
        public GetUrlOfDocRequestBody Body;

        public GetUrlOfDocRequest() {
        }

        public GetUrlOfDocRequest(GetUrlOfDocRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetUrlOfDocResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetUrlOfDocResponse", Namespace="http://services.example/", Order=0)]
        public GetUrlOfDocResponseBody Body;

        public GetUrlOfDocResponse() {
        }

        public GetUrlOfDocResponse(GetUrlOfDocResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class getLogoRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="getLogo", Namespace="http://services.example/", Order=0)]
        public getLogoRequestBody Body;

        public getLogoRequest() {
        }

        public getLogoRequest(getLogoRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class getLogoResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="getLogoResponse", Namespace="http://services.example/", Order=0)]
        public getLogoResponseBody Body;

        public getLogoResponse() {
        }

        public getLogoResponse(getLogoResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class getBannerRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="getBanner", Namespace="http://services.example/", Order=0)]
        public getBannerRequestBody Body;

        public getBannerRequest() {
        }

        public getBannerRequest(getBannerRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class getBannerResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="getBannerResponse", Namespace="http://services.example/", Order=0)]
        public getBannerResponseBody Body;

        public getBannerResponse() {
        }

        public getBannerResponse(getBannerResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CreeGroupeRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="CreeGroupe", Namespace="http://services.example/", Order=0)]
        public CreeGroupeRequestBody Body;

        public CreeGroupeRequest() {
        }

        public CreeGroupeRequest(CreeGroupeRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CreeGroupeResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="CreeGroupeResponse", Namespace="http://services.example/", Order=0)]
        public CreeGroupeResponseBody Body;

        public CreeGroupeResponse() {
        }

        public CreeGroupeResponse(CreeGroupeResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class VideGroupeRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="VideGroupe", Namespace="http://services.example/", Order=0)]
        public VideGroupeRequestBody Body;

        public VideGroupeRequest() {
        }

        public VideGroupeRequest(VideGroupeRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class VideGroupeResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="VideGroupeResponse", Namespace="http://services.example/", Order=0)]
        public VideGroupeResponseBody Body;

        public VideGroupeResponse() {
        }

        public VideGroupeResponse(VideGroupeResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ImportXmlExpressRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="ImportXmlExpress", Namespace="http://services.example/", Order=0)]
        public ImportXmlExpressRequestBody Body;

        public ImportXmlExpressRequest() {
        }

        public ImportXmlExpressRequest(ImportXmlExpressRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ImportXmlExpressResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="ImportXmlExpressResponse", Namespace="http://services.example/", Order=0)]
        public ImportXmlExpressResponseBody Body;

        public ImportXmlExpressResponse() {
        }

        public ImportXmlExpressResponse(ImportXmlExpressResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ImportXmlRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="ImportXml", Namespace="http://services.example/", Order=0)]
        public ImportXmlRequestBody Body;

        public ImportXmlRequest() {
        }

        public ImportXmlRequest(ImportXmlRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ImportXmlResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="ImportXmlResponse", Namespace="http://services.example/", Order=0)]
        public ImportXmlResponseBody Body;

        public ImportXmlResponse() {
        }

        public ImportXmlResponse(ImportXmlResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CreeDestiRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="CreeDesti", Namespace="http://services.example/", Order=0)]
        public CreeDestiRequestBody Body;

        public CreeDestiRequest() {
        }

        public CreeDestiRequest(CreeDestiRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CreeDestiResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="CreeDestiResponse", Namespace="http://services.example/", Order=0)]
        public CreeDestiResponseBody Body;

        public CreeDestiResponse() {
        }

        public CreeDestiResponse(CreeDestiResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SupprDestiMailingRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="SupprDestiMailing", Namespace="http://services.example/", Order=0)]
        public SupprDestiMailingRequestBody Body;

        public SupprDestiMailingRequest() {
        }

        public SupprDestiMailingRequest(SupprDestiMailingRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SupprDestiMailingResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="SupprDestiMailingResponse", Namespace="http://services.example/", Order=0)]
        public SupprDestiMailingResponseBody Body;

        public SupprDestiMailingResponse() {
        }

        public SupprDestiMailingResponse(SupprDestiMailingResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SupprDestiRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="SupprDesti", Namespace="http://services.example/", Order=0)]
        public SupprDestiRequestBody Body;

        public SupprDestiRequest() {
        }

        public SupprDestiRequest(SupprDestiRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SupprDestiResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="SupprDestiResponse", Namespace="http://services.example/", Order=0)]
        public SupprDestiResponseBody Body;

        public SupprDestiResponse() {
        }

        public SupprDestiResponse(SupprDestiResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class StockeDocLocalRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="StockeDocLocal", Namespace="http://services.example/", Order=0)]
        public StockeDocLocalRequestBody Body;

        public StockeDocLocalRequest() {
        }

        public StockeDocLocalRequest(StockeDocLocalRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class StockeDocLocalResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="StockeDocLocalResponse", Namespace="http://services.example/", Order=0)]
        public StockeDocLocalResponseBody Body;

        public StockeDocLocalResponse() {
        }

        public StockeDocLocalResponse(StockeDocLocalResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class StockeDocFtpRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="StockeDocFtp", Namespace="http://services.example/", Order=0)]
        public StockeDocFtpRequestBody Body;

        public StockeDocFtpRequest() {
        }

        public StockeDocFtpRequest(StockeDocFtpRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class StockeDocFtpResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="StockeDocFtpResponse", Namespace="http://services.example/", Order=0)]
        public StockeDocFtpResponseBody Body;

        public StockeDocFtpResponse() {
        }

        public StockeDocFtpResponse(StockeDocFtpResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class StockeDocRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="StockeDoc", Namespace="http://services.example/", Order=0)]
        public StockeDocRequestBody Body;

        public StockeDocRequest() {
        }

        public StockeDocRequest(StockeDocRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class StockeDocResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="StockeDocResponse", Namespace="http://services.example/", Order=0)]
        public StockeDocResponseBody Body;

        public StockeDocResponse() {
        }

        public StockeDocResponse(StockeDocResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class StockeAnnuRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="StockeAnnu", Namespace="http://services.example/", Order=0)]
        public StockeAnnuRequestBody Body;

        public StockeAnnuRequest() {
        }

        public StockeAnnuRequest(StockeAnnuRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class StockeAnnuResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="StockeAnnuResponse", Namespace="http://services.example/", Order=0)]
        public StockeAnnuResponseBody Body;

        public StockeAnnuResponse() {
        }

        public StockeAnnuResponse(StockeAnnuResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ConversionPdfGetUrlRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="ConversionPdfGetUrl", Namespace="http://services.example/", Order=0)]
        public ConversionPdfGetUrlRequestBody Body;

        public ConversionPdfGetUrlRequest() {
        }

        public ConversionPdfGetUrlRequest(ConversionPdfGetUrlRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ConversionPdfGetUrlResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="ConversionPdfGetUrlResponse", Namespace="http://services.example/", Order=0)]
        public ConversionPdfGetUrlResponseBody Body;

        public ConversionPdfGetUrlResponse() {
        }

        public ConversionPdfGetUrlResponse(ConversionPdfGetUrlResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ConversionPDFRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="ConversionPDF", Namespace="http://services.example/", Order=0)]
        public ConversionPDFRequestBody Body;

        public ConversionPDFRequest() {
        }

        public ConversionPDFRequest(ConversionPDFRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ConversionPDFResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="ConversionPDFResponse", Namespace="http://services.example/", Order=0)]
        public ConversionPDFResponseBody Body;

        public ConversionPDFResponse() {
        }

        public ConversionPDFResponse(ConversionPDFResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SupprDocRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="SupprDoc", Namespace="http://services.example/", Order=0)]
        public SupprDocRequestBody Body;

        public SupprDocRequest() {
        }

        public SupprDocRequest(SupprDocRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SupprDocResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="SupprDocResponse", Namespace="http://services.example/", Order=0)]
        public SupprDocResponseBody Body;

        public SupprDocResponse() {
        }

        public SupprDocResponse(SupprDocResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SupprAnnuRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="SupprAnnu", Namespace="http://services.example/", Order=0)]
        public SupprAnnuRequestBody Body;

        public SupprAnnuRequest() {
        }

        public SupprAnnuRequest(SupprAnnuRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SupprAnnuResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="SupprAnnuResponse", Namespace="http://services.example/", Order=0)]
        public SupprAnnuResponseBody Body;

        public SupprAnnuResponse() {
        }

        public SupprAnnuResponse(SupprAnnuResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAnnuRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAnnu", Namespace="http://services.example/", Order=0)]
        public GetAnnuRequestBody Body;

        public GetAnnuRequest() {
        }

        public GetAnnuRequest(GetAnnuRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAnnuResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAnnuResponse", Namespace="http://services.example/", Order=0)]
        public GetAnnuResponseBody Body;

        public GetAnnuResponse() {
        }

        public GetAnnuResponse(GetAnnuResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class InitEnvoiRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="InitEnvoi", Namespace="http://services.example/", Order=0)]
        public InitEnvoiRequestBody Body;

        public InitEnvoiRequest() {
        }

        public InitEnvoiRequest(InitEnvoiRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class InitEnvoiResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="InitEnvoiResponse", Namespace="http://services.example/", Order=0)]
        public InitEnvoiResponseBody Body;

        public InitEnvoiResponse() {
        }

        public InitEnvoiResponse(InitEnvoiResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class InitEnvoiMonoRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="InitEnvoiMono", Namespace="http://services.example/", Order=0)]
        public InitEnvoiMonoRequestBody Body;

        public InitEnvoiMonoRequest() {
        }

        public InitEnvoiMonoRequest(InitEnvoiMonoRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class InitEnvoiMonoResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="InitEnvoiMonoResponse", Namespace="http://services.example/", Order=0)]
        public InitEnvoiMonoResponseBody Body;

        public InitEnvoiMonoResponse() {
        }

        public InitEnvoiMonoResponse(InitEnvoiMonoResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class InitEnvoiMonoWithExpRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="InitEnvoiMonoWithExp", Namespace="http://services.example/", Order=0)]
        public InitEnvoiMonoWithExpRequestBody Body;

        public InitEnvoiMonoWithExpRequest() {
        }

        public InitEnvoiMonoWithExpRequest(InitEnvoiMonoWithExpRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class InitEnvoiMonoWithExpResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="InitEnvoiMonoWithExpResponse", Namespace="http://services.example/", Order=0)]
        public InitEnvoiMonoWithExpResponseBody Body;

        public InitEnvoiMonoWithExpResponse() {
        }

        public InitEnvoiMonoWithExpResponse(InitEnvoiMonoWithExpResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class AddGroupsToMailingRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="AddGroupsToMailing", Namespace="http://services.example/", Order=0)]
        public AddGroupsToMailingRequestBody Body;

        public AddGroupsToMailingRequest() {
        }

        public AddGroupsToMailingRequest(AddGroupsToMailingRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class AddGroupsToMailingResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="AddGroupsToMailingResponse", Namespace="http://services.example/", Order=0)]
        public AddGroupsToMailingResponseBody Body;

        public AddGroupsToMailingResponse() {
        }

        public AddGroupsToMailingResponse(AddGroupsToMailingResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class setDocsRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="setDocs", Namespace="http://services.example/", Order=0)]
        public setDocsRequestBody Body;

        public setDocsRequest() {
        }

        public setDocsRequest(setDocsRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class setDocsResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="setDocsResponse", Namespace="http://services.example/", Order=0)]
        public setDocsResponseBody Body;

        public setDocsResponse() {
        }

        public setDocsResponse(setDocsResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class setDocsNotRemoveRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="setDocsNotRemove", Namespace="http://services.example/", Order=0)]
        public setDocsNotRemoveRequestBody Body;

        public setDocsNotRemoveRequest() {
        }

        public setDocsNotRemoveRequest(setDocsNotRemoveRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class setDocsNotRemoveResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="setDocsNotRemoveResponse", Namespace="http://services.example/", Order=0)]
        public setDocsNotRemoveResponseBody Body;

        public setDocsNotRemoveResponse() {
        }

        public setDocsNotRemoveResponse(setDocsNotRemoveResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class setLetOpsRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="setLetOps", Namespace="http://services.example/", Order=0)]
        public setLetOpsRequestBody Body;

        public setLetOpsRequest() {
        }

        public setLetOpsRequest(setLetOpsRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class setLetOpsResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="setLetOpsResponse", Namespace="http://services.example/", Order=0)]
        public setLetOpsResponseBody Body;

        public setLetOpsResponse() {
        }

        public setLetOpsResponse(setLetOpsResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class AddNewPageToPaperRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="AddNewPageToPaper", Namespace="http://services.example/", Order=0)]
        public AddNewPageToPaperRequestBody Body;

        public AddNewPageToPaperRequest() {
        }

        public AddNewPageToPaperRequest(AddNewPageToPaperRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class AddNewPageToPaperResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="AddNewPageToPaperResponse", Namespace="http://services.example/", Order=0)]
        public AddNewPageToPaperResponseBody Body;

        public AddNewPageToPaperResponse() {
        }

        public AddNewPageToPaperResponse(AddNewPageToPaperResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class setFaxOpsRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="setFaxOps", Namespace="http://services.example/", Order=0)]
        public setFaxOpsRequestBody Body;

        public setFaxOpsRequest() {
        }

        public setFaxOpsRequest(setFaxOpsRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class setFaxOpsResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="setFaxOpsResponse", Namespace="http://services.example/", Order=0)]
        public setFaxOpsResponseBody Body;

        public setFaxOpsResponse() {
        }

        public setFaxOpsResponse(setFaxOpsResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class setDateEnvoiRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="setDateEnvoi", Namespace="http://services.example/", Order=0)]
        public setDateEnvoiRequestBody Body;

        public setDateEnvoiRequest() {
        }

        public setDateEnvoiRequest(setDateEnvoiRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class setDateEnvoiResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="setDateEnvoiResponse", Namespace="http://services.example/", Order=0)]
        public setDateEnvoiResponseBody Body;

        public setDateEnvoiResponse() {
        }

        public setDateEnvoiResponse(setDateEnvoiResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class setInsertPapierRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="setInsertPapier", Namespace="http://services.example/", Order=0)]
        public setInsertPapierRequestBody Body;

        public setInsertPapierRequest() {
        }

        public setInsertPapierRequest(setInsertPapierRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class setInsertPapierResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="setInsertPapierResponse", Namespace="http://services.example/", Order=0)]
        public setInsertPapierResponseBody Body;

        public setInsertPapierResponse() {
        }

        public setInsertPapierResponse(setInsertPapierResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class LanceEnvoiRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="LanceEnvoi", Namespace="http://services.example/", Order=0)]
        public LanceEnvoiRequestBody Body;

        public LanceEnvoiRequest() {
        }

        public LanceEnvoiRequest(LanceEnvoiRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class LanceEnvoiResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="LanceEnvoiResponse", Namespace="http://services.example/", Order=0)]
        public LanceEnvoiResponseBody Body;

        public LanceEnvoiResponse() {
        }

        public LanceEnvoiResponse(LanceEnvoiResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class AnnuleEnvoiRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="AnnuleEnvoi", Namespace="http://services.example/", Order=0)]
        public AnnuleEnvoiRequestBody Body;

        public AnnuleEnvoiRequest() {
        }

        public AnnuleEnvoiRequest(AnnuleEnvoiRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class AnnuleEnvoiResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="AnnuleEnvoiResponse", Namespace="http://services.example/", Order=0)]
        public AnnuleEnvoiResponseBody Body;

        public AnnuleEnvoiResponse() {
        }

        public AnnuleEnvoiResponse(AnnuleEnvoiResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ExecEnvoiRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="ExecEnvoi", Namespace="http://services.example/", Order=0)]
        public ExecEnvoiRequestBody Body;

        public ExecEnvoiRequest() {
        }

        public ExecEnvoiRequest(ExecEnvoiRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ExecEnvoiResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="ExecEnvoiResponse", Namespace="http://services.example/", Order=0)]
        public ExecEnvoiResponseBody Body;

        public ExecEnvoiResponse() {
        }

        public ExecEnvoiResponse(ExecEnvoiResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class RelanceEnvoiRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="RelanceEnvoi", Namespace="http://services.example/", Order=0)]
        public RelanceEnvoiRequestBody Body;

        public RelanceEnvoiRequest() {
        }

        public RelanceEnvoiRequest(RelanceEnvoiRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class RelanceEnvoiResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="RelanceEnvoiResponse", Namespace="http://services.example/", Order=0)]
        public RelanceEnvoiResponseBody Body;

        public RelanceEnvoiResponse() {
        }

        public RelanceEnvoiResponse(RelanceEnvoiResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class TestFonctionnementRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="TestFonctionnement", Namespace="http://services.example/", Order=0)]
        public TestFonctionnementRequestBody Body;

        public TestFonctionnementRequest() {
        }

        public TestFonctionnementRequest(TestFonctionnementRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class TestFonctionnementResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="TestFonctionnementResponse", Namespace="http://services.example/", Order=0)]
        public TestFonctionnementResponseBody Body;

        public TestFonctionnementResponse() {
        }

        public TestFonctionnementResponse(TestFonctionnementResponseBody Body) {
            this.Body = Body;
        }
    }

}
