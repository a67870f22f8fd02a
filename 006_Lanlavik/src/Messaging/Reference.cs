namespace Lanlavik.Messaging {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.mailing-provider.example/")]
    public class SupprDocRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strIdent;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string strPwd;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public int iIdDoc;
        
        public SupprDocRequestBody() {
        }
        
        public SupprDocRequestBody(string strIdent, string strPwd, int iIdDoc) {
            this.strIdent = strIdent;
            this.strPwd = strPwd;
            this.iIdDoc = iIdDoc;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.mailing-provider.example/")]
    public class SupprDocResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public int SupprDocResult;
        
        public SupprDocResponseBody() {
        }
        
        public SupprDocResponseBody(int SupprDocResult) {
            this.SupprDocResult = SupprDocResult;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.mailing-provider.example/")]
    public class SupprAnnuRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strIdent;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string strPwd;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public int iIdAnnu;
        
        public SupprAnnuRequestBody() {
        }
        
        public SupprAnnuRequestBody(string strIdent, string strPwd, int iIdAnnu) {
            this.strIdent = strIdent;
            this.strPwd = strPwd;
            this.iIdAnnu = iIdAnnu;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.mailing-provider.example/")]
    public class SupprAnnuResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public int SupprAnnuResult;
        
        public SupprAnnuResponseBody() {
        }
        
        public SupprAnnuResponseBody(int SupprAnnuResult) {
            this.SupprAnnuResult = SupprAnnuResult;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.mailing-provider.example/")]
    public class GetAnnuRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strIdent;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string strPwd;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public int iIdAnnu;
        
        public GetAnnuRequestBody() {
        }
        
        public GetAnnuRequestBody(string strIdent, string strPwd, int iIdAnnu) {
            this.strIdent = strIdent;
            this.strPwd = strPwd;
            this.iIdAnnu = iIdAnnu;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.mailing-provider.example/")]
    public class GetAnnuResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string GetAnnuResult;
        
        public GetAnnuResponseBody() {
        }
        
        public GetAnnuResponseBody(string GetAnnuResult) {
            this.GetAnnuResult = GetAnnuResult;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.mailing-provider.example/")]
    public class InitEnvoiRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strIdent;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string strPwd;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public int intIdGroupe;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public int intPFax;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=4)]
        public int intPInet;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=5)]
        public int intPLet;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=6)]
        public int intPSms;
        
        public InitEnvoiRequestBody() {
        }
        
        public InitEnvoiRequestBody(string strIdent, string strPwd, int intIdGroupe, int intPFax, int intPInet, int intPLet, int intPSms) {
            this.strIdent = strIdent;
            this.strPwd = strPwd;
            this.intIdGroupe = intIdGroupe;
            this.intPFax = intPFax;
            this.intPInet = intPInet;
            this.intPLet = intPLet;
            this.intPSms = intPSms;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.mailing-provider.example/")]
    public class InitEnvoiResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public int InitEnvoiResult;
        
        public InitEnvoiResponseBody() {
        }
        
        public InitEnvoiResponseBody(int InitEnvoiResult) {
            this.InitEnvoiResult = InitEnvoiResult;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.mailing-provider.example/")]
    public class InitEnvoiMonoRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strIdent;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string strPwd;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public int intIdGroupe;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public int intPFax;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=4)]
        public int intPInet;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=5)]
        public int intPLet;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=6)]
        public int intPSms;
        
        public InitEnvoiMonoRequestBody() {
        }
        
        public InitEnvoiMonoRequestBody(string strIdent, string strPwd, int intIdGroupe, int intPFax, int intPInet, int intPLet, int intPSms) {
            this.strIdent = strIdent;
            this.strPwd = strPwd;
            this.intIdGroupe = intIdGroupe;
            this.intPFax = intPFax;
            this.intPInet = intPInet;
            this.intPLet = intPLet;
            this.intPSms = intPSms;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.mailing-provider.example/")]
    public class InitEnvoiMonoResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public int InitEnvoiMonoResult;
        
        public InitEnvoiMonoResponseBody() {
        }
        
        public InitEnvoiMonoResponseBody(int InitEnvoiMonoResult) {
            this.InitEnvoiMonoResult = InitEnvoiMonoResult;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.mailing-provider.example/")]
    public class InitEnvoiMonoWithExpRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strIdent;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string strPwd;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public int intIdGroupe;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public int intPFax;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=4)]
        public int intPInet;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=5)]
        public int intPLet;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=6)]
        public int intPSms;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=7)]
        public string sNomExp;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=8)]
        public string sAdrExp;
        
        public InitEnvoiMonoWithExpRequestBody() {
        }
        
        public InitEnvoiMonoWithExpRequestBody(string strIdent, string strPwd, int intIdGroupe, int intPFax, int intPInet, int intPLet, int intPSms, string sNomExp, string sAdrExp) {
            this.strIdent = strIdent;
            this.strPwd = strPwd;
            this.intIdGroupe = intIdGroupe;
            this.intPFax = intPFax;
            this.intPInet = intPInet;
            this.intPLet = intPLet;
            this.intPSms = intPSms;
            this.sNomExp = sNomExp;
            this.sAdrExp = sAdrExp;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.mailing-provider.example/")]
    public class InitEnvoiMonoWithExpResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public int InitEnvoiMonoWithExpResult;
        
        public InitEnvoiMonoWithExpResponseBody() {
        }
        
        public InitEnvoiMonoWithExpResponseBody(int InitEnvoiMonoWithExpResult) {
            this.InitEnvoiMonoWithExpResult = InitEnvoiMonoWithExpResult;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.mailing-provider.example/")]
    public class AddGroupsToMailingRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strIdent;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string strPwd;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public int intIdGroupe;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public int iMlg;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=4)]
        public int intPFax;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=5)]
        public int intPInet;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=6)]
        public int intPLet;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=7)]
        public int intPSms;
        
        public AddGroupsToMailingRequestBody() {
        }
        
        public AddGroupsToMailingRequestBody(string strIdent, string strPwd, int intIdGroupe, int iMlg, int intPFax, int intPInet, int intPLet, int intPSms) {
            this.strIdent = strIdent;
            this.strPwd = strPwd;
            this.intIdGroupe = intIdGroupe;
            this.iMlg = iMlg;
            this.intPFax = intPFax;
            this.intPInet = intPInet;
            this.intPLet = intPLet;
            this.intPSms = intPSms;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.mailing-provider.example/")]
    public class AddGroupsToMailingResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public int AddGroupsToMailingResult;
        
        public AddGroupsToMailingResponseBody() {
        }
        
        public AddGroupsToMailingResponseBody(int AddGroupsToMailingResult) {
            this.AddGroupsToMailingResult = AddGroupsToMailingResult;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.mailing-provider.example/")]
    public class setDocsRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strIdent;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string strPwd;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public int intIdMailing;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public int intDocF;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=4)]
        public int intDocI;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=5)]
        public int intDocL;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=6)]
        public string strMailObj;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=7)]
        public string strMailTxt;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=8)]
        public string strSms;
        
        public setDocsRequestBody() {
        }
        
        public setDocsRequestBody(string strIdent, string strPwd, int intIdMailing, int intDocF, int intDocI, int intDocL, string strMailObj, string strMailTxt, string strSms) {
            this.strIdent = strIdent;
            this.strPwd = strPwd;
            this.intIdMailing = intIdMailing;
            this.intDocF = intDocF;
            this.intDocI = intDocI;
            this.intDocL = intDocL;
            this.strMailObj = strMailObj;
            this.strMailTxt = strMailTxt;
            this.strSms = strSms;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.mailing-provider.example/")]
    public class setDocsResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public int setDocsResult;
        
        public setDocsResponseBody() {
        }
        
        public setDocsResponseBody(int setDocsResult) {
            this.setDocsResult = setDocsResult;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.mailing-provider.example/")]
    public class setDocsNotRemoveRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strIdent;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string strPwd;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public int intIdMailing;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public int intDocF;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=4)]
        public int intDocI;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=5)]
        public int intDocL;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=6)]
        public string strMailObj;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=7)]
        public string strMailTxt;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=8)]
        public string strSms;
        
        public setDocsNotRemoveRequestBody() {
        }
        
        public setDocsNotRemoveRequestBody(string strIdent, string strPwd, int intIdMailing, int intDocF, int intDocI, int intDocL, string strMailObj, string strMailTxt, string strSms) {
            this.strIdent = strIdent;
            this.strPwd = strPwd;
            this.intIdMailing = intIdMailing;
            this.intDocF = intDocF;
            this.intDocI = intDocI;
            this.intDocL = intDocL;
            this.strMailObj = strMailObj;
            this.strMailTxt = strMailTxt;
            this.strSms = strSms;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.mailing-provider.example/")]
    public class setDocsNotRemoveResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public int setDocsNotRemoveResult;
        
        public setDocsNotRemoveResponseBody() {
        }
        
        public setDocsNotRemoveResponseBody(int setDocsNotRemoveResult) {
            this.setDocsNotRemoveResult = setDocsNotRemoveResult;
        }
    }
}
