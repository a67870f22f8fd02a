/*
 * Holds a single process-wide quota mode that changes the client SendTimeout of every WCF channel
 * created afterwards. The current modifier lives in one static field guarded by a reader-writer
 * lock; switching modes unregisters the old modifier from ServiceProvider.Instance, registers the
 * new one, raises ServiceQuotasModeChanged and closes existing channels. A registered modifier
 * changes the binding in its OnCreateChannel callback. At startup the mode comes from command-line
 * overrides, then from setup parameters, and otherwise defaults to Restrict. Subclasses cover no
 * change, a percentage change of the timeout, a fixed -75% for Restrict, and the maximum value.
 */
using Lanlavik.Configuration;
using System;
using System.ServiceModel;
using System.Threading;

namespace Lanlavik.ServiceModel.Extensibility
{
    /// <summary> Classe de base permettant d'utiliser un call interceptor pour appliquer des règles de quotas d'utilisation à chaque appel de service </summary>
    /// <remarks> Les différents modes disponibles sont définis dans la <see cref="ServiceQuotasMode" /> enumeration. </remarks>
    internal abstract class ServiceQuotasModifierBase : IServiceProviderCallEvents
    {
        /// <summary>
        /// Readers (CurrentMode, GetCurrentRatioForTimeouts) share the lock and
        /// ChangeServiceQuotasMode takes it exclusively; a ReaderWriterLockSlim created this way
        /// rejects recursive entry, so nothing here must read the mode while holding the write
        /// lock.
        /// </summary>
        private static readonly ReaderWriterLockSlim _currentModifierInstanceLock = new ReaderWriterLockSlim();
        /// <summary> Instance actuelle surchargeant les paramètres du contrat. </summary>
        private static ServiceQuotasModifierBase _currentModifierInstance;

        /// <summary>
        /// Reports which mode a modifier stands for; the percentage-based class reports Custom
        /// unless a subclass overrides it.
        /// </summary>
        public abstract ServiceQuotasMode AssociatedMode { get; }

        /// <summary> Mode actuellement appliqué. </summary>
        public static ServiceQuotasMode CurrentMode
        {
            get
            {
                _currentModifierInstanceLock.EnterReadLock();

                try
                {
                    // A null instance reads as None; this is also what
                    // ApplyServiceQuotasMode(Custom) leaves behind, since Custom maps to no
                    // instance.
                    return _currentModifierInstance == null ? ServiceQuotasMode.None : _currentModifierInstance.AssociatedMode;
                }
                finally
                {
                    _currentModifierInstanceLock.ExitReadLock();
                }
            }
        }

        internal static int GetCurrentRatioForTimeouts()
        {
            _currentModifierInstanceLock.EnterReadLock();

            try
            {
                // Restrict derives from the ratio class, so this returns -75 in Restrict mode, the
                // configured percentage in Custom mode, and 0 for None, Maximum or no modifier.
                if (_currentModifierInstance != null && _currentModifierInstance is ServiceQuotasModifierWithSpecificRatio)
                {
                    return (_currentModifierInstance as ServiceQuotasModifierWithSpecificRatio).PercentageForNewValue;
                }
            }
            finally
            {
                _currentModifierInstanceLock.ExitReadLock();
            }

            return 0;
        }

        /// <summary> Retourne une instance <see cref="ServiceQuotasModifierBase"/> associé au mode passé en paramètre. </summary>
        public static ServiceQuotasModifierBase GetOverloadingInstanceForServiceQuotasMode(ServiceQuotasMode mode)
        {
            // Custom gets no instance here because it needs a percentage; callers build a
            // ServiceQuotasModifierWithSpecificRatio directly for it. Any other value, including
            // an undefined number cast to the enum, throws NotImplementedException.
            switch (mode)
            {
                case ServiceQuotasMode.None:
                    return new ServiceQuotasDummyModifierForNoneMode();
                case ServiceQuotasMode.Restrict:
                    return new ServiceQuotasModifierForRestrictMode();
                case ServiceQuotasMode.Maximum:
                    return new ServiceQuotasModifierWithMaxValues();
                case ServiceQuotasMode.Custom:
                    return null;
                default:
                    {
                        throw new NotImplementedException("Le mode demandé n'est pas encore implementé.");
                    }
            }
        }

