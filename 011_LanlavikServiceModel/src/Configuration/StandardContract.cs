/*
 * Represents a standard contract exposed through WCF: its name gets the "Dynamic_ForWCF" suffix
 * and its implementation type becomes the adapter proxy name, while the original values are kept.
 */
using Lanlavik.ServiceModel.Configuration.Internal;

namespace Lanlavik.ServiceModel.Configuration
{
	/// <summary>
	/// Classe représentant un contrat de service 
	/// </summary>
	internal class StandardContract : ContractBase, IContractForWcf
	{
		public override ProtocolType ProtocolType => ProtocolType.WCFStandard;

		internal StandardContract(string name, string implementationType)
			: this(name + "Dynamic_ForWCF",
				  StandardContractsAndServicesHelper.BuildImplementationProxyName(name),
				  name, implementationType)
		{
		}

		private readonly string _originalName=string.Empty;
		private readonly string _originalImplementationType=string.Empty;

		internal StandardContract(string name, string implementationType, string originalName, string originalImplementationType)
			: base(name, implementationType)
		{
			_originalName = originalName;
			_originalImplementationType = originalImplementationType;
		}

		public string OriginalName => _originalName;

		public string OriginalImplementationType => _originalImplementationType;
	}
}
