namespace Lanlavik.Data
{
    /// <summary>
    /// Objet d'affaire rattaché à un propriétaire et possédant des enfants.
    /// </summary>
    public interface IOwnedBindableObjectBase
    {
        /// <summary>Retourne l'enfant d'index donné.</summary>
        IOwnedBindableObjectBase GetChildren(int index);
        /// <summary>Le propriétaire.</summary>
        IOwnedBindableObjectBase Owner { get; }
        /// <summary>Nom de la propriété du propriétaire qui contient cet objet.</summary>
        string OwnerPropertyName { get; }
    }
}
