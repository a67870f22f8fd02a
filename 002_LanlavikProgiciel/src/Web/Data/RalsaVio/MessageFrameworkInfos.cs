/*
 * Turns a message descriptor into XML and back: a product version range, a list of target Windows
 * platforms, a customer code, silent, convergence and important flags, the message content, a
 * display context, Windows version bounds and a platform number. SaveAsXml always writes the third
 * schema, with each value held in an attribute of its own element. LoadWithXml accepts all three
 * schemas. It makes a first pass to read the schema from the root's first attribute and a second
 * pass that fills fields from the attributes of recognised elements. Platform holds a Win32
 * platform, major and minor triple and converts it to and from PlatformSystem values.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using System.Globalization;

namespace Lanlavik.Progiciel.Web.Data.RalsaVio
{
    /// <summary>
    /// Gestion de la classe MessageFrameworkInfos
    /// </summary>
    public class MessageFrameworkInfos
    {
        /// <summary>
        /// Version du schéma du fichier Xml
        /// </summary>
        internal const string VERSION_SCHEMA_XML_1 = @"http://schemas.lanlavik.fr/IW/MessageFrameWorkInfos/2007/06";
        /// <summary>
        /// LoadWithXml accepts all three schema values, while SaveAsXml only ever writes the third.
        /// </summary>
        internal const string VERSION_SCHEMA_XML_2 = @"http://schemas.lanlavik.fr/IW/MessageFrameWorkInfos/2008/20";
        internal const string VERSION_SCHEMA_XML_3 = @"http://schemas.lanlavik.fr/IW/MessageFrameWorkInfos/2014/03";

        // infos du MessageFramewoekInfos
        private const string ELT_MSG_FRAMEWORKINFOS = "MessageFrameWorkInfos";
        // éléments du MessageFramworkInfos
        private const string ELT_PRODUCT_VERSIONS = "Versions";
        /// <summary>
        /// These attributes of the Versions element hold the bounds as text produced by
        /// Version.ToString, and the loader parses them back with new Version.
        /// </summary>
        private const string ATTRIB_VERSION_MIN = "min";
        private const string ATTRIB_VERSION_MAX = "max";
        /// <summary>
        /// ListOS wraps one OS element per Platform, and each OS element carries the three integer
        /// attributes named below.
        /// </summary>
        private const string ELT_LISTOS = "ListOS";
        private const string ELT_OS = "OS";
        private const string ATTRIB_OS_WIN32PLATFORM = "Win32Platform";
        private const string ATTRIB_OS_WIN32MAJORVERSION = "Win32MajorVersion";
        private const string ATTRIB_OS_WIN32MINORVERSION = "Win32MinorVersion";
        /// <summary>
        /// CustomerId pairs a Version attribute, which names the kind of identifier, with a Value
        /// attribute. Only the kind "CodeGisa" is written, and only that kind is read back.
        /// </summary>
        private const string ELT_CUSTOMERID = "CustomerId";
        private const string ATTRIB_CUSTOMERID_VERSION = "Version";
        /// <summary>
        /// Value is the single attribute shared by every one-value element: SilentMsg,
        /// MsgConvergence, Content, ImportantMsg, DisplayContext, the two Windows version elements,
        /// Platform and CustomerId.
        /// </summary>
        private const string ATTRIB_VALUE = "Value";
        private const string ELT_SILENTMSG = "SilentMsg";
        private const string ELT_MSG_CONVERGENCE = "MsgConvergence";
        private const string ELT_CONTENT = "Content";
        private const string ELT_IMPORTANT_MSG = "ImportantMsg";
        private const string ELT_DISPLAY_CONTEXT = "DisplayContext";
        private const string ELT_MIN_WINDOWS_VERSION = "MinWindowsVersion";
        private const string ELT_MAX_WINDOWS_VERSION = "MaxWindowsVersion";
        private const string ELT_PLATFORM = "Platform";

        /// <summary>
        /// Both bounds start at 0.0.0, which SaveAsXml writes as "0.0.0". They must stay non-null,
        /// because SaveAsXml calls ToString on them.
        /// </summary>
        private Version _versionMin = new Version(0, 0, 0);
        private Version _versionMax = new Version(0, 0, 0);
        /// <summary>
        /// Only a getter exposes this list, so callers fill it in place. LoadWithXml empties it
        /// only when the stream contains a ListOS element.
        /// </summary>
        private List<Platform> _listeOS = new List<Platform>();
        private string _codeGisa = string.Empty;
        private bool _silentMessage = false;
        private string _content = string.Empty;
        private bool _importantMessage = false;
        private int _displayContext = 0;
        /// <summary>
        /// The Windows version bounds are kept and written as raw strings, never parsed, so the
        /// default "-1" goes out and comes back unchanged.
        /// </summary>
        private string _minWindowsVersion = "-1";
        private string _maxWindowsVersion = "-1";
        private int _platform = 0;
        private bool _isMsgConvergence = false;

        /// <summary>
        /// Propriétés publiques de l'objet
        /// </summary>
        public Version VersionMin
        {
            get { return _versionMin; }
            set { _versionMin = value; }
        }

        public Version VersionMax
        {
            get { return _versionMax; }
            set { _versionMax = value; }
        }

        /// <summary>
        /// Returns the live list, not a copy, so changes made through it are what SaveAsXml writes.
        /// </summary>
        public List<Platform> ListeOS
        {
            get { return _listeOS; }
        }

        public string CodeGisa
        {
            get { return _codeGisa; }
            set { _codeGisa = value; }
        }

        public bool SilentMessage
        {
            get { return _silentMessage; }
            set { _silentMessage = value; }
        }

        public bool IsMsgConvergence
        {
            get { return _isMsgConvergence; }
            set { _isMsgConvergence = value; }
        }

        public string Content
        {
            get { return _content; }
            set { _content = value; }
        }

        public bool ImportantMessage
        {
            get { return _importantMessage; }
            set { _importantMessage = value; }
        }

        public int DisplayContext
        {
            get { return _displayContext; }
            set { _displayContext = value; }
        }

        public string MinWindowsVersion
        {
            get { return _minWindowsVersion; }
            set { _minWindowsVersion = value; }
        }

        public string MaxWindowsVersion
        {
            get { return _maxWindowsVersion; }
            set { _maxWindowsVersion = value; }
        }

        public int Platform
        {
            get { return _platform; }
            set { _platform = value; }
        }

        public MessageFrameworkInfos()
        { }


        #region Enregistrer le fichier de messages

        /// <summary>
        /// Enregistrer le fichier de messages au format Xml
        /// </summary>
        public string SaveAsXml()
        {
            StringBuilder sbXml = new StringBuilder();

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = Encoding.UTF8;
            settings.OmitXmlDeclaration = true;
            // The writer appends into sbXml. With the declaration omitted, the result starts
            // directly at the root element.
            XmlWriter xw = XmlWriter.Create(sbXml, settings);

            try
            {
                // ouvrir MsgFrameworkInfos
                xw.WriteStartElement(ELT_MSG_FRAMEWORKINFOS);
                // Writes the xmlns:iwea declaration as the root's first attribute. LoadWithXml
                // reads the schema from attribute index 0, so no other attribute may be written
                // before it.
                xw.WriteAttributeString("xmlns", "iwea", null, VERSION_SCHEMA_XML_3);

                // bloc des versions des produits concernés
                {
                    xw.WriteStartElement(ELT_PRODUCT_VERSIONS);
                    // Version.ToString keeps as many components as were set. For example, new
                    // Version(1, 2, 3) is written as "1.2.3", which LoadWithXml parses back to an
                    // equal Version.
                    xw.WriteAttributeString(ATTRIB_VERSION_MIN, VersionMin.ToString());
                    xw.WriteAttributeString(ATTRIB_VERSION_MAX, VersionMax.ToString());
                    xw.WriteEndElement();
                }

                // bloc des OS concernés
                if (ListeOS.Count > 0)
                {
                    xw.WriteStartElement(ELT_LISTOS);
                    foreach (Platform os in ListeOS)
                    {
                        xw.WriteStartElement(ELT_OS);
                        // Invariant culture keeps the integers in a plain form that int.Parse with
                        // the invariant culture reads back in LoadWithXml.
                        xw.WriteAttributeString(ATTRIB_OS_WIN32PLATFORM, os.Win32Platform.ToString(CultureInfo.InvariantCulture));
                        xw.WriteAttributeString(ATTRIB_OS_WIN32MAJORVERSION, os.Win32MajorVersion.ToString(CultureInfo.InvariantCulture));
                        xw.WriteAttributeString(ATTRIB_OS_WIN32MINORVERSION, os.Win32MinorVersion.ToString(CultureInfo.InvariantCulture));
                        xw.WriteEndElement();
                    }
                    xw.WriteEndElement();
                }

                // bloc de l'Id client
                {
                    xw.WriteStartElement(ELT_CUSTOMERID);
                    // This literal must match the kind checked in LoadWithXml, or the customer
                    // code is dropped on load.
                    xw.WriteAttributeString(ATTRIB_CUSTOMERID_VERSION, "CodeGisa");
                    xw.WriteAttributeString(ATTRIB_VALUE, CodeGisa);
                    xw.WriteEndElement();
                }

                // bloc du SilentMessage
                {
                    xw.WriteStartElement(ELT_SILENTMSG);
                    // bool.ToString gives "True" or "False". The loader compares ordinally with
                    // Boolean.TrueString, so the written value round-trips.
                    xw.WriteAttributeString(ATTRIB_VALUE, SilentMessage.ToString());
                    xw.WriteEndElement();
                }

                // bloc du MsgConvergence
                {
                    xw.WriteStartElement(ELT_MSG_CONVERGENCE);
                    xw.WriteAttributeString(ATTRIB_VALUE, IsMsgConvergence.ToString());
                    xw.WriteEndElement();
                }

                // bloc du contenu du message
                {
                    xw.WriteStartElement(ELT_CONTENT);
                    // Content goes into an attribute. The writer escapes quotes, ampersands and
                    // angle brackets, and the reader returns the original text.
                    xw.WriteAttributeString(ATTRIB_VALUE, Content);
                    xw.WriteEndElement();
                }

                // bloc du ImportantMessage
                {
                    xw.WriteStartElement(ELT_IMPORTANT_MSG);
                    xw.WriteAttributeString(ATTRIB_VALUE, ImportantMessage.ToString());
                    xw.WriteEndElement();
                }

                // bloc du DisplayContext
                {
                    xw.WriteStartElement(ELT_DISPLAY_CONTEXT);
                    xw.WriteAttributeString(ATTRIB_VALUE, DisplayContext.ToString(CultureInfo.InvariantCulture));
                    xw.WriteEndElement();
                }

                // bloc du MinWindowsVersion
                {
                    xw.WriteStartElement(ELT_MIN_WINDOWS_VERSION);
                    // The string is written verbatim. It must be non-null here, because ToString
                    // is called on it.
                    xw.WriteAttributeString(ATTRIB_VALUE, MinWindowsVersion.ToString());
                    xw.WriteEndElement();
                }

                // bloc du MaxWindowsVersion
                {
                    xw.WriteStartElement(ELT_MAX_WINDOWS_VERSION);
                    xw.WriteAttributeString(ATTRIB_VALUE, MaxWindowsVersion.ToString());
                    xw.WriteEndElement();
                }

                // bloc du Platform
                {
                    xw.WriteStartElement(ELT_PLATFORM);
                    xw.WriteAttributeString(ATTRIB_VALUE, Platform.ToString(CultureInfo.InvariantCulture));
                    xw.WriteEndElement();
                }

                // fermer la balise MsgFrameworkInfos
                xw.WriteEndElement();
            }
            finally
            {
                // on termine l'objet XmlWriter
                xw.Close();
            }

            // The builder holds the complete markup only after Close has flushed the writer in the
            // finally block.
            return sbXml.ToString();
        }

        #endregion

        #region Charger un fichier de messages

        /// <summary>
        /// Charger les infos à partir d'un fichier de messages
        /// </summary>
        public void LoadWithXml(string fluxXml)
        {
            // 1er parcours du flux Xml pour pouvoir récupérer le bon format d'informations
            StringReader reader = new StringReader(fluxXml);
            // First pass: it only looks for the MessageFrameWorkInfos root to learn which schema
            // the stream declares.
            XmlReader xmlReader = XmlReader.Create(reader);

            string versionSchema = "";
            while (xmlReader.Read())
            {
                // The scan stops at the first root element found. If there is none, versionSchema
                // stays empty and the load ends with NotSupportedException.
                if (xmlReader.NodeType == XmlNodeType.Element && string.Equals(xmlReader.Name.ToString(), ELT_MSG_FRAMEWORKINFOS, StringComparison.Ordinal))
                {
                    // Reads the schema by position. This matches SaveAsXml, which writes the
                    // namespace declaration before any other attribute.
                    versionSchema = xmlReader.GetAttribute(0);
                    break;
                }
            }

            // A new reader is created because XmlReader is forward-only and the first pass has
            // consumed the start of the stream.
            reader = new StringReader(fluxXml);
            xmlReader = XmlReader.Create(reader);

            // on récupère les informations
            if (string.Equals(versionSchema, VERSION_SCHEMA_XML_1, StringComparison.Ordinal) || string.Equals(versionSchema, VERSION_SCHEMA_XML_2, StringComparison.Ordinal) || string.Equals(versionSchema, VERSION_SCHEMA_XML_3, StringComparison.Ordinal))
            {
                string nom = "";
                while (xmlReader.Read())
                {
                    // bloc exécuté au début du noeud
                    if (xmlReader.NodeType == XmlNodeType.Element)
                    {
                        // Only element starts are handled. Every value is read from attributes of
                        // the current element, so text and end nodes are skipped. Elements absent
                        // from the stream leave their fields unchanged, and a fresh instance keeps
                        // its defaults.
                        nom = xmlReader.Name.ToString();

                        // read VersionMin et VersionMax
                        if (string.Equals(nom, ELT_PRODUCT_VERSIONS, StringComparison.Ordinal))
                        {
                            // Both attributes are required: a missing one returns null and its
                            // ToString call throws, and a malformed string is rejected by the
                            // Version constructor.
                            this._versionMin = new Version(xmlReader[ATTRIB_VERSION_MIN].ToString());
                            this._versionMax = new Version(xmlReader[ATTRIB_VERSION_MAX].ToString());
                        }
                        else if (string.Equals(nom, ELT_LISTOS, StringComparison.Ordinal))
                        {
                            // Clearing on ListOS makes the following OS children replace the list
                            // rather than add to entries already present.
                            this._listeOS.Clear();
                        }
                        else if (string.Equals(nom, ELT_OS, StringComparison.Ordinal))
                        {
                            // Arguments follow the constructor's order of platform, major and
                            // minor. For example, attributes 2, 6 and 1 give a Platform that
                            // GetPlatformSystem maps to WinSeven. A missing attribute or a
                            // non-integer value throws.
                            _listeOS.Add(new Platform(int.Parse(xmlReader[ATTRIB_OS_WIN32PLATFORM].ToString(), CultureInfo.InvariantCulture), int.Parse(xmlReader[ATTRIB_OS_WIN32MAJORVERSION].ToString(), CultureInfo.InvariantCulture), int.Parse(xmlReader[ATTRIB_OS_WIN32MINORVERSION].ToString(), CultureInfo.InvariantCulture)));
                        }
                        else if (string.Equals(nom, ELT_CUSTOMERID, StringComparison.Ordinal))
                        {
                            // Any other identifier kind is ignored, and _codeGisa keeps its value.
                            string version = xmlReader[ATTRIB_CUSTOMERID_VERSION].ToString();
                            if (string.Equals(version, "CodeGisa", StringComparison.Ordinal))
                            {
                                this._codeGisa = xmlReader[ATTRIB_VALUE].ToString();
                            }
                        }
                        else if (string.Equals(nom, ELT_SILENTMSG, StringComparison.Ordinal))
                        {
                            // Only the exact text "True" sets the flag, and any other value clears
                            // it.
                            this._silentMessage = string.Equals(xmlReader[ATTRIB_VALUE].ToString(), System.Boolean.TrueString, StringComparison.Ordinal);
                        }
                        else if (string.Equals(nom, ELT_MSG_CONVERGENCE, StringComparison.Ordinal))
                        {
                            this._isMsgConvergence = string.Equals(xmlReader[ATTRIB_VALUE].ToString(), System.Boolean.TrueString, StringComparison.Ordinal);
                        }
                        else if (string.Equals(nom, ELT_CONTENT, StringComparison.Ordinal))
                        {
                            this._content = xmlReader[ATTRIB_VALUE].ToString();
                        }
                        else if (string.Equals(nom, ELT_IMPORTANT_MSG, StringComparison.Ordinal))
                        {
                            this._importantMessage = string.Equals(xmlReader[ATTRIB_VALUE].ToString(), System.Boolean.TrueString, StringComparison.Ordinal);
                        }
                        else if (string.Equals(nom, ELT_DISPLAY_CONTEXT, StringComparison.Ordinal))
                        {
                            // int.Parse throws FormatException for text that is not an integer and
                            // OverflowException for a value outside the int range.
                            this._displayContext = int.Parse(xmlReader[ATTRIB_VALUE].ToString(), CultureInfo.InvariantCulture);
                        }
                        else if (string.Equals(nom, ELT_MIN_WINDOWS_VERSION, StringComparison.Ordinal))
                        {
                            // Kept as raw text with no validation, matching how SaveAsXml writes
                            // it.
                            this._minWindowsVersion = xmlReader[ATTRIB_VALUE].ToString();
                        }
                        else if (string.Equals(nom, ELT_MAX_WINDOWS_VERSION, StringComparison.Ordinal))
                        {
                            this._maxWindowsVersion = xmlReader[ATTRIB_VALUE].ToString();
                        }
                        else if (string.Equals(nom, ELT_PLATFORM, StringComparison.Ordinal))
                        {
                            this._platform = int.Parse(xmlReader[ATTRIB_VALUE].ToString(), CultureInfo.InvariantCulture);
                        }
                    }
                }
            }
            else
                throw new NotSupportedException("Version du schema non supportée (" + versionSchema + ")");
        }

        #endregion

    }

    /// <summary>
    /// Gestion de la plateforme des systemes d'exploitation
    /// </summary>
    public class Platform
    {
        /// <summary>
        /// GetPlatformInfo uses 1 for Win95, Win98 and WinMe, and 2 for the NT-based systems.
        /// GetPlatformSystem tests the same two values.
        /// </summary>
        private const int VER_PLATFORM_WIN32_WINDOWS = 1;
        private const int VER_PLATFORM_WIN32_NT = 2;
        /// <summary>
        /// These fields are readonly, so a Platform never changes after construction.
        /// </summary>
        private readonly int _win32Platform;
        private readonly int _win32MinorVersion;
        private readonly int _win32MajorVersion;

        /// <summary>
        /// Propriétés publiques de l'objet
        /// </summary>
        public int Win32Platform { get { return _win32Platform; } }
        public int Win32MinorVersion { get { return _win32MinorVersion; } }
        public int Win32MajorVersion { get { return _win32MajorVersion; } }

        /// <summary>
        /// Constructeur par défaut
        /// </summary>
        public Platform(int win32Platform, int win32MajorVersion, int win32MinorVersion)
        {
            // The constructor takes major before minor, while the fields are assigned in the other
            // order. Callers must pass the major version second.
            this._win32Platform = win32Platform;
            this._win32MinorVersion = win32MinorVersion;
            this._win32MajorVersion = win32MajorVersion;
        }

        /// <summary>
        /// renvoi le nom du systeme d'exploitation
        /// </summary>
        /// <param name="os">Le systeme d'exploitation</param>
        /// <returns>le nom du systeme d'exploitation</returns>
        public static string GetPlatformSystemName(PlatformSystem os)
        {
            // Returns a display label per system, and the default branch covers Unknown and any
            // value not listed.
            switch (os)
            {
                case PlatformSystem.Win95:
                    return "Win 95";
                case PlatformSystem.Win98:
                    return "Win 98";
                case PlatformSystem.WinMe:
                    return "Win Me";
                case PlatformSystem.WinNT:
                    return "Win NT";
                case PlatformSystem.Win2000:
                    return "Win 2000";
                case PlatformSystem.WinXP:
                    return "Win XP";
                case PlatformSystem.Win2003:
                    return "Win Serveur 2003 / Win XP 64 bits";
                case PlatformSystem.WinVista:
                    return "Win Vista / Win Serveur 2008";
                case PlatformSystem.WinSeven:
                    return "Win Seven";
                case PlatformSystem.Win8:
                    return "Win 8";
                default:
                    return "Pas de filtre";
            }
        }

        /// <summary>
        /// Different plateforme
        /// </summary>
        public static Platform GetPlatformInfo(PlatformSystem os)
        {
            // Each listed system maps to a triple that GetPlatformSystem converts back to the same
            // value, so the two methods are inverses for these ten systems.
            switch (os)
            {
                case PlatformSystem.Win95:
                    return new Platform(VER_PLATFORM_WIN32_WINDOWS, 4, 0);
                case PlatformSystem.Win98:
                    return new Platform(VER_PLATFORM_WIN32_WINDOWS, 4, 10);
                case PlatformSystem.WinMe:
                    return new Platform(VER_PLATFORM_WIN32_WINDOWS, 4, 90);
                case PlatformSystem.WinNT:
                    return new Platform(VER_PLATFORM_WIN32_NT, 4, 0);
                case PlatformSystem.Win2000:
                    return new Platform(VER_PLATFORM_WIN32_NT, 5, 0);
                case PlatformSystem.WinXP:
                    return new Platform(VER_PLATFORM_WIN32_NT, 5, 1);
                case PlatformSystem.Win2003:
                    return new Platform(VER_PLATFORM_WIN32_NT, 5, 2);
                case PlatformSystem.WinVista:
                    return new Platform(VER_PLATFORM_WIN32_NT, 6, 0);
                case PlatformSystem.WinSeven:
                    return new Platform(VER_PLATFORM_WIN32_NT, 6, 1);
                case PlatformSystem.Win8:
                    return new Platform(VER_PLATFORM_WIN32_NT, 6, 2);
                default:
                    // Unlisted systems get 0, 0, 0, which GetPlatformSystem maps to Unknown
                    // because 0 matches neither platform constant.
                    return new Platform(0, 0, 0);
            }
        }

        /// <summary>
        /// Définit le systeme d'exploitation a partir de sa version
        /// </summary>
        /// <param name="platform">version de l'os</param>
        /// <returns>systeme d'exploitation</returns>
        public static PlatformSystem GetPlatformSystem(Platform platform)
        {
            // Only major version 4 is recognised in the 9x family. For example, 1, 4 and 10 give
            // Win98, while 1, 4 and 5 fall through to Unknown.
            if (platform.Win32Platform == VER_PLATFORM_WIN32_WINDOWS && platform.Win32MajorVersion == 4)
            {
                switch (platform.Win32MinorVersion)
                {
                    case 0:
                        return PlatformSystem.Win95;
                    case 10:
                        return PlatformSystem.Win98;
                    case 90:
                        return PlatformSystem.WinMe;
                }

            }
            else if (platform.Win32Platform == VER_PLATFORM_WIN32_NT)
            {
                // The 6.2 and 6.1 checks come first, so the later minor-version-0 branch only has
                // to sort out 4.0, 5.0 and 6.0.
                if (platform.Win32MajorVersion == 6 && platform.Win32MinorVersion == 2)
                {
                    return PlatformSystem.Win8;
                }
                else if (platform.Win32MajorVersion == 6 && platform.Win32MinorVersion == 1)
                {
                    return PlatformSystem.WinSeven;
                }
                else if (platform.Win32MinorVersion == 0)
                {
                    // For example, 2, 6 and 0 give WinVista here, while 2, 7 and 0 match no case
                    // and end as Unknown.
                    switch (platform.Win32MajorVersion)
                    {
                        case 4:
                            return PlatformSystem.WinNT;
                        case 5:
                            return PlatformSystem.Win2000;
                        case 6:
                            return PlatformSystem.WinVista;
                    }
                }
                else if (platform.Win32MajorVersion == 5)
                {
                    // Only minor versions 1 and 2 are recognised for major 5. For example, 2, 5
                    // and 3 end as Unknown.
                    switch (platform.Win32MinorVersion)
                    {
                        case 1:
                            return PlatformSystem.WinXP; // ne contient pas Win XP 64 bits
                        case 2:
                            return PlatformSystem.Win2003; // contient Win XP 64 bits, mais pas Win 2008 Server
                    }
                }
            }
            // This is reached by any triple no branch recognised, such as platform 0 or an NT
            // version after 6.2.
            return PlatformSystem.Unknown;
        }
    }
}
