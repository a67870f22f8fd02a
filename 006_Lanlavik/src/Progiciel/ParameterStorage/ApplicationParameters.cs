using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Lanlavik.Progiciel.ParameterStorage
{
	/// <summary>
	/// Classe d'objets sauvergardés à base de parametres génériques
	/// </summary>
	[DataContract]
	public class ApplicationParameters
	{
		#region Fields
		/// <summary>
		/// Liste des propriétés de l'objets (Ex: Code : "TEST", Name : "Test")
		/// </summary>
    [DataMember]
    private readonly Dictionary<string, string> _properties = new Dictionary<string, string>();
		#endregion

    #region Properties
    /// <summary>
    /// Name and value of the concept these parameters belong to; they are serialized with the
    /// dictionary.
    /// </summary>
    [DataMember]
    public string ConceptProperty { get; set; }
    [DataMember]
    public string ConceptValue { get; set; }
		/// <summary>
		/// Liste des propriétés de l'objets.
		/// </summary>
		public Dictionary<string, string> Properties { get { return _properties; }}
	#endregion
  }
}