        /// <summary> Applique le mode demandé par les paramètres de démarrage de l'application, à défaut celui demandé par la configuration de l'application,
        /// à défaut le mode Restrict </summary>
        internal static void ApplyDefaultQuotasModeForDevelopment()
        {
            // The command-line override wins over setup parameters; each source only counts when
            // its mode string is not empty.
            if (CommandLineParametersBase.Default != null && CommandLineParametersBase.Default.OverrideClient != null && !string.IsNullOrEmpty(CommandLineParametersBase.Default.OverrideClient.ServiceQuotasMode))
            {
                var psrMode = ServiceQuotasMode.Restrict;
                // A string that fails to parse skips this source and moves on to the setup
                // parameters instead of failing startup.
                if (Enum.TryParse<ServiceQuotasMode>(CommandLineParametersBase.Default.OverrideClient.ServiceQuotasMode, out psrMode))
                {
                    if (psrMode != ServiceQuotasMode.Custom)
                    {
                        ApplyServiceQuotasMode(psrMode);
                        return;
                    }
                    else
                    {
                        int psrRatio = 0;
                        // Custom needs a non-zero whole-number percentage; a missing, unparsable
                        // or zero value falls through to the next source rather than applying a 0%
                        // ratio.
                        if (!string.IsNullOrWhiteSpace(CommandLineParametersBase.Default.OverrideClient.TimeoutChangeInPercent) && int.TryParse(CommandLineParametersBase.Default.OverrideClient.TimeoutChangeInPercent, out psrRatio))
                        {
                            if (psrRatio != 0)
                            {
                                ChangeServiceQuotasMode(new ServiceQuotasModifierWithSpecificRatio(psrRatio));
                                return;
                            }
                        }
                    }
                }
            }

            // Same rules as the command-line block, applied to the application's setup parameters.
            if (SetupParameters.Default != null && SetupParameters.Default.Client != null && !string.IsNullOrEmpty(SetupParameters.Default.Client.ServiceQuotasMode))
            {
                var psrMode = ServiceQuotasMode.Restrict;
                if (Enum.TryParse<ServiceQuotasMode>(SetupParameters.Default.Client.ServiceQuotasMode, out psrMode))
                {
                    if (psrMode != ServiceQuotasMode.Custom)
                    {
                        ApplyServiceQuotasMode(psrMode);
                        return;
                    }
                    else
                    {
                        int psrRatio = 0;
                        if (!string.IsNullOrWhiteSpace(SetupParameters.Default.Client.TimeoutChangeInPercent) && int.TryParse(SetupParameters.Default.Client.TimeoutChangeInPercent, out psrRatio))
                        {
                            if (psrRatio != 0)
                            {
                                ChangeServiceQuotasMode(new ServiceQuotasModifierWithSpecificRatio(psrRatio));
                                return;
                            }
                        }
                    }
                }
            }

            // Reached when neither source yields a usable mode: Restrict, which cuts a one-minute
            // SendTimeout to 15 seconds.
            ApplyServiceQuotasMode(ServiceQuotasMode.Restrict);
        }

        /// <summary> Applique en choisissant l'instance correspondante au mode. </summary>
        /// <param name="_targetMode"> Le mode à appliquer. </param>
        internal static void ApplyServiceQuotasMode(ServiceQuotasMode _targetMode)
        {
            var instanceForMode = GetOverloadingInstanceForServiceQuotasMode(_targetMode);
            ChangeServiceQuotasMode(instanceForMode);
        }

        internal class ServiceQuotasModeChangedEventArgs : EventArgs
        {
            public ServiceQuotasModifierBase CurrentMode;
        }

        internal delegate void ServiceQuotasModeChangedEventHandler(Object sender, ServiceQuotasModeChangedEventArgs e);

        internal static event ServiceQuotasModeChangedEventHandler ServiceQuotasModeChanged;

