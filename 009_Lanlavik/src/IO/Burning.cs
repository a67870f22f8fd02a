using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using Lanlavik.IO.Imapi;

namespace Lanlavik.IO
{
    /// <summary>Tient la liste des fichiers et dossiers à graver (l'implémentation est enregistrée au démarrage).</summary>
    public interface IBurningBase
    {
        void AddFile(string fileName, Collection<object> listItems);

        void AddFolder(string path, Collection<object> listItems);

        long GetTotalMediaSize(Collection<object> listItems);
    }

    /// <summary>Avancement d'une gravure, porté par <see cref="ProgressChangedEventArgs.UserState"/>.</summary>
    public class BurnData
    {
        /// <summary>L'étape en cours (préparation de l'image, écriture, fin).</summary>
        public string Step { get; internal set; }
    }

    /// <summary>
    /// Base d'un graveur : le média détecté dans un lecteur, les fichiers à graver et les évènements de la gravure.
    /// </summary>
    public abstract class BurningBase
    {
        private static IBurningBase _burningBase;

        /// <summary>Enregistre qui tient la liste des éléments à graver.</summary>
        public static void RegisterBurningBase(IBurningBase burningBase)
        {
            _burningBase = burningBase;
        }

        protected static IBurningBase Items
        {
            get
            {
                if (_burningBase == null)
                {
                    throw new InvalidOperationException("No IBurningBase registered.");
                }
                return _burningBase;
            }
        }

        /// <summary>Les éléments (<see cref="IMediaItem"/>) ajoutés pour la prochaine gravure.</summary>
        protected Collection<object> MediaItems { get; } = new Collection<object>();

        public event EventHandler<ProgressChangedEventArgs> BurningProgress;

        public event EventHandler<RunWorkerCompletedEventArgs> Burned;

        public event EventHandler<ErrorEventArgs> ActionError;

        /// <summary>Le type du média vu par le dernier <see cref="DetectMedia"/>.</summary>
        public IMAPI_MEDIA_PHYSICAL_TYPE CurrentMedia { get; protected set; }

        /// <summary>La place libre en octets sur le média vu par le dernier <see cref="DetectMedia"/>.</summary>
        public long CurrentTotalDiscSize { get; protected set; }

        /// <summary>Le média vu par le dernier <see cref="DetectMedia"/> est réinscriptible.</summary>
        public bool IsRewritable { get; protected set; }

        /// <summary>Le lecteur (racine, ex. "E:\") est un graveur.</summary>
        public abstract bool IsBurnableMedia(string driveRoot);

        /// <summary>Lit le média du lecteur : <see cref="CurrentMedia"/>, <see cref="CurrentTotalDiscSize"/>, <see cref="IsRewritable"/>.</summary>
        public abstract void DetectMedia(string driveRoot);

        public void AddFile(string path)
        {
            Items.AddFile(path, MediaItems);
        }

        /// <summary>Grave les éléments ajoutés sur le média du lecteur, en tâche de fond ; la fin est signalée par <see cref="Burned"/>.</summary>
        public void BurnOn(string driveRoot, bool verifyMedium)
        {
            var worker = new BackgroundWorker { WorkerReportsProgress = true };
            worker.DoWork += (sender, e) =>
            {
                DetectMedia(driveRoot);
                if (Items.GetTotalMediaSize(MediaItems) > CurrentTotalDiscSize)
                {
                    throw new IOException("Not enough free space on the disc in " + driveRoot);
                }
                Burn(driveRoot, verifyMedium, (percent, step) => worker.ReportProgress(percent, new BurnData { Step = step }));
                e.Result = 0;
            };
            worker.ProgressChanged += (sender, e) => BurningProgress?.Invoke(this, e);
            worker.RunWorkerCompleted += (sender, e) =>
            {
                MediaItems.Clear();
                if (e.Error != null)
                {
                    ActionError?.Invoke(this, new ErrorEventArgs(e.Error));
                }
                Burned?.Invoke(this, e);
            };
            worker.RunWorkerAsync();
        }

        /// <summary>Écrit les éléments sur le média ; <paramref name="progress"/> reçoit le pourcentage et l'étape.</summary>
        protected abstract void Burn(string driveRoot, bool verifyMedium, Action<int, string> progress);
    }

    /// <summary>Le graveur de la machine, créé depuis le type enregistré ; <c>null</c> quand la machine n'a pas de gravure.</summary>
    public static class BurningManager
    {
        private static Type _realBurningBaseType;
        private static BurningBase _burning;
        private static bool _created;

        public static void RegisterRealBurningBaseType(Type realBurningBaseType)
        {
            lock (typeof(BurningManager))
            {
                _realBurningBaseType = realBurningBaseType;
                _burning = null;
                _created = false;
            }
        }

        public static BurningBase Burning
        {
            get
            {
                lock (typeof(BurningManager))
                {
                    if (!_created && _realBurningBaseType != null)
                    {
                        _created = true;
                        try
                        {
                            _burning = (BurningBase)Activator.CreateInstance(_realBurningBaseType);
                        }
                        catch (Exception ex)
                        {
                            Diagnostics.Trace.Write(ex, "BurningManager: no burning on this machine", Diagnostics.TraceLevel.Info, Diagnostics.ExceptionUserImpact.None);
                        }
                    }
                    return _burning;
                }
            }
        }
    }
}
