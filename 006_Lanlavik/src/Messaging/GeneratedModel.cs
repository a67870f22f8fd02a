namespace Lanlavik.Messaging {
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class GetEnvFromMailingResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string GetEnvFromMailingResult;
        
        public GetEnvFromMailingResponseBody() {
        }
        
        public GetEnvFromMailingResponseBody(string GetEnvFromMailingResult) {
            this.GetEnvFromMailingResult = GetEnvFromMailingResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class GetListOfAcountsRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strIdent;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string strPwd;
        
        public GetListOfAcountsRequestBody() {
        }
        
        public GetListOfAcountsRequestBody(string strIdent, string strPwd) {
            this.strIdent = strIdent;
            this.strPwd = strPwd;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class GetListOfAcountsResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string GetListOfAcountsResult;
        
        public GetListOfAcountsResponseBody() {
        }
        
        public GetListOfAcountsResponseBody(string GetListOfAcountsResult) {
            this.GetListOfAcountsResult = GetListOfAcountsResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class CsvToXmlRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strIdent;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string strPwd;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public int intIdAnnu;
        
        public CsvToXmlRequestBody() {
        }
        
        public CsvToXmlRequestBody(string strIdent, string strPwd, int intIdAnnu) {
            this.strIdent = strIdent;
            this.strPwd = strPwd;
            this.intIdAnnu = intIdAnnu;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class CsvToXmlResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public int CsvToXmlResult;
        
        public CsvToXmlResponseBody() {
        }
        
        public CsvToXmlResponseBody(int CsvToXmlResult) {
            this.CsvToXmlResult = CsvToXmlResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class Asp2HtmRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strAdressePage;
        
        public Asp2HtmRequestBody() {
        }
        
        public Asp2HtmRequestBody(string strAdressePage) {
            this.strAdressePage = strAdressePage;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class Asp2HtmResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string Asp2HtmResult;
        
        public Asp2HtmResponseBody() {
        }
        
        public Asp2HtmResponseBody(string Asp2HtmResult) {
            this.Asp2HtmResult = Asp2HtmResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class RechercheDestiRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strIdent;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string strPwd;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string sCriteres;
        
        public RechercheDestiRequestBody() {
        }
        
        public RechercheDestiRequestBody(string strIdent, string strPwd, string sCriteres) {
            this.strIdent = strIdent;
            this.strPwd = strPwd;
            this.sCriteres = sCriteres;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class RechercheDestiResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string RechercheDestiResult;
        
        public RechercheDestiResponseBody() {
        }
        
        public RechercheDestiResponseBody(string RechercheDestiResult) {
            this.RechercheDestiResult = RechercheDestiResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class GetUrlOfDocRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strIdent;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string strPwd;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public int iIdDoc;
        
        public GetUrlOfDocRequestBody() {
        }
        
        public GetUrlOfDocRequestBody(string strIdent, string strPwd, int iIdDoc) {
            this.strIdent = strIdent;
            this.strPwd = strPwd;
            this.iIdDoc = iIdDoc;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class GetUrlOfDocResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string GetUrlOfDocResult;
        
        public GetUrlOfDocResponseBody() {
        }
        
        public GetUrlOfDocResponseBody(string GetUrlOfDocResult) {
            this.GetUrlOfDocResult = GetUrlOfDocResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class getLogoRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strIdent;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string strPwd;
        
        public getLogoRequestBody() {
        }
        
        public getLogoRequestBody(string strIdent, string strPwd) {
            this.strIdent = strIdent;
            this.strPwd = strPwd;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class getLogoResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string getLogoResult;
        
        public getLogoResponseBody() {
        }
        
        public getLogoResponseBody(string getLogoResult) {
            this.getLogoResult = getLogoResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class getBannerRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strIdent;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string strPwd;
        
        public getBannerRequestBody() {
        }
        
        public getBannerRequestBody(string strIdent, string strPwd) {
            this.strIdent = strIdent;
            this.strPwd = strPwd;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class getBannerResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string getBannerResult;
        
        public getBannerResponseBody() {
        }
        
        public getBannerResponseBody(string getBannerResult) {
            this.getBannerResult = getBannerResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class CreeGroupeRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strIdent;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string strPwd;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string strNom;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public long lngDep;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=4)]
        public bool bolEcrase;
        
        public CreeGroupeRequestBody() {
        }
        
        public CreeGroupeRequestBody(string strIdent, string strPwd, string strNom, long lngDep, bool bolEcrase) {
            this.strIdent = strIdent;
            this.strPwd = strPwd;
            this.strNom = strNom;
            this.lngDep = lngDep;
            this.bolEcrase = bolEcrase;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class CreeGroupeResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public int CreeGroupeResult;
        
        public CreeGroupeResponseBody() {
        }
        
        public CreeGroupeResponseBody(int CreeGroupeResult) {
            this.CreeGroupeResult = CreeGroupeResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class VideGroupeRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strIdent;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string strPwd;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public long lngIdGrp;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public bool bolDelete;
        
        public VideGroupeRequestBody() {
        }
        
        public VideGroupeRequestBody(string strIdent, string strPwd, long lngIdGrp, bool bolDelete) {
            this.strIdent = strIdent;
            this.strPwd = strPwd;
            this.lngIdGrp = lngIdGrp;
            this.bolDelete = bolDelete;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class VideGroupeResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public int VideGroupeResult;
        
        public VideGroupeResponseBody() {
        }
        
        public VideGroupeResponseBody(int VideGroupeResult) {
            this.VideGroupeResult = VideGroupeResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class ImportXmlExpressRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strIdent;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string strPwd;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public int intIdGroupe;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public byte[] xmlContenu;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=4)]
        public bool bolEcrase;
        
        public ImportXmlExpressRequestBody() {
        }
        
        public ImportXmlExpressRequestBody(string strIdent, string strPwd, int intIdGroupe, byte[] xmlContenu, bool bolEcrase) {
            this.strIdent = strIdent;
            this.strPwd = strPwd;
            this.intIdGroupe = intIdGroupe;
            this.xmlContenu = xmlContenu;
            this.bolEcrase = bolEcrase;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class ImportXmlExpressResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public int ImportXmlExpressResult;
        
        public ImportXmlExpressResponseBody() {
        }
        
        public ImportXmlExpressResponseBody(int ImportXmlExpressResult) {
            this.ImportXmlExpressResult = ImportXmlExpressResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class ImportXmlRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strIdent;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string strPwd;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public int intIdGroupe;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public int intIdAnnu;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=4)]
        public bool bolEcrase;
        
        public ImportXmlRequestBody() {
        }
        
        public ImportXmlRequestBody(string strIdent, string strPwd, int intIdGroupe, int intIdAnnu, bool bolEcrase) {
            this.strIdent = strIdent;
            this.strPwd = strPwd;
            this.intIdGroupe = intIdGroupe;
            this.intIdAnnu = intIdAnnu;
            this.bolEcrase = bolEcrase;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class ImportXmlResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public int ImportXmlResult;
        
        public ImportXmlResponseBody() {
        }
        
        public ImportXmlResponseBody(int ImportXmlResult) {
            this.ImportXmlResult = ImportXmlResult;
        }
    }
}
