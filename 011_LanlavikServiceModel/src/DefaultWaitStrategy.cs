using System;
using System.ServiceModel;
using System.Threading;

namespace Lanlavik.ServiceModel
{
    /// <summary>
    /// Stratgie de retry par défaut
    /// </summary>
    internal class DefaultWaitStrategy : IServiceProviderManagementInternalEvents, IServiceProviderManagementEvents
    {
        /// <summary>
        /// Instance unique de la classe
        /// </summary>
        internal static readonly System.Lazy<DefaultWaitStrategy> Instance = new System.Lazy<DefaultWaitStrategy>(() => new DefaultWaitStrategy());

        /// <summary>
        /// Suite Fibonacci permettant de temporiser l'attente
        /// </summary>
        private readonly int[] _fiboDelaysMs = new[] { 0, 500, 1000, 1500, 2500, 4000, 6500, 10500, 17000, 27500, 44500, 72000 };
        
        /// <summary>
        /// Returns false to stop retrying; true after waiting signals another attempt.
        /// </summary>
        public bool OnExceptionCall(Exception ex, int retryCount, ServiceProvider serviceProvider)
        {
            var delayMs = GetDelayMs(retryCount);
            // Retry 0 has a zero delay, so the first call returns false without waiting.
            if (delayMs <= 0)
            {
                return false;
            }

            var waitService = Wait.DefaultWaitService;
            //==> Pour contourner le blocage d'affichage du status window lorsque le thread courant est un thread MTA
            if (Thread.CurrentThread.GetApartmentState() == ApartmentState.STA && waitService != null)
            {
                waitService.EnableWaitStatus();
                try
                {
                    waitService.ShowWaitStatus();
                    Thread.Sleep(delayMs);
                }
                finally
                {
                    // Always hides the status even if showing or sleeping throws.
                    waitService.DisableWaitStatus();
                }
            }
            else
            {
                Thread.Sleep(delayMs);
            }
            return true;
        }

        /// <summary>
        /// Counts past the table end keep the last delay, 72000 ms, e.g. retry 20 also waits 72 s.
        /// </summary>
        private int GetDelayMs(int tryCount)
        {
            if (_fiboDelaysMs.Length > tryCount)
            {
                return _fiboDelaysMs[tryCount];
            }

            return _fiboDelaysMs[_fiboDelaysMs.Length - 1];
        }

        #region IServiceProviderManagementEvents Members
        /// <summary>
        /// Méthode de traitement des évènements non traités remontés par les clients
        /// </summary>
        /// <param name="ex">Evènement remonté</param>
        public void UnhandledServiceException(UnhandledServiceException ex)
        {
            //le comportement normal est juste d'onorer le throw, on n'en a pas besoin dans notre stratégie de retry.
        }
        #endregion
    }
}
