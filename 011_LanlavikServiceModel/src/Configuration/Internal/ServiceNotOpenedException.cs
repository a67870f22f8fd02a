using System;
using System.ComponentModel;

namespace Lanlavik.ServiceModel.Configuration.Internal
{
	/// <summary>
	/// Exception levée dans le cas où le service/channel WCF n'est pas encore ouvert.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ServiceNotOpenedException : Exception
	{
		/// <summary>
		/// permet l'instanciation de l'exception.
		/// </summary>
		/// <param name="message"></param>
		public ServiceNotOpenedException(string message) : base(message)
		{
		}
	}
}