        internal static void OnServiceQuotasModeChanged(ServiceQuotasModeChangedEventArgs e)
        {
            if (ServiceQuotasModeChanged != null)
            {
                // The event is static, so the type itself is passed as sender.
                ServiceQuotasModeChanged(typeof(ServiceQuotasModifierBase), e);
            }
        }

        internal static void ChangeServiceQuotasMode(ServiceQuotasModifierBase newModifier)
        {
            _currentModifierInstanceLock.EnterWriteLock();

            try
            {
                // The old modifier is unregistered first so it stops adjusting newly created
                // channels before the new one is registered.
                if (_currentModifierInstance != null)
                {
                    ServiceProvider.Instance.UnRegisterCallingEvents(_currentModifierInstance);
                    _currentModifierInstance = null;
                }
                if (newModifier != null)
                {
                    ServiceProvider.Instance.RegisterCallingEvents(newModifier);
                }
                // Passing null clears the modifier, after which CurrentMode reports None.
                _currentModifierInstance = newModifier;
            }
            finally
            {
                // The write lock is released before the event is raised, so handlers can read
                // CurrentMode without a recursion error. Being in finally, the event and the
                // channel closing also run when registration throws; the event then carries
                // whatever instance ended up in the field.
                _currentModifierInstanceLock.ExitWriteLock();
                OnServiceQuotasModeChanged(new ServiceQuotasModeChangedEventArgs() { CurrentMode = _currentModifierInstance });
                // Called on every mode change, after the event has been raised.
                Runtime.Proxies.ServiceProxyAndChannelWeakReference.CloseAllChannels();
            }

        }

        #region Internal Configuration Interfaces

        public void OnRegister(ServiceProvider owner)
        {
        }

        public void OnUnRegister()
        {
        }

        public void BeforeCall(CallDescription serviceInfos)
        {
        }

        public void AfterCall(CallDescription serviceInfos)
        {
        }

        /// <summary>
        /// The only callback that acts: the current modifier rewrites the binding of each channel
        /// factory it is notified about.
        /// </summary>
        public void OnCreateChannel(ChannelFactory channelFactory)
        {

            // On applique les surcharges dans le modifieur instancié....
            ApplyBindingsAndQuotas(channelFactory);
        }

        #endregion


        internal abstract void ApplyBindingsAndQuotas(ChannelFactory channelFactory);

        public virtual string Description
        {
            get
            {
                return this.AssociatedMode.ToString();
            }
        }
    }

    /// <summary>
    /// Represents None explicitly: registered like the other modifiers, but leaves every binding as
    /// configured.
    /// </summary>
    internal class ServiceQuotasDummyModifierForNoneMode : ServiceQuotasModifierBase
    {
        public override ServiceQuotasMode AssociatedMode
        {
            get
            {
                return ServiceQuotasMode.None;
            }
        }


        public override string Description
        {
            get
            {
                return ("Aucune surcharge, seule la configuration est appliquée.");
            }
        }

        internal override void ApplyBindingsAndQuotas(ChannelFactory channelFactory)
        {
        }
    }

    internal class ServiceQuotasModifierForRestrictMode : ServiceQuotasModifierWithSpecificRatio
    {
        /// <summary>
        /// -75 keeps a quarter of each timeout: 60000 ms becomes 60000 + 60000 × -75 / 100 = 15000
        /// ms, so one minute becomes 15 seconds.
        /// </summary>
        public ServiceQuotasModifierForRestrictMode() : base(-75)
        {
        }

        public override ServiceQuotasMode AssociatedMode
        {
            get { return ServiceQuotasMode.Restrict; }
        }

        public override string Description
        {
            get
            {
                return (string.Format(System.Globalization.CultureInfo.InstalledUICulture, "Ce mode réduit le timeout client (SendTimeout) de {0}% de sa valeur nominale : 1 minute devient {1:g}s.", PercentageForNewValue, GetNewTimeoutValue(TimeSpan.FromMinutes(1), PercentageForNewValue))) + Environment.NewLine + Environment.NewLine + "L'objectif de ce mode est d'être plus exigeant pendant le développement sur les délais de nos traitements côté services afin de limiter le risque de dépassement de délai (TimeoutException) en production lors de de l'execution sur des configurations clients moins performantes." + Environment.NewLine + Environment.NewLine + "Le SendTimeout défini le délai d'attente maximal pour l'ensemble du processus d'appel service (envoie du message de requête et réception du message de réponse).";
            }
        }
    }

