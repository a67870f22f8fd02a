// The bodies of the messages of the IsafilNet_V2Soap operations that the other body files lack, as the client fills them.
namespace Lanlavik.Messaging {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class SetNomGroupeResponseBody {

        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public int SetNomGroupeResult;

        public SetNomGroupeResponseBody() {
        }

        public SetNomGroupeResponseBody(int SetNomGroupeResult) {
            this.SetNomGroupeResult = SetNomGroupeResult;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class ListeElementRequestBody {

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strIdent;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string strPwd;

        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public int intTypeListe;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string strParams;

        public ListeElementRequestBody() {
        }

        public ListeElementRequestBody(string strIdent, string strPwd, int intTypeListe, string strParams) {
            this.strIdent = strIdent;
            this.strPwd = strPwd;
            this.intTypeListe = intTypeListe;
            this.strParams = strParams;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class ListeElementResponseBody {

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string ListeElementResult;

        public ListeElementResponseBody() {
        }

        public ListeElementResponseBody(string ListeElementResult) {
            this.ListeElementResult = ListeElementResult;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class ListeElementSortedRequestBody {

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strIdent;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string strPwd;

        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public int intTypeListe;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string strParams;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string order;

        public ListeElementSortedRequestBody() {
        }

        public ListeElementSortedRequestBody(string strIdent, string strPwd, int intTypeListe, string strParams, string order) {
            this.strIdent = strIdent;
            this.strPwd = strPwd;
            this.intTypeListe = intTypeListe;
            this.strParams = strParams;
            this.order = order;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class ListeElementSortedResponseBody {

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string ListeElementSortedResult;

        public ListeElementSortedResponseBody() {
        }

        public ListeElementSortedResponseBody(string ListeElementSortedResult) {
            this.ListeElementSortedResult = ListeElementSortedResult;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class GetListOfGroupsRequestBody {

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strIdent;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string strPwd;

        public GetListOfGroupsRequestBody() {
        }

        public GetListOfGroupsRequestBody(string strIdent, string strPwd) {
            this.strIdent = strIdent;
            this.strPwd = strPwd;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class GetListOfGroupsResponseBody {

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string GetListOfGroupsResult;

        public GetListOfGroupsResponseBody() {
        }

        public GetListOfGroupsResponseBody(string GetListOfGroupsResult) {
            this.GetListOfGroupsResult = GetListOfGroupsResult;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class GetListOfDocsRequestBody {

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strIdent;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string strPwd;

        public GetListOfDocsRequestBody() {
        }

        public GetListOfDocsRequestBody(string strIdent, string strPwd) {
            this.strIdent = strIdent;
            this.strPwd = strPwd;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class GetListOfDocsResponseBody {

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string GetListOfDocsResult;

        public GetListOfDocsResponseBody() {
        }

        public GetListOfDocsResponseBody(string GetListOfDocsResult) {
            this.GetListOfDocsResult = GetListOfDocsResult;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class GetListOfAnnuRequestBody {

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strIdent;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string strPwd;

        public GetListOfAnnuRequestBody() {
        }

        public GetListOfAnnuRequestBody(string strIdent, string strPwd) {
            this.strIdent = strIdent;
            this.strPwd = strPwd;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class GetListOfAnnuResponseBody {

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string GetListOfAnnuResult;

        public GetListOfAnnuResponseBody() {
        }

        public GetListOfAnnuResponseBody(string GetListOfAnnuResult) {
            this.GetListOfAnnuResult = GetListOfAnnuResult;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class GetListOfDestiSortedRequestBody {

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strIdent;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string strPwd;

        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public int intGrp;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string order;

        public GetListOfDestiSortedRequestBody() {
        }

        public GetListOfDestiSortedRequestBody(string strIdent, string strPwd, int intGrp, string order) {
            this.strIdent = strIdent;
            this.strPwd = strPwd;
            this.intGrp = intGrp;
            this.order = order;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class GetListOfDestiSortedResponseBody {

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string GetListOfDestiSortedResult;

        public GetListOfDestiSortedResponseBody() {
        }

        public GetListOfDestiSortedResponseBody(string GetListOfDestiSortedResult) {
            this.GetListOfDestiSortedResult = GetListOfDestiSortedResult;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class GetListOfDestiRequestBody {

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strIdent;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string strPwd;

        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public int intGrp;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string order;

        public GetListOfDestiRequestBody() {
        }

        public GetListOfDestiRequestBody(string strIdent, string strPwd, int intGrp, string order) {
            this.strIdent = strIdent;
            this.strPwd = strPwd;
            this.intGrp = intGrp;
            this.order = order;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class GetListOfDestiResponseBody {

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string GetListOfDestiResult;

        public GetListOfDestiResponseBody() {
        }

        public GetListOfDestiResponseBody(string GetListOfDestiResult) {
            this.GetListOfDestiResult = GetListOfDestiResult;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class GetListOfMailingDestiRequestBody {

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strIdent;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string strPwd;

        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public int intMlg;

        public GetListOfMailingDestiRequestBody() {
        }

        public GetListOfMailingDestiRequestBody(string strIdent, string strPwd, int intMlg) {
            this.strIdent = strIdent;
            this.strPwd = strPwd;
            this.intMlg = intMlg;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class GetListOfMailingDestiResponseBody {

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string GetListOfMailingDestiResult;

        public GetListOfMailingDestiResponseBody() {
        }

        public GetListOfMailingDestiResponseBody(string GetListOfMailingDestiResult) {
            this.GetListOfMailingDestiResult = GetListOfMailingDestiResult;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class GetMailingBilanRequestBody {

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strIdent;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string strPwd;

        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public int intMlg;

        public GetMailingBilanRequestBody() {
        }

        public GetMailingBilanRequestBody(string strIdent, string strPwd, int intMlg) {
            this.strIdent = strIdent;
            this.strPwd = strPwd;
            this.intMlg = intMlg;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class GetMailingBilanResponseBody {

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string GetMailingBilanResult;

        public GetMailingBilanResponseBody() {
        }

        public GetMailingBilanResponseBody(string GetMailingBilanResult) {
            this.GetMailingBilanResult = GetMailingBilanResult;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class GetListOfMailingsRequestBody {

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strIdent;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string strPwd;

        public GetListOfMailingsRequestBody() {
        }

        public GetListOfMailingsRequestBody(string strIdent, string strPwd) {
            this.strIdent = strIdent;
            this.strPwd = strPwd;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class GetListOfMailingsResponseBody {

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string GetListOfMailingsResult;

        public GetListOfMailingsResponseBody() {
        }

        public GetListOfMailingsResponseBody(string GetListOfMailingsResult) {
            this.GetListOfMailingsResult = GetListOfMailingsResult;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class GetEnvFromMailingRequestBody {

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strIdent;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string strPwd;

        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public int intMlg;

        public GetEnvFromMailingRequestBody() {
        }

        public GetEnvFromMailingRequestBody(string strIdent, string strPwd, int intMlg) {
            this.strIdent = strIdent;
            this.strPwd = strPwd;
            this.intMlg = intMlg;
        }
    }

}
