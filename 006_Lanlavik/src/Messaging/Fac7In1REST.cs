/*
 * Defines paired data-contract message bodies for a set of service operations. Each XxxRequestBody
 * holds the values sent for one operation, and each XxxResponseBody holds the single integer that
 * comes back. Every request except TestFonctionnementRequestBody starts with strIdent, strPwd and
 * intIdMailing at Order 0 to 2, so one intIdMailing value ties the separate setter, page, insert
 * and send calls to the same mailing. The classes hold no logic and share no state: a caller fills
 * a request through its constructor or fields, a serializer writes the members in Order sequence
 * under the contract namespace, and the reply is read into the matching response body. String
 * members marked EmitDefaultValue=false are left out of the message when null, while every int and
 * bool member is always written.
 */
namespace Lanlavik.Messaging
{
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class setLetOpsRequestBody {
        
        /// <summary>
        /// With EmitDefaultValue=false, a null strIdent produces no element at all. An empty string
        /// is not the default value, so it is still written as an empty element. The same holds for
        /// every string member in this file that carries this setting.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strIdent;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string strPwd;
        
        /// <summary>
        /// There is no EmitDefaultValue setting here, so the default of true applies. intIdMailing
        /// is always written, and a request built without setting it sends 0 rather than leaving
        /// the element out.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public int intIdMailing;
        
        /// <summary>
        /// The Order values set the element sequence, 0 to 15, in the serialized body. Renumbering
        /// a member or inserting a new one shifts that sequence, and a reader on the other side
        /// that expects the agreed order can then skip or misread members.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string strCouleur;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string strEnveloppe;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public string strRecto;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=6)]
        public string strAffranch;
        
        /// <summary>
        /// Like intIdMailing, bolLogo has no EmitDefaultValue setting, so false is sent explicitly
        /// instead of being dropped.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=7)]
        public bool bolLogo;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=8)]
        public string strOrdreNPS;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=9)]
        public string strCoordAff;
        
        /// <summary>
        /// strLigne1 to strLigne6 are six separate members rather than one array. Each is omitted
        /// on its own when null, so a request can send, for example, only strLigne1 and strLigne3,
        /// with nothing written for the other four.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=10)]
        public string strLigne1;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=11)]
        public string strLigne2;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=12)]
        public string strLigne3;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=13)]
        public string strLigne4;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=14)]
        public string strLigne5;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=15)]
        public string strLigne6;
        
        /// <summary>
        /// This constructor leaves every string null, intIdMailing at 0 and bolLogo false. Under
        /// the serialization settings above, a body sent in that state would carry only the
        /// intIdMailing and bolLogo elements.
        /// </summary>
        public setLetOpsRequestBody() {
        }
        
        /// <summary>
        /// Copies each of the sixteen arguments into the field of the same name. The parameters
        /// shadow the fields, which is why every assignment goes through this. The arguments are
        /// positional and most of them are strings, so swapping two of them still compiles but
        /// sends the values under the wrong elements.
        /// </summary>
        public setLetOpsRequestBody(string strIdent, string strPwd, int intIdMailing, string strCouleur, string strEnveloppe, string strRecto, string strAffranch, bool bolLogo, string strOrdreNPS, string strCoordAff, string strLigne1, string strLigne2, string strLigne3, string strLigne4, string strLigne5, string strLigne6) {
            this.strIdent = strIdent;
            this.strPwd = strPwd;
            this.intIdMailing = intIdMailing;
            this.strCouleur = strCouleur;
            this.strEnveloppe = strEnveloppe;
            this.strRecto = strRecto;
            this.strAffranch = strAffranch;
            this.bolLogo = bolLogo;
            this.strOrdreNPS = strOrdreNPS;
            this.strCoordAff = strCoordAff;
            this.strLigne1 = strLigne1;
            this.strLigne2 = strLigne2;
            this.strLigne3 = strLigne3;
            this.strLigne4 = strLigne4;
            this.strLigne5 = strLigne5;
            this.strLigne6 = strLigne6;
        }
    }
    
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class setLetOpsResponseBody {
        
        /// <summary>
        /// This is the only member of the reply. It sets neither EmitDefaultValue nor IsRequired,
        /// so if the element is absent from the reply the field keeps its default of 0. That case
        /// cannot be told apart from a real result of 0.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public int setLetOpsResult;
        
        /// <summary>
        /// Lets a caller create the body first and assign setLetOpsResult afterwards, for example
        /// through an object initializer.
        /// </summary>
        public setLetOpsResponseBody() {
        }
        
        public setLetOpsResponseBody(int setLetOpsResult) {
            this.setLetOpsResult = setLetOpsResult;
        }
    }
    
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class AddNewPageToPaperRequestBody {
        
        /// <summary>
        /// The first three members repeat the layout of setLetOpsRequestBody at the same Order
        /// values, so the same strIdent, strPwd and intIdMailing are sent here as well.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strIdent;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string strPwd;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public int intIdMailing;
        
        /// <summary>
        /// strAddPage is the only member specific to this operation. Because it is a string with
        /// EmitDefaultValue=false, leaving it null sends only the three shared members.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string strAddPage;
        
        public AddNewPageToPaperRequestBody() {
        }
        
        /// <summary>
        /// The parameter order matches the Order values 0 to 3, so the constructor call reads in
        /// the same sequence as the serialized elements.
        /// </summary>
        public AddNewPageToPaperRequestBody(string strIdent, string strPwd, int intIdMailing, string strAddPage) {
            this.strIdent = strIdent;
            this.strPwd = strPwd;
            this.intIdMailing = intIdMailing;
            this.strAddPage = strAddPage;
        }
    }
    
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class AddNewPageToPaperResponseBody {
        
        /// <summary>
        /// Follows the same single-int reply pattern as setLetOpsResponseBody: 0 is both the
        /// default value and what an absent element leaves behind.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public int AddNewPageToPaperResult;
        
        public AddNewPageToPaperResponseBody() {
        }
        
        public AddNewPageToPaperResponseBody(int AddNewPageToPaperResult) {
            this.AddNewPageToPaperResult = AddNewPageToPaperResult;
        }
    }
    
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class setFaxOpsRequestBody {
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strIdent;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string strPwd;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public int intIdMailing;
        
        /// <summary>
        /// bolBanner and bolRetFC are written even when false, and intNbRetFF even when 0, because
        /// none of them sets EmitDefaultValue. In this body only strIdent and strPwd can be left
        /// out of the message.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public bool bolBanner;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=4)]
        public int intNbRetFF;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=5)]
        public bool bolRetFC;
        
        public setFaxOpsRequestBody() {
        }
        
        /// <summary>
        /// The arguments follow Order 0 to 5. The two bools sit at positions four and six, around
        /// the int, so a call that gets them mixed up fails to compile only if the int lands in the
        /// wrong slot.
        /// </summary>
        public setFaxOpsRequestBody(string strIdent, string strPwd, int intIdMailing, bool bolBanner, int intNbRetFF, bool bolRetFC) {
            this.strIdent = strIdent;
            this.strPwd = strPwd;
            this.intIdMailing = intIdMailing;
            this.bolBanner = bolBanner;
            this.intNbRetFF = intNbRetFF;
            this.bolRetFC = bolRetFC;
        }
    }
    
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class setFaxOpsResponseBody {
        
        /// <summary>
        /// Read back from the reply; an absent element leaves 0 here, as in the other response
        /// bodies.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public int setFaxOpsResult;
        
        public setFaxOpsResponseBody() {
        }
        
        public setFaxOpsResponseBody(int setFaxOpsResult) {
            this.setFaxOpsResult = setFaxOpsResult;
        }
    }
    
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class setDateEnvoiRequestBody {
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strIdent;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string strPwd;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public int intIdMailing;
        
        /// <summary>
        /// dteEnvoi is a string, not a DateTime, so this class does no date formatting or checking.
        /// The caller must supply the text in the form the service expects, and a null value drops
        /// the element entirely.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string dteEnvoi;
        
        public setDateEnvoiRequestBody() {
        }
        
        /// <summary>
        /// Copies the four arguments into the fields as given. dteEnvoi is passed through
        /// unchanged, whatever text it holds.
        /// </summary>
        public setDateEnvoiRequestBody(string strIdent, string strPwd, int intIdMailing, string dteEnvoi) {
            this.strIdent = strIdent;
            this.strPwd = strPwd;
            this.intIdMailing = intIdMailing;
            this.dteEnvoi = dteEnvoi;
        }
    }
    
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class setDateEnvoiResponseBody {
        
        /// <summary>
        /// Same single-int reply as the other response bodies.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public int setDateEnvoiResult;
        
        public setDateEnvoiResponseBody() {
        }
        
        public setDateEnvoiResponseBody(int setDateEnvoiResult) {
            this.setDateEnvoiResult = setDateEnvoiResult;
        }
    }
    
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class setInsertPapierRequestBody {
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strIdent;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string strPwd;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public int intIdMailing;
        
        /// <summary>
        /// sRefInsert, sRefPrestation and sCustomRef are three independent optional strings at
        /// Order 3 to 5. Any of them left null is omitted, while the others are still sent in their
        /// places.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string sRefInsert;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string sRefPrestation;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public string sCustomRef;
        
        public setInsertPapierRequestBody() {
        }
        
        /// <summary>
        /// The argument order matches Order 0 to 5. Since the last three parameters are all
        /// strings, their positions must be kept exactly.
        /// </summary>
        public setInsertPapierRequestBody(string strIdent, string strPwd, int intIdMailing, string sRefInsert, string sRefPrestation, string sCustomRef) {
            this.strIdent = strIdent;
            this.strPwd = strPwd;
            this.intIdMailing = intIdMailing;
            this.sRefInsert = sRefInsert;
            this.sRefPrestation = sRefPrestation;
            this.sCustomRef = sCustomRef;
        }
    }
    
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class setInsertPapierResponseBody {
        
        /// <summary>
        /// Holds the integer returned for this operation, or 0 when the reply has no such element.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public int setInsertPapierResult;
        
        public setInsertPapierResponseBody() {
        }
        
        public setInsertPapierResponseBody(int setInsertPapierResult) {
            this.setInsertPapierResult = setInsertPapierResult;
        }
    }
    
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class LanceEnvoiRequestBody {
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strIdent;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string strPwd;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public int intIdMailing;
        
        /// <summary>
        /// strDesacF, strDesacI, strDesacL and strDesacS are four independent strings at Order 3 to
        /// 6, and each is dropped when null. ExecEnvoiRequestBody declares the identical layout.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string strDesacF;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string strDesacI;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public string strDesacL;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=6)]
        public string strDesacS;
        
        public LanceEnvoiRequestBody() {
        }
        
        /// <summary>
        /// Copies the seven arguments in Order sequence. The four trailing strings are positional,
        /// so swapping any two sends each value under the wrong element name.
        /// </summary>
        public LanceEnvoiRequestBody(string strIdent, string strPwd, int intIdMailing, string strDesacF, string strDesacI, string strDesacL, string strDesacS) {
            this.strIdent = strIdent;
            this.strPwd = strPwd;
            this.intIdMailing = intIdMailing;
            this.strDesacF = strDesacF;
            this.strDesacI = strDesacI;
            this.strDesacL = strDesacL;
            this.strDesacS = strDesacS;
        }
    }
    
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class LanceEnvoiResponseBody {
        
        /// <summary>
        /// Single result field; 0 both by default and when the element is missing.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public int LanceEnvoiResult;
        
        public LanceEnvoiResponseBody() {
        }
        
        public LanceEnvoiResponseBody(int LanceEnvoiResult) {
            this.LanceEnvoiResult = LanceEnvoiResult;
        }
    }
    
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class AnnuleEnvoiRequestBody {
        
        /// <summary>
        /// Carries only the three shared members and nothing specific to the operation.
        /// RelanceEnvoiRequestBody has the same layout.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strIdent;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string strPwd;
        
        /// <summary>
        /// Always serialized, even when 0, because EmitDefaultValue is left at its default.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public int intIdMailing;
        
        public AnnuleEnvoiRequestBody() {
        }
        
        /// <summary>
        /// Copies the three arguments; no other state is involved.
        /// </summary>
        public AnnuleEnvoiRequestBody(string strIdent, string strPwd, int intIdMailing) {
            this.strIdent = strIdent;
            this.strPwd = strPwd;
            this.intIdMailing = intIdMailing;
        }
    }
    
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class AnnuleEnvoiResponseBody {
        
        /// <summary>
        /// Holds the integer reply for this operation.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public int AnnuleEnvoiResult;
        
        public AnnuleEnvoiResponseBody() {
        }
        
        public AnnuleEnvoiResponseBody(int AnnuleEnvoiResult) {
            this.AnnuleEnvoiResult = AnnuleEnvoiResult;
        }
    }
    
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class ExecEnvoiRequestBody {
        
        /// <summary>
        /// Matches LanceEnvoiRequestBody member for member, with the same names, types and Order
        /// values. They are still distinct types, each paired with its own response body.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strIdent;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string strPwd;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public int intIdMailing;
        
        /// <summary>
        /// Same four optional strings as in LanceEnvoiRequestBody, each omitted when null.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string strDesacF;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string strDesacI;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public string strDesacL;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=6)]
        public string strDesacS;
        
        public ExecEnvoiRequestBody() {
        }
        
        /// <summary>
        /// Same argument sequence as the LanceEnvoiRequestBody constructor, so a call written for
        /// one can be reused for the other by changing only the type name.
        /// </summary>
        public ExecEnvoiRequestBody(string strIdent, string strPwd, int intIdMailing, string strDesacF, string strDesacI, string strDesacL, string strDesacS) {
            this.strIdent = strIdent;
            this.strPwd = strPwd;
            this.intIdMailing = intIdMailing;
            this.strDesacF = strDesacF;
            this.strDesacI = strDesacI;
            this.strDesacL = strDesacL;
            this.strDesacS = strDesacS;
        }
    }
    
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class ExecEnvoiResponseBody {
        
        /// <summary>
        /// Holds the integer reply; an absent element leaves 0.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public int ExecEnvoiResult;
        
        public ExecEnvoiResponseBody() {
        }
        
        public ExecEnvoiResponseBody(int ExecEnvoiResult) {
            this.ExecEnvoiResult = ExecEnvoiResult;
        }
    }
    
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class RelanceEnvoiRequestBody {
        
        /// <summary>
        /// Same three shared members as AnnuleEnvoiRequestBody, with nothing specific to the
        /// operation.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strIdent;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string strPwd;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public int intIdMailing;
        
        public RelanceEnvoiRequestBody() {
        }
        
        /// <summary>
        /// Copies the three arguments into the fields of the same name.
        /// </summary>
        public RelanceEnvoiRequestBody(string strIdent, string strPwd, int intIdMailing) {
            this.strIdent = strIdent;
            this.strPwd = strPwd;
            this.intIdMailing = intIdMailing;
        }
    }
    
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class RelanceEnvoiResponseBody {
        
        /// <summary>
        /// Holds the integer reply for this operation, defaulting to 0.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public int RelanceEnvoiResult;
        
        public RelanceEnvoiResponseBody() {
        }
        
        public RelanceEnvoiResponseBody(int RelanceEnvoiResult) {
            this.RelanceEnvoiResult = RelanceEnvoiResult;
        }
    }
    
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class TestFonctionnementRequestBody {
        
        /// <summary>
        /// Has only strIdent and strPwd, with no intIdMailing, so this request is not tied to any
        /// mailing. If both strings are null, the body serializes with no member elements at all.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strIdent;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string strPwd;
        
        public TestFonctionnementRequestBody() {
        }
        
        /// <summary>
        /// Copies the two strings as given; null values mean the corresponding elements are left
        /// out.
        /// </summary>
        public TestFonctionnementRequestBody(string strIdent, string strPwd) {
            this.strIdent = strIdent;
            this.strPwd = strPwd;
        }
    }
    
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
    public partial class TestFonctionnementResponseBody {
        
        /// <summary>
        /// Holds the single integer returned by this operation; a missing element leaves 0, the
        /// same as in every other response body here.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public int TestFonctionnementResult;
        
        public TestFonctionnementResponseBody() {
        }
        
        public TestFonctionnementResponseBody(int TestFonctionnementResult) {
            this.TestFonctionnementResult = TestFonctionnementResult;
        }
    }
}
