using System.Runtime.Serialization;
using System.ServiceModel;
namespace Lanlavik.Messaging
{
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
	[System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
	public class IdentificationRequestBody {

		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
		public string strIdent;

		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
		public string strPwd;

		public IdentificationRequestBody() {
		}

		public IdentificationRequestBody(string strIdent, string strPwd) {
			this.strIdent = strIdent;
			this.strPwd = strPwd;
		}
	}

	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
	[System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
	public class IdentificationResponseBody {

		[System.Runtime.Serialization.DataMemberAttribute(Order=0)]
		public int IdentificationResult;

		public IdentificationResponseBody() {
		}

		public IdentificationResponseBody(int IdentificationResult) {
			this.IdentificationResult = IdentificationResult;
		}
	}

	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
	[System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
	public class GetCoorRequestBody {

		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
		public string strIdent;

		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
		public string strPwd;

		public GetCoorRequestBody() {
		}

		public GetCoorRequestBody(string strIdent, string strPwd) {
			this.strIdent = strIdent;
			this.strPwd = strPwd;
		}
	}

	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
	[System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
	public class GetCoorResponseBody {

		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
		public string GetCoorResult;

		public GetCoorResponseBody() {
		}

		public GetCoorResponseBody(string GetCoorResult) {
			this.GetCoorResult = GetCoorResult;
		}
	}

	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
	[System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
	public class GetNomGroupeRequestBody {

		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
		public string strIdent;

		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
		public string strPwd;

		[System.Runtime.Serialization.DataMemberAttribute(Order=2)]
		public int intNumGroupe;

		public GetNomGroupeRequestBody() {
		}

		public GetNomGroupeRequestBody(string strIdent, string strPwd, int intNumGroupe) {
			this.strIdent = strIdent;
			this.strPwd = strPwd;
			this.intNumGroupe = intNumGroupe;
		}
	}

	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
	[System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
	public class GetNomGroupeResponseBody {

		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
		public string GetNomGroupeResult;

		public GetNomGroupeResponseBody() {
		}

		public GetNomGroupeResponseBody(string GetNomGroupeResult) {
			this.GetNomGroupeResult = GetNomGroupeResult;
		}
	}

	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
	[System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.lanlavik.fr/")]
	public class SetNomGroupeRequestBody {

		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
		public string strIdent;

		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
		public string strPwd;

		[System.Runtime.Serialization.DataMemberAttribute(Order=2)]
		public int intNumGroupe;

		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
		public string sNomGroupe;

		public SetNomGroupeRequestBody() {
		}

		public SetNomGroupeRequestBody(string strIdent, string strPwd, int intNumGroupe, string sNomGroupe) {
			this.strIdent = strIdent;
			this.strPwd = strPwd;
			this.intNumGroupe = intNumGroupe;
			this.sNomGroupe = sNomGroupe;
		}
	}
}
