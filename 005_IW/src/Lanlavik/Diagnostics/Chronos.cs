using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;

namespace Lanlavik.Diagnostics
{
    /// <summary>
    /// Singleton : gestion des chrono. Hiérarchie sur les identifiants as in IDFisc
    /// les globales sont à fournir en RRP La consultation est un indexer retourne le chrono
    /// </summary>
    /// <example>
    /// string lIDChrono = glModuleLibelle + ".Gestion.Calculer";
    /// Chrono lChrono = Chronos.Instance[lIDChrono];
    /// lChrono.Start();
    /// // ... temps à mesurer
    /// lChrono.Stop();
    /// </example>
    public class Chronos : IEnumerable
    {
        /// <summary>
        /// Shared instance. The public constructor still allows separate registries with their own
        /// context.
        /// </summary>
        private static readonly Chronos _instance = new Chronos();
        private Hashtable _chronos;
        private string _context = "";
        private string _applicationName = "MyApplication";

        /// <summary>
        /// Constructeur sans :-(
        /// </summary>
        public Chronos()
        {
            _chronos = new Hashtable(20);
        }

        /// <summary>
        /// Accès au singleton des chrono
        /// </summary>
        public static Chronos Instance { get { return _instance; } }

        /// <summary>
        /// Only dot-free ids build the context path. Starting "Load" then "Parse" makes the context
        /// "Load.Parse" and starts that chrono. Its own Start passes a dotted id, which is ignored
        /// here, so the nesting does not recurse.
        /// </summary>
        internal void Start(string id)
        {
            if (id.IndexOf('.') == -1)
            {
                if (!String.IsNullOrEmpty(_context))
                    _context = _context + "." + id;
                else
                    _context = id;
                if (_context.IndexOf('.') != -1)
                    this[_context].Start();
            }
        }

        internal void Stop(string id)
        {
            if (id.IndexOf('.') == -1)
            {
                // Stop the path chrono before trimming, because _context names it. "Load.Parse"
                // minus "Parse" leaves "Load". A stop out of nesting order leaves the context
                // unchanged.
                if (_context.EndsWith("." + id, StringComparison.InvariantCulture))
                {
                    this[_context].Stop();
                    _context = _context.Substring(0, _context.Length - id.Length - 1);
                }
                else if (String.Equals(_context, id, StringComparison.Ordinal))
                    _context = "";
            }
        }

        /// <summary>
        /// Indexeur des chono pour acceder a leurs valeurs depuis un chrono
        /// </summary>
        /// <example>Lanlavik.Gestion.CalculerDeclarationZE</example>
        /// <param name="id">Identifiant unique du chrono</param>
        /// <returns>Retourne le chrono pour analyses</returns>
        public Chrono this[string id]
        {
            get
            {
                // Reading an id always succeeds, creating and registering a chrono on first
                // access.
                if (!_chronos.ContainsKey(id))
				{
				    var c = new Chrono(id) {Owner = this};
				    _chronos.Add(id, c);
				}
                return (Chrono)_chronos[id];
            }
        }

        /// <summary>
        /// Resulats des chrono pour planilla de calcul
        /// </summary>
        /// <returns>Tableau de valeur prêt à stocker sur une planilla</returns>
        public string Results()
        {
            ArrayList lTableau = new ArrayList();
            // recupération de la version de l'OS
            string lVersionOS = Environment.OSVersion.Version.ToString();

            // Récupération de la version de NetCf
            string lVersionnetCf = Environment.Version.ToString();
            foreach (DictionaryEntry lDE in _chronos)
            {
                // Machine, version, scenario and run number are fixed literals. Numbers use the
                // current culture, so decimals may print with a comma.
                lTableau.Add(string.Format(CultureInfo.CurrentCulture, "{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}\t{10}\t{11:F0}\t{12}\t{13}\t{14:F1}\t{15}\t{16}\t{17:F2}",
                    "MaMachine", ApplicationName, "1.0.?", lVersionOS, lVersionnetCf, ((Chrono)lDE.Value).Id,
                    ((Chrono)lDE.Value).ParentId, "Scenario1", "1", ((Chrono)lDE.Value).MilliSeconds,
                    ((Chrono)lDE.Value).ChildMilliseconds, ((Chrono)lDE.Value).PercentInParent,
                    ((Chrono)lDE.Value).InnerMilliseconds, ((Chrono)lDE.Value).NBCall, ((Chrono)lDE.Value).AverageMilliSeconds,
                    ((Chrono)lDE.Value).MinMilliSeconds, ((Chrono)lDE.Value).MaxMilliSeconds, ((Chrono)lDE.Value).StandardDeviationMilliSeconds));
            }
            // Whole rows are sorted as strings. The leading columns are the same on every row, so
            // the order follows the Id.
            lTableau.Sort();
            StringBuilder lSB = new StringBuilder();
            lSB.Append("MachineName\tApplication\tVersion\tOS\tNetCf\tKey\tParentKey\tScenario\tNum\tTotal\tChild\tPercentInParent\tInner\tNbCall\tMoy\tMin\tMax\tEcartT");
            foreach (String s in lTableau)
            {
                // CRLF before each row: no trailing newline, and a header-only report when there
                // are no chronos.
                lSB.Append("\r\n");
                lSB.Append(s);
            }
            return lSB.ToString();
        }

        /// <summary>
        /// Forcer le nom de l'application
        /// </summary>
        /// <example>ApplicationName</example>
        public string ApplicationName
        {
            get { return _applicationName; }
            set { _applicationName = value; }
        }

        /// <summary>
        /// Sauver les résultats dans un fichier texte
        /// </summary>
        public void SaveToFile(string fileName)
        {
            // CreateText overwrites any existing file and writes UTF-8.
            StreamWriter lSW = File.CreateText(fileName);
            try
            {
                lSW.Write(Results());
            }
            finally
            {
                lSW.Close();
            }

        }

        /// <summary>
        /// Réinitialise les chronos
        /// </summary>
        public void Clear()
        {
            // The current context path is not reset here.
            _chronos.Clear();
        }

        /// <summary>
        /// Enumérateur des chronomètres
        /// </summary>
        /// <returns>L'enumérateur pour faire un foreach</returns>
        public IEnumerator GetEnumerator()
        {
            return _chronos.GetEnumerator();
        }
    }
}
