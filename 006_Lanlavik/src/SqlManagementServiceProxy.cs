using System.ServiceModel;
using Lanlavik.ServiceModel;

namespace Lanlavik
{
	/// <summary>
	/// Proxy de contact du service de manipulation de Sql Server
	/// Proxy for ISqlManagementService; it adds nothing to the base helper and only exposes the
	/// parameterless constructor.
	/// </summary>
	public class SqlManagementServiceProxy : ServiceProviderHelper<ISqlManagementService>
	{
		#region Constructors
		public SqlManagementServiceProxy() 
			: base()
		{
		}


		#endregion
	}
}
