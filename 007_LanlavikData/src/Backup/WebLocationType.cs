using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using Lanlavik.Resources;

namespace Lanlavik.Data.Backup
{
	/// <summary>
	/// Type d'emplacement sur le web.
	/// </summary>
    [SuppressMessage("Microsoft.Design", "CA1008:EnumsShouldHaveZeroValue")]
    [DataContract]
	[EnumDescription("Backup.Common")]
	public enum WebLocationType
	{
		/// <summary>
		/// Site web public.
		/// </summary>
		[EnumValueDescription("Online", ResourcesSource.IWResources)]
		[EnumMember]
		Online = 0x01,
		/// <summary>
		/// Site web en extranet.
		/// </summary>
		[EnumValueDescription("Extranet", ResourcesSource.IWResources)]
		[EnumMember]
		Extranet = 0x02
	}
}
