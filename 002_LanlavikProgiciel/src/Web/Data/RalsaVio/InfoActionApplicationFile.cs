/*
 * Turns an application file action into XML and back: a RalsaVioAction root that declares the
 * schema, an Action element, a FileType element and, for the second schema only, an
 * IsATreatmentOnce element. The constructor that is used fixes which schema SaveAsXml writes.
 * LoadWithXml reads the stream twice, once to find the schema in the root's first attribute and
 * once to pick up text values by element name. It accepts either schema, whichever schema the
 * instance itself writes.
 */
using System;
using System.IO;
using System.Xml;

namespace Lanlavik.Progiciel.Web.Data.RalsaVio
{
    public class InfoActionApplicationFile
    {
        /// <summary>
        /// Both schema values are accepted by LoadWithXml, and the one written by SaveAsXml is
        /// chosen from these two.
        /// </summary>
        private const string VERSION_SCHEMA_XML_1 = @"http://schemas.lanlavik.fr/IW/RalsaViosAction/2007/07";
        private const string VERSION_SCHEMA_XML_2 = @"http://schemas.lanlavik.fr/IW/RalsaViosAction/2014/05";
        private string _fileType = string.Empty;

        /// <summary>
        /// Readonly, so it is set only here or in a constructor. The parameterless constructor
        /// keeps the second schema, and LoadWithXml never changes it, so loading a first-schema
        /// stream and saving again writes the second schema.
        /// </summary>
        private readonly string _versionSchemaToWrite = VERSION_SCHEMA_XML_2;

        public InfoActionApplicationFile()
        { }

        /// <summary>
        /// Selects the first schema, so SaveAsXml leaves out the IsATreatmentOnce element whatever
        /// that property holds.
        /// </summary>
        public InfoActionApplicationFile(string fileType)
        {
            _fileType = fileType;
            _versionSchemaToWrite = VERSION_SCHEMA_XML_1;
        }

        /// <summary>
        /// Selects the second schema, so the IsATreatmentOnce flag given here is written by
        /// SaveAsXml.
        /// </summary>
        public InfoActionApplicationFile(string fileType,bool isATraitementOnce)
        {
            _fileType = fileType;
            IsATreatmentOnce = isATraitementOnce;
            _versionSchemaToWrite = VERSION_SCHEMA_XML_2;
        }


        public string FileType
        {
            get { return _fileType; }
            set { _fileType = value; }
        }

        public bool IsATreatmentOnce { get; set; }

        /// <summary>
        /// Pass one reads the schema from the first attribute of RalsaVioAction, so the namespace
        /// declaration must be that element's first attribute. Any unlisted value throws
        /// NotSupportedException.
        /// </summary>
        public void LoadWithXml(string fluxXml)
        {
            // on commence par récupérer de quelle version de fichier il s'agit
            StringReader reader = new StringReader(fluxXml);
            // First pass: it only scans for the RalsaVioAction element to learn which schema the
            // stream declares. If no such element exists, versionSchema stays empty and the check
            // below throws.
            XmlReader xmlReader = XmlReader.Create(reader);
            string versionSchema = "";
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.Element && string.Equals(xmlReader.Name.ToString(), "RalsaVioAction",StringComparison.Ordinal))
                {
                    // SaveAsXml writes the namespace declaration as the root's only attribute, so
                    // index 0 returns the schema value for streams it produced.
                    versionSchema = xmlReader.GetAttribute(0);
                    break;
                }
            }

            // on récupère les informations
            reader = new StringReader(fluxXml);
            // XmlReader is forward-only and the first pass has already moved past the root, so a
            // fresh reader over the same string is needed to read the values.
            xmlReader = XmlReader.Create(reader);

            if (string.Equals(versionSchema, VERSION_SCHEMA_XML_1, StringComparison.Ordinal) || string.Equals(versionSchema, VERSION_SCHEMA_XML_2, StringComparison.Ordinal))
            {
                string nom = "";
                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType == XmlNodeType.Element)
                    {
                        // The name of the last element opened is remembered, so a text node is
                        // matched to the element that encloses it.
                        nom = xmlReader.Name.ToString();
                    }
                    else if ((xmlReader.NodeType == XmlNodeType.Text) && string.Equals(nom, "FileType", StringComparison.Ordinal))
                    {
                        // An empty FileType element yields no Text node, so the field keeps its
                        // current value rather than becoming empty.
                        _fileType = xmlReader.Value;
                    }
                    else if ((xmlReader.NodeType == XmlNodeType.Text) && string.Equals(nom, "IsATreatmentOnce", StringComparison.Ordinal))
                    {
                        // The comparison is ordinal against "True", which is what bool.ToString
                        // writes in SaveAsXml, so the round trip holds. For example, "True" gives
                        // true, while "true" or "1" gives false. An absent element leaves the
                        // property unchanged.
                        IsATreatmentOnce = string.Equals(xmlReader.Value, Boolean.TrueString,StringComparison.Ordinal);
                    }
                }
            }
            else
                throw new NotSupportedException("Version du schema non supportée (" + versionSchema + ")");
        }

        public string SaveAsXml()
        {
            XmlDocument doc = new XmlDocument();

            // on crée l'élément racine
            XmlElement eltRacine = doc.CreateElement("RalsaVioAction");
            // Declares the iwea prefix bound to the chosen schema on the root element. LoadWithXml
            // later reads this declaration back as the root's first attribute.
            eltRacine.SetAttribute("xmlns:iwea", _versionSchemaToWrite);  //fichier renseigné dans l'xml
            doc.AppendChild(eltRacine);

            // on crée l'élément Action
            XmlElement eltAction = doc.CreateElement("Action");
            eltAction.SetAttribute("version", "1.0");
            eltRacine.AppendChild(eltAction);

            // on crée l'élément FileType
            XmlElement eltType = doc.CreateElement("FileType");
            eltType.AppendChild(doc.CreateTextNode(_fileType));
            eltAction.AppendChild(eltType);

            // on crée l'élément IsATreatmentOnce si besoin (si on est en version 2 du schéma xml)
            if (string.Equals(_versionSchemaToWrite, VERSION_SCHEMA_XML_2, StringComparison.Ordinal))
            {
                // Written only for the second schema, as "True" or "False" through bool.ToString.
                XmlElement eltIsATreatmentOnce = doc.CreateElement("IsATreatmentOnce");
                eltIsATreatmentOnce.AppendChild(doc.CreateTextNode(IsATreatmentOnce.ToString()));
                eltAction.AppendChild(eltIsATreatmentOnce);
            }


            // Returns only the root element's markup, with no XML declaration in front of it.
            return eltRacine.OuterXml;
        }

    }
}