    internal class ServiceQuotasModifierWithSpecificRatio : ServiceQuotasModifierBase
    {

        public ServiceQuotasModifierWithSpecificRatio(int ratioInPercent)
        {
            _percentageForNewValue = ratioInPercent;
        }

        readonly int _percentageForNewValue;

        public override ServiceQuotasMode AssociatedMode
        {
            get
            {
                return ServiceQuotasMode.Custom;
            }
        }

        internal int PercentageForNewValue { get { return _percentageForNewValue; } }


        public override string Description
        {
            get
            {
                return (string.Format(System.Globalization.CultureInfo.InstalledUICulture, "Ce mode augmente ou réduit le timeout client (SendTimeout) de {0}% de sa valeur nominale : 1 minute devient {1:g}s.", _percentageForNewValue, GetNewTimeoutValue(TimeSpan.FromMinutes(1), _percentageForNewValue))) + (Environment.NewLine + Environment.NewLine) + "Le SendTimeout défini le délai d'attente maximal pour l'ensemble du processus d'appel service (envoie du message de requête et réception du message de réponse).";
            }
        }


        internal override void ApplyBindingsAndQuotas(ChannelFactory channelFactory)
        {
            if (channelFactory != null && channelFactory.Endpoint != null && channelFactory.Endpoint.Binding != null && channelFactory.Endpoint.Binding.SendTimeout != null)
            {
                // A zero or positive ratio always applies; a negative one applies only when the
                // configured SendTimeout is under 20 minutes. With -75, a 10-minute timeout
                // becomes 2.5 minutes, while a 30-minute one is kept as is.
                if (_percentageForNewValue >= 0 || channelFactory.Endpoint.Binding.SendTimeout.TotalMinutes < 20)
                {
                    // On override les quotas du binding si le timeout 'initial' est inférieur à 20 minutes ...
                    // sinon un timeOut a des chances de se déclancher pour les raisons suivantes : 
                    // "La demande progresse. L'opération prend plus de temps que le SendTimeout de 00:01:00 configuré sur la liaison."
                    channelFactory.Endpoint.Binding.SendTimeout = GetNewTimeoutValue(channelFactory.Endpoint.Binding.SendTimeout, _percentageForNewValue);
                }
            }
        }

        public static TimeSpan GetNewTimeoutValue(TimeSpan originalTimeout, int percentageRatio)
        {
            var originalMilliseconds = originalTimeout.TotalMilliseconds;
            // The percentage is added to the original value: 60 s with +50 gives 60000 + 30000 =
            // 90000 ms, and with -75 gives 15000 ms.
            var newValueInMilliseconds = originalMilliseconds + (originalMilliseconds * percentageRatio / 100d);
            return TimeSpan.FromMilliseconds(newValueInMilliseconds);
        }
    }

    /// <summary> Surcharge le timeout client (SendTimeout) des bindings WCF avec la valeur maximale </summary>
    internal class ServiceQuotasModifierWithMaxValues : ServiceQuotasModifierBase
    {

        public override ServiceQuotasMode AssociatedMode
        {
            get
            {
                return ServiceQuotasMode.Maximum;
            }
        }

        public override string Description
        {
            get { return "Ce mode applique la valeur maximale acceptée par WCF sur le timeout client (SendTimeout). " + Environment.NewLine + Environment.NewLine + "Le SendTimeout défini le délai d'attente maximal pour l'ensemble du processus d'appel service (envoie du message de requête et réception du message de réponse)."; }
        }

        internal override void ApplyBindingsAndQuotas(ChannelFactory channelFactory)
        {
            // On override les quotas du binding !
            channelFactory.Endpoint.Binding.SendTimeout = TimeSpan.FromMilliseconds(System.Int32.MaxValue);
        }
    }
}
