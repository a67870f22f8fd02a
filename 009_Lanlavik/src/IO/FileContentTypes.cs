namespace Lanlavik.IO
{
    /// <summary>Type du contenu d'un fichier, reconnu par <see cref="FileContentTypeHelper"/>.</summary>
    public enum FileContentTypes
    {
        /// <summary>Pas encore recherché.</summary>
        None,
        Unknown,
        Zip,
        Pdf,
        Png,
        Jpg,
        Bmp,
        Xml,
        /// <summary>Paquet Office Open XML d'un autre type que ceux qui suivent.</summary>
        OfficeOpenXML,
        Word,
        Excel,
        PowerPoint,
        Xps,
        /// <summary>Document Word binaire (ancien format).</summary>
        DocFormat,
    }

    /// <summary>Résultat d'une substitution de lecteur.</summary>
    public enum DriveMappingResult
    {
        ErrorUnknown,
        Success,
        DriveAlreadyUsed,
        DriveNotExistant,
    }
}
