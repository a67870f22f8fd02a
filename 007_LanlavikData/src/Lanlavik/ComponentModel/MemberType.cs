namespace Lanlavik.ComponentModel
{
    /// <summary>
    /// Sorte d'un membre d'un type, telle que la voient la copie profonde (noms Cloneable*) et la
    /// restauration des sauvegardes d'objets (mêmes valeurs sous leurs noms de restauration).
    /// </summary>
    public enum MemberType
    {
        /// <summary>Membre sans traitement particulier.</summary>
        None = 0,
        /// <summary>Valeur primitive, chaîne ou structure : recopiée telle quelle.</summary>
        Primitive = 1,
        /// <summary>Référence vers un autre objet.</summary>
        Member = 2,
        /// <summary>Liste.</summary>
        List = 3,
        /// <summary>Dictionnaire.</summary>
        Dictionary = 4,
        /// <summary>Propriété lue et écrite au travers d'un adaptateur.</summary>
        WrappedProperty = 5,
        /// <summary>Pour la copie profonde : recopié tel quel (valeurs primitives).</summary>
        Unapplicable = Primitive,
        /// <summary>Pour la copie profonde : la valeur non primitive est copiée en profondeur.</summary>
        CloneablePrimitive = Member,
        /// <summary>Pour la copie profonde : liste copiée élément par élément.</summary>
        CloneableCollection = List,
        /// <summary>Pour la copie profonde : dictionnaire copié entrée par entrée.</summary>
        CloneableDictionnary = Dictionary,
    }
}
