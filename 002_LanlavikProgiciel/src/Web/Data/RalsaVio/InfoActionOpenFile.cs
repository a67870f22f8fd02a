/*
 * Builds the minimal open-file action XML: a RalsaVioAction root declaring the first schema under
 * the iwea prefix, holding an empty Action element with version 1.0. It only writes; there is
 * nothing to set.
 */
using System;
using System.Xml;

namespace Lanlavik.Progiciel.Web.Data.RalsaVio
{
    public class InfoActionOpenFile
    {
        private const string VERSION_SCHEMA_XML = @"http://schemas.lanlavik.fr/IW/RalsaViosAction/2007/07";

        public InfoActionOpenFile()
        {}

        public string SaveAsXml()
        {
            XmlDocument doc = new XmlDocument();

            // on crée l'élément racine
            XmlElement eltRacine = doc.CreateElement("RalsaVioAction");
            // The schema declaration is the root's first attribute, which is the position where
            // the readers of this format look for it.
            eltRacine.SetAttribute("xmlns:iwea", VERSION_SCHEMA_XML);  //fichier renseigné dans l'xml
            doc.AppendChild(eltRacine);

            // on crée l'élément Action
            XmlElement eltAction = doc.CreateElement("Action");
            eltAction.SetAttribute("version", "1.0");
            eltRacine.AppendChild(eltAction);

            return eltRacine.OuterXml;
        }
    }
}
