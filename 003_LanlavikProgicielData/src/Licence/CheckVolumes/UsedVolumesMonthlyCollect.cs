using System;
using System.Collections.Generic;
using System.Linq;
using Lanlavik.Data;
using Lanlavik.Progiciel.Data.Licence;
using System.IO;
using Lanlavik.IO;
using System.Runtime.Caching;
using Lanlavik.Resilience;

namespace Lanlavik.Progiciel.Data.Licence.CheckVolumes
{
    /// <summary>
    /// Classe servant à collecter les volumes sur des périodes passées
    /// Pour ajouter les périodes au calcul des volumes consommés il faut dans dans Global.asax dans la méthode Application_Start effectuer l'appel suivant :
    /// CheckUsedVolumesCore.RegisterMonthlyUsedVolumesDataProviderType(typeof(TDataAccess));
    /// </summary>
    internal class CheckUsedVolumesCore
    {
        /// <summary>
        /// Both this type and the monthly provider are static, so they are shared by every caller
        /// in the process.
        /// </summary>
        private static Type _checkUsedVolumesClass = null;
        private ICheckUsedVolumesData _checkUsedVolumesData;        
        /// <summary>
        /// Classe implémentant le calcul des volumes consommés
        /// </summary>
        public static Type CheckUsedVolumeClass
        {
            get
            {
                return _checkUsedVolumesClass;
            }
            set
            {
                // The type itself is rejected: IsSubclassOf is false for CheckUsedVolumesBase, so
                // only derived types pass.
                if (!value.IsSubclassOf(typeof(CheckUsedVolumesBase)))
                    throw new ArgumentException("CheckUsedVolumeClass doit hériter de la classe CheckUsedVolumesBase");
                _checkUsedVolumesClass = value;
            }
        }

