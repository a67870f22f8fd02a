using System.Runtime.Serialization;

namespace Lanlavik.Deployment
{
	/// <summary>
	/// Convention de génération du ProjectGuid du conteneur à sauvegarder (généré par 2007, non généré par 2013)
	/// </summary>
	[DataContract]
	public enum IdentificationKind
	{
		/// <summary>
		/// Convention de génération du ProjectGuid : génération par Ingres
		/// </summary>
		[EnumMember]
		Norm2007 = 0,
		/// <summary>
		/// Convention de génération du ProjectGuid : génération par SqlServer
		/// </summary>
		[EnumMember]
		Norm2013 = 1
	}
}
