using System;
using System.Collections;
using System.Globalization;

namespace Lanlavik.Diagnostics
{
    /// <summary>
    /// Chronomètre avec identificateur hiérachique (type IDFiscale)
    /// </summary>
    public class Chrono
    {
        private string _id;
        private DateTime _dtDebut;
        private TimeSpan _ts;
        private long _tickDeb;
        private Chronos _owner;
        /// <summary>
        /// Nesting depth. Only the outermost Start/Stop pair records a sample.
        /// </summary>
        private int _semaphore;
        private long _tickTotal;
        private long _tickTotalCarre;
        private long _tickMin;
        private long _tickMax;
        private int _nbCall;

        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="id">Clé de la forme 'Lanlavik.Gestion.CalculerDeclarationZE'</param>
        public Chrono(string id)
        {
            _semaphore = 0;
            
            _tickTotal = 0;
            _tickTotalCarre = 0;
            _tickMin = 0;
            _tickMax = 0;
            _nbCall = 0;
            _id = id;
            _ts = new TimeSpan(0);
            // Starts at MaxValue so the first sample replaces it. Until then MinMilliSeconds
            // reports Int64.MaxValue.
            _tickMin = Int64.MaxValue;
        }

        internal Chronos Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }

        /// <summary>
        /// Identifiant du chrono
        /// </summary>
        /// <example>Identifiant = 'Lanlavik.Gestion.CalculerDeclarationZE'</example>
        public string Id
        {
            get { return _id; }
        }

        /// <summary>
        /// Identifiant du père du chrono.
        /// </summary>
        /// <example>Identifiant = 'Lanlavik.Gestion.CalculerDeclarationZE'</example>
        public string ParentId
        {
            get
            {
                // "A.B.C" gives "A.B". An id with no dot, or whose only dot is at index 0, gives
                // "".
                int lPos = _id.LastIndexOf('.');
                string lParentKey = "";
                if (lPos > 0)
                    lParentKey = _id.Substring(0, lPos);
                return lParentKey;
            }
        }

        /// <summary>
        /// Démarre le chrono
        /// </summary>
        public void Start()
        {
            if (_semaphore == 0)
            {
                // Durations come from this millisecond counter; _ts is accumulated separately and
                // not exposed.
                _tickDeb = Environment.TickCount;
                _dtDebut = DateTime.Now;
                // Reported to the owner only on the outermost Start, so the owner's context gains
                // one level per pair.
                if (_owner != null)
                    _owner.Start(Id);
            }
            _semaphore++;
        }

        /// <summary>
        /// Stoppe le chrono
        /// </summary>
        public void Stop()
        {
            // Each Stop must pair with an earlier Start. Only the Stop that brings the count back
            // to zero records a sample.
            _semaphore--;
            if (_semaphore == 0)
            {
                long _tickFin = Environment.TickCount;
                DateTime _dtFin = DateTime.Now;
                _ts += _dtFin - _dtDebut;
                long lTickDuree = _tickFin - _tickDeb;
                _tickTotal += lTickDuree;
                if (lTickDuree < _tickMin)
                    _tickMin = lTickDuree;
                if (lTickDuree > _tickMax)
                    _tickMax = lTickDuree;
                // Sum of squares feeds the standard deviation, computed in integer ms as
                // sqrt(E[x²] − mean²).
                _tickTotalCarre += lTickDuree * lTickDuree;
                _nbCall++;
                if (_owner != null)
                    _owner.Stop(Id);
            }
        }

        /// <summary>
        /// Temps passé sur le chrono en millisec
        /// </summary>
        public long MilliSeconds { get { return _tickTotal; } }

        /// <summary>
        /// Temps passé mini sur le chrono en millisec
        /// </summary>
        public long MinMilliSeconds { get { return _tickMin; } }

        /// <summary>
        /// Temps passé maxi sur le chrono en millisec
        /// </summary>
        public long MaxMilliSeconds { get { return _tickMax; } }

        /// <summary>
        /// Temps passé moyen sur le chrono en millisec
        /// </summary>
        public long AverageMilliSeconds { get { return (_nbCall == 0) ? 0 : _tickTotal / _nbCall; } }

        /// <summary>
        /// Ecart type
        /// </summary>
        public double StandardDeviationMilliSeconds { get { return (_nbCall == 0) ? 0 : Math.Sqrt(_tickTotalCarre / _nbCall - AverageMilliSeconds * AverageMilliSeconds); } }

        /// <summary>
        /// Temps passé par les enfants du chrono en millisec
        /// </summary>
        public long ChildMilliseconds
        {
            get
            {
                if (_owner == null)
                    return 0;
                long lChilds = 0;
                foreach (DictionaryEntry lDE in _owner)
                {
                    Chrono lChrono = (Chrono)lDE.Value;
                    // Direct children only. For Id "A.B", "A.B.C" counts but "A.B.C.D" does not.
                    // The child name needs at least one character after the dot.
                    if (lChrono.Id.StartsWith(Id + ".", StringComparison.Ordinal) && lChrono.Id.Length >= Id.Length + 2 && lChrono.Id.Substring(Id.Length + 2).IndexOf('.') == -1)
                        lChilds += lChrono.MilliSeconds;
                }
                return lChilds;
            }
        }

        /// <summary>
        /// Pourcentage dans le père
        /// </summary>
        public double PercentInParent
        {
            get
            {
                string lKey = ParentId;
                if (!String.IsNullOrEmpty(lKey) && _owner != null)
                {
                    // The indexer creates an empty parent entry if none exists yet.
                    Chrono lChronoPere = _owner[lKey];
                    // Integer division: 1 ms out of 3 ms gives 33, not 33.3.
                    if (lChronoPere != null && lChronoPere.MilliSeconds != 0)
                        return MilliSeconds * 100 / lChronoPere.MilliSeconds;
                }
                return 0.0;
            }
        }

        /// <summary>
        /// Temps passé par le chrono en millisec moins le temps des enfants
        /// </summary>
        public long InnerMilliseconds { get { return MilliSeconds - ChildMilliseconds; } }

        /// <summary>
        /// Retourne le nombre d'appel au chrono
        /// </summary>
        public int NBCall { get { return _nbCall; } }

        /// <summary>
        /// Conversion en chaine
        /// </summary>
        /// <returns>la chaine du chrono</returns>
        public override string ToString()
        {
            string lReturn;
            // Under 100 ms shows "42 msec."; otherwise seconds, e.g. 1500 ms becomes "1.5 sec.".
            if (MilliSeconds < 100)
                lReturn = String.Format(CultureInfo.CurrentCulture, "{0:D} msec.", MilliSeconds);
            else
                lReturn = String.Format(CultureInfo.CurrentCulture, "{0:F1} sec.", MilliSeconds / 1000.0);
            // Call count appended, e.g. "(3)".
            lReturn += String.Format(CultureInfo.CurrentCulture, "({0})", NBCall);
            if (String.IsNullOrEmpty(Id))
                lReturn = "," + lReturn;
            return lReturn;
        }
    }
}