        /// <summary>
        /// Verifie les volumes consommés
        /// ATTENTION Si on veut prendre plusieurs mois en compte il faudra faire l'appel à CheckUsedVolumesCore.RegisterMonthlyUsedVolumesDataProviderType depuis Global.asax et pas Default.aspx(Définition d'un attribut MonthlyUsedVolumesDataProviderInitializerAttribute plus pratique)
        /// </summary>
        /// <param name="checkUsedVolumesData"></param>
        /// <returns></returns>
        public static bool CheckUsedVolumes(ICheckUsedVolumesData checkUsedVolumesData, out BusinessResult br)
        {
            // Returns false when the licence has no volumes. Recomputes at most once per day;
            // otherwise it returns the stored ExhaustedVolumes.
            br = new BusinessResult(); //information des messages métiers (warning, information)
            bool ret = true;
            if (((InstalledLicenceBase)checkUsedVolumesData.Licence).Volumes == null) //aucun volume
            {
                return false;
            }
            byte[] btmp = null;
            if (((InstalledLicenceBase)checkUsedVolumesData.Licence).UsedVolumesData != null)
                btmp = ((InstalledLicenceBase)checkUsedVolumesData.Licence).UsedVolumesData;
            else
                btmp = new byte[0];
            MemoryStream stmp = new MemoryStream(btmp);
            //on recupere le contenu XML dans la licence
            stmp.Seek(0, SeekOrigin.Begin);
            UsedVolumesDataContainer container = new UsedVolumesDataContainer(stmp);
            UsedVolumesData uvd = container.Read();
            //les bases n'ont pas été initialisé aujourd'hui
            if (uvd == null || !uvd.LastCheck.IsEqualTo(DateTime.Today, DateComparisonType.UptoDay))
            {
                BusinessResult br2;
                //on va recalculer
                CheckUsedVolumesCore cufb = new CheckUsedVolumesCore();
                // Save reads the licence from _checkUsedVolumesData, so it must be set before the
                // instance call.
                checkUsedVolumesData.UsedVolumesData = uvd;
                cufb._checkUsedVolumesData = checkUsedVolumesData;
                ret = cufb.CheckUsedVolumes(checkUsedVolumesData.Licence, out br2);
            }
            else
            {
                // A stored null ExhaustedVolumes counts as not exhausted.
                if (uvd != null && uvd.ExhaustedVolumes != null)
                    ret = (bool)uvd.ExhaustedVolumes;
                else
                    ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Verifie les volumes consommés
        /// ATTENTION Si on veut prendre plusieurs mois en compte il faudra coder la classe MonthlyUsedVolumesDataProvider dans le projet où sera appelé cette méthode
        /// </summary>
        /// <param name="licence"></param>
        /// <returns></returns>
        public bool CheckUsedVolumes(InstalledLicence licence, out BusinessResult br)
        {
            br = new BusinessResult(); //information des messages métiers (warning, information)
            // When no class is registered, returns false and saves nothing.
            if (CheckUsedVolumeClass != null)
            {
                CheckUsedVolumesBase usedBase = CreateCheckUsedVolumesBase();
                // Calcul des volumes consommés aujourd'hui
                UsedVolumeCollection acptTempTodayUsedVolumes = CopyVolumes(((InstalledLicenceBase)licence).Volumes);
                usedBase.CheckUsedVolumes(acptTempTodayUsedVolumes);
                // Calcul des volumes consommés pour tous les mois depuis la dernier fois que l'on a fait un calcul
                BusinessResult br2;
                // A monthly provider must have been registered; if none has been,
                // CollectMonthlyUsedVolumes throws ArgumentNullException.
                Dictionary<DateTime, UsedVolumeCollection> monthlyUsedVolumes = CollectMonthlyUsedVolumes(_monthlyUsedVolumesDataProvider, licence, usedBase, out br2);                
                br.Merge(br2);
                //Sauvegarde
                BusinessResult br3 = Save(acptTempTodayUsedVolumes, usedBase.AtLeastOneVolumeExhausted, monthlyUsedVolumes);
                br.Merge(br3);
                //return the usedvolumes result
                return usedBase.AtLeastOneVolumeExhausted;
            }
            else
                return false;
        }

        internal static CheckUsedVolumesBase CreateCheckUsedVolumesBase()
        {
            if (CheckUsedVolumeClass == null)
                throw new InvalidOperationException("CheckUsedVolumeClass must be defined with a call to CheckUsedVolumesBase.SetCheckUsedVolumeClass in order to create the CreateCheckUsedVolumesBase !");
            // Activator needs a public parameterless constructor on the registered type.
            return (CheckUsedVolumesBase)Activator.CreateInstance(CheckUsedVolumeClass);
        }
        /// <summary>
        /// Collecte des volumes depuis la date du dernier calcul jusqu'a la date courante
        /// </summary>
        /// <param name="dataProvider">Le dataprovider de récupération des VolumesConsommés</param>
        /// <param name="licence">La licence pour laquelle le mois doit être calculé</param>
        /// <param name="checkUsedVolume">Le CheckUsedVolumesBase dont la méthode CollectMonthlyUsedVolumes sera appelée (new CheckUsedVolumesBase() est défini par défaut)</param>
        /// <returns></returns>
        internal static Dictionary<DateTime, UsedVolumeCollection> CollectMonthlyUsedVolumes(IMonthlyUsedVolumesDataProvider dataProvider, InstalledLicence licence, CheckUsedVolumesBase checkUsedVolume, out BusinessResult br)
        {
            br = new BusinessResult(); //remontée des messages métiers (warning, information)
            // The fallback is created before the null checks, so it throws
            // InvalidOperationException first when no class is registered.
            if (checkUsedVolume == null)
                checkUsedVolume = CheckUsedVolumesCore.CreateCheckUsedVolumesBase();
            if (licence == null)
                throw new ArgumentNullException("licence", "You should not call this method if the InstalledLicence is null !");
            if (dataProvider == null)
                throw new ArgumentNullException("dataProvider", "You should not call this method if the DataProvider is null !");
            DateTime? lastMonthlyCollectionDate = null;
            // Récupère la dernière date de collecte des volumes consommés mensuels
            try
            {
                // Any failure, including an open breaker, is swallowed and treated as no previous
                // collection, so only the previous and current months are collected.
                lastMonthlyCollectionDate = ResiliencePolicy.WebAccessBreakerPolicy.Execute(() => dataProvider.GetLastMonthlyUsedVolumesCollectionDate(((InstalledLicenceBase)licence).LicenceId));
            }
            catch (Exception) {
            }
            IEnumerable<DateTime> monthsToCollect = GetMonthsToCollect(lastMonthlyCollectionDate, DateTime.Today);
            Dictionary<DateTime, UsedVolumeCollection> ret = new Dictionary<DateTime, UsedVolumeCollection>();
            // Récupère les volumes consommés sur tous les mois necessaire par rapport a la date de dernière collecte 
            // ou pour le mois précédent et le mois courant dans le cas ou il n'y a pas de dernière collecte
            foreach (DateTime dt in monthsToCollect)
            {
                // Each month gets its own copy so the collectors never share UsedVolume objects.
                UsedVolumeCollection uvc = CopyVolumes(((InstalledLicenceBase)licence).Volumes);
                // Add throws on a duplicate key; GetMonthsToCollect yields one distinct month end
                // per month.
                ret.Add(dt, uvc);
                BusinessResult br2 = checkUsedVolume.CollectMonthlyUsedVolumes(dt, uvc);
                br.Merge(br2);
            }
            return ret;
        }
        /// <summary>
        /// Retourne le tableau de mois complet à collecter
        /// ex: si lastMonthlyCollectionDate = 1/05/2016 et currentDate = 10/06/2016 retourne (alors ce tableau est ordré)
        /// 30/04/16 23:59
        /// 31/05/16 23:59
        /// 30/06/16 23:59
        /// </summary>
        /// <param name="lastMonthlyCollectionDate"></param>
        /// <param name="currentDate"></param>
        /// <returns></returns>
        internal static IEnumerable<DateTime> GetMonthsToCollect(DateTime? lastMonthlyCollectionDate, DateTime currentDate)
        {
            // Example without a last date and currentDate 10 June: dtSend starts at 1 May and
            // dtMax is 30 June 23:59:59, giving 31 May 23:59:59 and 30 June 23:59:59.
            List<DateTime> ret = new List<DateTime>();
            DateTime dtSend, dtMax;
            //On prend le dernier jour du dernier mois au minimum ou si la date est valide on prend le dernier jour
            if (lastMonthlyCollectionDate != null)
            {
                DateTime ldate = (DateTime)lastMonthlyCollectionDate;
                // MinValue is replaced by the current date because AddMonths(-1) on it would throw
                // ArgumentOutOfRangeException.
                if (ldate == DateTime.MinValue)
                    ldate = currentDate;
                DateTime dtthisdate = new DateTime(ldate.Year, ldate.Month, 1);
                // A last date later than the current month puts dtSend past dtMax, and the list
                // comes back empty.
                dtSend = dtthisdate.AddMonths(-1);//mois precedent
            }
            else
            {//prend le mois précédent
                DateTime dtthisdate = new DateTime(currentDate.Year, currentDate.Month, 1);
                dtSend = dtthisdate.AddMonths(-1);//mois precedent
            }
            //date max
            DateTime dtthisdate2 = new DateTime(currentDate.Year, currentDate.Month, 1);
            dtthisdate2 = dtthisdate2.AddMonths(1);
            // dtMax is the last second of the current month.
            dtMax = dtthisdate2.AddSeconds(-1);

            // Each pass moves to the first of the next month and adds the second before it, which
            // is the last second of the previous month.
            while (dtSend.IsLessThanOrEqualTo(dtMax, DateComparisonType.UptoDay))
            {
                //add months
                dtSend = dtSend.AddMonths(1);
                //add last day of month
                ret.Add(dtSend.AddSeconds(-1));
            }
            return ret;
        }

        /// <summary>
        /// Effectue une copie simple de la collection source de volumes pour une nouvelle collection
        /// </summary>
        internal static UsedVolumeCollection CopyVolumes(VolumeCollection volumes)
        {
            // InstalledValue is taken from the source Value; an Activity is copied as a new object
            // that holds only its Code.
            UsedVolumeCollection ret = new UsedVolumeCollection();
            foreach (Volume v in volumes)
            {
                UsedVolume uv = new UsedVolume();
                uv.Code = v.Code;
                //copy activity
                if (v.Activity == null)
                    uv.Activity = null;
                else
                {
                    uv.Activity = new Activity();
                    uv.Activity.Code = v.Activity.Code;
                }
                uv.InstalledValue = v.Value;
                ret.Add(uv);
            }
            return ret;
        }
        /// <summary>
        /// Effectue une copie simple de la collection source de volumes pour une nouvelle collection
        /// </summary>
        internal static void CopyUsedVolumes(UsedVolumeCollection sourceUsedVolumes, UsedVolumeCollection destUsedVolumes)
        {
            // Appends to destUsedVolumes without clearing it.
            foreach (UsedVolume v in sourceUsedVolumes)
            {
                UsedVolume useDestCopy = new UsedVolume();
                useDestCopy.Code = v.Code;
                //copy activity
                if (v.Activity == null)
                    useDestCopy.Activity = null;
                else
                {
                    useDestCopy.Activity = new Activity();
                    useDestCopy.Activity.Code = v.Activity.Code;
                }
                useDestCopy.InstalledValue = v.InstalledValue;
                useDestCopy.Exhausted = v.Exhausted;
                useDestCopy.ResourceId = v.ResourceId;
                useDestCopy.Value = v.Value;
                useDestCopy.ActivityResourceId = v.ActivityResourceId;
                destUsedVolumes.Add(useDestCopy);
            }
        }

        #region gestion monthlyusedvolumesdataprovider
        internal static void RegisterMonthlyUsedVolumesDataProviderType(Type typeToRegister, bool overrideExistingProvider = true)
        {
            // The type must implement IMonthlyUsedVolumesDataProvider and have a public
            // parameterless constructor.
            if (!typeToRegister.GetInterfaces().Contains(typeof(IMonthlyUsedVolumesDataProvider)))
                throw new ArgumentException("The registered Type must implement the IMonthlyUsedVolumesDataProvider interface !");
            // Without override, a provider already registered is kept unless it is the empty
            // placeholder, so the first real registration wins.
            if (overrideExistingProvider || _monthlyUsedVolumesDataProvider == null || _monthlyUsedVolumesDataProvider is EmptyMonthlyUsedVolumesDataProvider)
                _monthlyUsedVolumesDataProvider = (IMonthlyUsedVolumesDataProvider)Activator.CreateInstance(typeToRegister);
        }

        internal static IMonthlyUsedVolumesDataProvider MonthlyUsedVolumesDataProvider
        {
            get
            {
                return _monthlyUsedVolumesDataProvider;
            }
        }
        private static IMonthlyUsedVolumesDataProvider _monthlyUsedVolumesDataProvider;
        #endregion

        #region save et charge des bases

        /// <summary>
        /// Sauvegarde les volumesconsommés dans la base et dans la licence
        /// </summary>
        /// <param name="usedVolumes">Les volumes consommes journaliers</param>
        /// <param name="atLeastOneVolumeExhausted"></param>
        /// <param name="monthlyUsedVolumes">Les volumes consommés de chaque mis à collecter</param>
        private BusinessResult Save(UsedVolumeCollection usedVolumes, bool atLeastOneVolumeExhausted, Dictionary<DateTime, UsedVolumeCollection> monthlyUsedVolumes)
        {
            BusinessResult br;
            //Remplissage de l'entity de données
            UsedVolumesData uvd = new UsedVolumesData();
            // LastCheck set to today is what lets the static CheckUsedVolumes skip recomputing for
            // the rest of the day.
            uvd.ExhaustedVolumes = atLeastOneVolumeExhausted;
            uvd.LastCheck = DateTime.Today;
            //Copie dans l'object de stockage binaire de l'entity passée en paramètre
            CopyUsedVolumes(usedVolumes, uvd.UsedVolumes);

            // Runs before the data is written, so the monthly values are part of what is stored.
            UpdateUsedVolumeMonth(uvd.UsedVolumes, monthlyUsedVolumes);

            //Enregistrement des volumes dans le conteneur
            UsedVolumesDataContainer container = new UsedVolumesDataContainer();
            container.Write(uvd);
            // Rewound after writing so the copy starts at the beginning.
            container.UsedVolumesStream.Seek(0, SeekOrigin.Begin);
            MemoryStream ms = new MemoryStream();
            //copie du stream pour envoyer dans la classe utilisée
            StreamHelper.CopyStream(container.UsedVolumesStream, ms);
            ms.Seek(0, SeekOrigin.Begin);
            //Enregistrement dans la base de donnée puis dans la licence
            DBLicenceProvider.SetUsedVolumes(_checkUsedVolumesData.Licence.ClientId, _checkUsedVolumesData.Licence.Domain.Id, _checkUsedVolumesData.Licence.ApplicationName, ms, out br);
            if (monthlyUsedVolumes != null)
            {
                // Employees and secondary licences skip both the monthly save and the reporting
                // delay.
                if (_checkUsedVolumesData.IsEmployee || _checkUsedVolumesData.Licence.IsSecondaryLicence)
                {
                    //nothing to do
                }
                else
                {
                    BusinessResult br2 = new BusinessResult();
                    _monthlyUsedVolumesDataProvider.SetMonthlyUsedVolumeCollections(_checkUsedVolumesData.Licence.LicenceId, DateTime.Today, monthlyUsedVolumes, out br2);
                    br.Merge(br2);//recuperation des exceptions remonté
                    BusinessResult br3 = new BusinessResult();
                    // Uses DateTime.Now plus the constant number of days, not the Today value used
                    // elsewhere.
                    _monthlyUsedVolumesDataProvider.SetDelayBeforePeriodicVolumesReporting(DateTime.Now.AddDays(LicenceConstants.DelayBeforePeriodicVolumesReportingExhausted), _checkUsedVolumesData.Licence, out br3);
                    br.Merge(br3);
                }
            }
            return br;
        }
        #endregion

        internal static void UpdateUsedVolumeMonth(UsedVolumeCollection usedVolumes, Dictionary<DateTime, UsedVolumeCollection> monthlyUsedVolumes)
        {
            if (monthlyUsedVolumes != null)
            {
                //update new used volume value
                Dictionary<String, UsedVolume> uvthisMonth = GetUsedVolumeByCodeThisMonth(monthlyUsedVolumes);

                foreach (UsedVolume uv in usedVolumes)
                {
                    UsedVolume thisMonthUv;
                    // Only volumes with a negative InstalledValue change: they take the current
                    // month's Value for the same code, or 0 when that code was not collected this
                    // month.
                    if (uv.InstalledValue < 0 && uvthisMonth.ContainsKey(uv.Code) && uvthisMonth.TryGetValue(uv.Code, out thisMonthUv))
                        uv.Value = thisMonthUv.Value;
                    else if (uv.InstalledValue < 0)
                        uv.Value = 0;
                }
            }
        }

        /// <summary>
        /// Récupère les volumes pour le mois en cours utilisé pour la maj des volumes
        /// </summary>
        /// <param name="monthlyUsedVolumes"></param>
        /// <returns></returns>
        internal static Dictionary<string, UsedVolume> GetUsedVolumeByCodeThisMonth(Dictionary<DateTime, UsedVolumeCollection> monthlyUsedVolumes)
        {
            DateTime now = DateTime.Now;
            Dictionary<string, UsedVolume> uvthisMonth = new Dictionary<string, UsedVolume>();
            foreach (KeyValuePair<DateTime, UsedVolumeCollection> kps in monthlyUsedVolumes)
            {
                // Months are matched by month and year of the key, so only the current month's
                // entry is used.
                bool isthisMonth = now.Month == kps.Key.Month && now.Year == kps.Key.Year;
                if (isthisMonth)//on prend les volumes du mois courant pour le calcul
                {                    
                    foreach (UsedVolume v in kps.Value)
                    {
                        if (!uvthisMonth.ContainsKey(v.Code))
                            uvthisMonth.Add(v.Code, null);
                        // When a code appears twice, the last occurrence wins.
                        uvthisMonth[v.Code] = v;
                    }
                }
            }
            return uvthisMonth;
        }
    }
    /// <summary>
    /// Il est possible de mettre à jour le type provider dans le Global.asax.cs (attention absolument dans la fonction global en dehors de la fonction protected void Application_Start(object sender, EventArgs e))
    /// ex : [assembly: MonthlyUsedVolumesDataProviderInitializer(typeof(ClientMonthlyUsedVolumesDataProvider))]
    /// ClientMonthlyUsedVolumesDataProvider doit implémenter IMonthlyUsedVolumesDataProvider
    /// cette attribut doit apparaitre juste avant la fonction 'Application_Start'
    /// </summary>
    [AttributeUsageAttribute(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class MonthlyUsedVolumesDataProviderInitializerAttribute : Lanlavik.Runtime.InitializerAttribute
    {
        private readonly Type _typeToRegister;
        
        public Type TypeToRegister
        {
            get
            {
                return this._typeToRegister;
            }
        }

        public MonthlyUsedVolumesDataProviderInitializerAttribute(Type typeToRegister)
        {
            this._typeToRegister = typeToRegister;
        }

        public override void Initialize(System.Reflection.Assembly assembly)
        {
            // A null type is ignored; registration never overrides an existing real provider.
            if (_typeToRegister != null)
                CheckUsedVolumesCore.RegisterMonthlyUsedVolumesDataProviderType(this._typeToRegister, false);
        }
    }
}
