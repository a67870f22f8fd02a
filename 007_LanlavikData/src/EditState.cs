namespace Lanlavik.Data
{
    /// <summary>
    /// État d'édition d'un objet éditable.
    /// </summary>
    public enum EditState
    {
        /// <summary>Consultation : pas d'édition en cours.</summary>
        Browse,
        /// <summary>Objet non éditable.</summary>
        NoEdit,
        /// <summary>Édition commencée, sans modification.</summary>
        NoChange,
        /// <summary>Édition avec modifications.</summary>
        WithChanges,
        /// <summary>Création d'un nouvel objet.</summary>
        Creating,
        /// <summary>Édition validée.</summary>
        Validated,
    }
}
