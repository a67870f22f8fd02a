using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Xml;
namespace Lanlavik.UpdaterService
{
    internal static class XmlHelper
    {
        /// <summary>
        /// Ajoute un attribut sur un noeud XML.
        /// </summary>
        /// <typeparam name="TAttributeValue">Type de la valeur de l'attribut.</typeparam><param name="node">Noeud sur lequel ajouter l'attribut.</param>
        /// <param name="document">Document XML associé au noeud.</param>
        /// <param name="attributeName">Nom de l'attribut à ajouter.</param>
        /// <param name="attributeValue">Valeur de l'attribut.</param>
        /// <exception cref="ArgumentNullException">Si le noeud, le document ou le nom du noeud sont null.</exception>
        /// <exception cref="ArgumentException">Si le nom du noeud est vide.</exception>
        public static void AddAttribute<TAttributeValue>(this XmlNode node, XmlDocument document, string attributeName, TAttributeValue attributeValue)
        {
            // A FormatException from the conversion is retried with the default value's text
            // instead of aborting the write.
            try
            {
                var attribute = document.CreateAttribute(attributeName);
                // Invariant culture keeps the written text the same on every machine, so 1.5 is
                // written as "1.5" whatever the local decimal separator is. A null value becomes
                // an empty string.
                attribute.Value = Convert.ToString(attributeValue, CultureInfo.InvariantCulture);
                node.Attributes.Append(attribute);
            }
            catch (FormatException)
            {
                //Transformer la valeur null (qui est la valeur par défaut d'un TAttributeValue) a metier n'est pas souhaitable
                AddAttribute(node, document, attributeName, Convert.ToString(default(TAttributeValue), CultureInfo.InvariantCulture));
            }
        }
        /// <summary>
        /// Extrait la valeur de l'attribut spécifié depuis un noeud XML.
        /// </summary>
        /// <typeparam name="TType"> Type de la valeur de l'attribut après extraction. </typeparam>
        /// <param name="element">Noeud XML à lire.</param>
        /// <param name="attributeName">Nom de l'attribut à extraire.</param>
        /// <returns>Valeur de l'attribut.</returns>
        /// <remarks>Merci de ne pas changer la signature de cette méthode, l'utilisation d'extensions ne doit pas interdire l'utilisation de cette méthode.</remarks>
        /// <exception cref="T:System.ArgumentNullException">
        /// <paramref name="element"/> ou <paramref name="attributeName"/> est null.
        /// </exception>
        /// <exception cref="T:System.ArgumentException">
        /// <paramref name="attributeName"/> est une chaine vide.
        /// </exception>
        /// <exception cref="T:System.NotSupportedException">
        /// Impossible de trouver l'attribut <paramref name="attributeName"/> ou l'attribut <paramref name="attributeName"/>
        /// ne possède pas de valeur.
        /// </exception>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        [SuppressMessage("Microsoft.Design", "CA1059:MembersShouldNotExposeCertainConcreteTypes", MessageId = "System.Xml.XmlNode")]
        [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "Lanlavik.Data.Deployment.LayerDescription.ThrowXmlError(System.String,System.Exception)")]
        public static TType GetAttributeValue<TType>(this XmlElement element, string attributeName)
        {
            Requires.NotNull(element, nameof(element));
            Requires.NotNullOrEmpty(attributeName, nameof(attributeName));
            // Ordinal match on the full attribute name, so case and any prefix must match exactly.
            // The first matching attribute wins.
            var attribute = element.Attributes.OfType<XmlAttribute>().FirstOrDefault(A => string.Equals(A.Name, attributeName, StringComparison.Ordinal));
            if (attribute == null)
                throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "Erreur lors de la lecture, l'attribut '{0}' est introuvable sur l'élément '{1}'.", attributeName, element.Name ?? "<null>"));
            var attrValue = attribute.Value;
            // A whitespace-only value counts as having no value, so callers never get a blank
            // string or a parse of blanks.
            if (string.IsNullOrWhiteSpace(attrValue))
                throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "Erreur lors de la lecture, l'attribut '{0}' est présent sur l'élément '{1}' mais ne possède pas de valeur.", attributeName, element.Name ?? "<null>"));
            // Trimming here means " 42 " reads as 42 and string results come back without
            // surrounding spaces.
            attrValue = attrValue.Trim();
            // Each supported type is checked in turn. A value that cannot be parsed raises
            // NotSupportedException naming the attribute, not a format error.
            if (typeof(TType) == typeof(Guid))
            {
                if (Guid.TryParse(attrValue, out var guid))
                    return (TType)(object)guid;
                throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "Erreur lors de la lecture, l'attribut {0} est erroné.", attributeName));
            }
            if (typeof(TType) == typeof(int))
            {
                // The value is parsed with the current culture. Text outside the int range, such
                // as "3000000000", fails here and is reported as erroneous.
                if (int.TryParse(attrValue, out var tmp))
                    return (TType)(object)tmp;
                throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "Erreur lors de la lecture, l'attribut {0} est erroné.", attributeName));
            }
            // The nullable branch still requires a value and never returns null. A missing or
            // blank attribute has already thrown above.
            if (typeof(TType) == typeof(int?))
            {
                if (int.TryParse(attrValue, out var tmp))
                    return (TType)(object)tmp;
                throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "Erreur lors de la lecture, l'attribut {0} est erroné.", attributeName));
            }
            if (typeof(TType) == typeof(Version))
            {
                // Version text needs two to four numeric parts, so "1.2" parses but "1" is
                // rejected.
                if (Version.TryParse(attrValue, out var version))
                    return (TType)(object)version;
                throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "Erreur lors de la lecture, l'attribut {0} est erroné.", attributeName));
            }
            if (typeof(TType) == typeof(string))
            {
                // String results are the trimmed text, never null or empty.
                return (TType)(object)attrValue;
            }
            // Any type not listed above ends here, even one that a conversion could handle.
            throw new NotImplementedException("The specified type is not supported.");
        }
    }
}
