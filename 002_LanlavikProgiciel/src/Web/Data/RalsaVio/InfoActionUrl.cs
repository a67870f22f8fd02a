/*
 * Turns a URL action into XML and back: a RalsaVioAction root that declares the first schema, with
 * an Action element holding one Url element. LoadWithXml makes one pass to read the schema from
 * the root's first attribute and refuses anything else. It then makes a second pass over a fresh
 * reader to take the text of the first Url element.
 */
using System;
using System.IO;
using System.Xml;

namespace Lanlavik.Progiciel.Web.Data.RalsaVio
{
    public class InfoActionUrl
    {
        /// <summary>
        /// Only this schema is written, and only this schema is accepted on load.
        /// </summary>
        private const string VERSION_SCHEMA_XML = @"http://schemas.lanlavik.fr/IW/RalsaViosAction/2007/07";
        private string _url = string.Empty;

        public InfoActionUrl()
        { }

        public InfoActionUrl(string url)
        {
            _url = url;
        }

        public string Url
        {
            get { return _url; }
            set { _url = value; }
        }

        /// <summary>
        /// Pass one takes the schema from the first attribute of RalsaVioAction. Any value other
        /// than version 1 throws NotSupportedException.
        /// </summary>
        public void LoadWithXml(string fluxXml)
        {
            // on commence par récupérer de quelle version de fichier il s'agit
            StringReader reader = new StringReader(fluxXml);
            // First pass: it only locates the RalsaVioAction element to read its schema. If that
            // element is missing, versionSchema stays empty and the load throws
            // NotSupportedException.
            XmlReader xmlReader = XmlReader.Create(reader);
            string versionSchema = "";
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.Element && string.Equals(xmlReader.Name.ToString(), "RalsaVioAction", StringComparison.Ordinal))
                {
                    // The schema is read by position, which matches SaveAsXml because that method
                    // writes the namespace declaration as the root's only attribute.
                    versionSchema = xmlReader.GetAttribute(0);
                    break;
                }
            }

            // on récupère les informations
            reader = new StringReader(fluxXml);
            // A second reader over the same string is needed because the first one is forward-only
            // and has already passed the root.
            xmlReader = XmlReader.Create(reader);

            if (string.Equals(versionSchema, VERSION_SCHEMA_XML, StringComparison.Ordinal))
            {
                string nom = "";
                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType == XmlNodeType.Element)
                    {
                        nom = xmlReader.Name.ToString();
                    }
                    else if ((xmlReader.NodeType == XmlNodeType.Text) && string.Equals(nom, "Url", StringComparison.Ordinal))
                    {
                        // The loop stops at the first text inside a Url element, so any later Url
                        // elements are ignored. An empty Url element has no Text node, so the
                        // current value is kept.
                        _url = xmlReader.Value;
                        break;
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
            // Binds the iwea prefix to the schema on the root, which LoadWithXml reads back as
            // attribute 0.
            eltRacine.SetAttribute("xmlns:iwea", VERSION_SCHEMA_XML);  //fichier renseigné dans l'xml
            doc.AppendChild(eltRacine);

            // on crée l'élément Action
            XmlElement eltAction = doc.CreateElement("Action");
            eltAction.SetAttribute("version", "1.0");
            eltRacine.AppendChild(eltAction);

            // on crée l'élément Url
            XmlElement eltUrl = doc.CreateElement("Url");
            // CreateTextNode escapes characters such as ampersands in the URL, and the reader
            // returns them unescaped when the stream is loaded.
            eltUrl.AppendChild(doc.CreateTextNode(_url));
            eltAction.AppendChild(eltUrl);

            return eltRacine.OuterXml;
        }
    }
}
