using System;
using System.Threading;

namespace Lanlavik.Threading
{
    /// <summary>
    /// Exécute un travail sur un thread du pool et en garde le résultat ou l'erreur.
    /// <see cref="Finished"/> est levé à la fin, avec pour émetteur l'objet donné à <see cref="Start"/>.
    /// </summary>
    public class AsyncWorker<TResult>
    {
        private readonly Func<TResult> _work;
        private readonly ManualResetEvent _done = new ManualResetEvent(true);
        private volatile bool _isRunning;

        /// <summary>Initialise le travail à exécuter.</summary>
        public AsyncWorker(Func<TResult> work)
        {
            Requires.NotNull(work, "work");
            _work = work;
        }

        /// <summary>Levé à la fin du travail (réussi ou non).</summary>
        public event EventHandler Finished;

        /// <summary>Résultat du travail.</summary>
        public TResult Result { get; private set; }

        /// <summary>Erreur levée par le travail, ou null.</summary>
        public Exception Error { get; private set; }

        /// <summary>Vrai pendant l'exécution.</summary>
        public bool IsRunning
        {
            get { return _isRunning; }
        }

        /// <summary>Lance le travail.</summary>
        public void Start(object originalSender)
        {
            lock (_done)
            {
                if (_isRunning)
                {
                    throw new InvalidOperationException("The worker is already running.");
                }
                _isRunning = true;
                _done.Reset();
            }
            ThreadPool.QueueUserWorkItem(state => Run(originalSender));
        }

        private void Run(object originalSender)
        {
            try
            {
                Result = _work();
            }
            catch (Exception ex)
            {
                Error = ex;
            }
            finally
            {
                _isRunning = false;
                _done.Set();
            }
            EventHandler finished = Finished;
            if (finished != null)
            {
                finished(originalSender, EventArgs.Empty);
            }
        }

        /// <summary>Attend la fin du travail.</summary>
        public void Wait()
        {
            _done.WaitOne();
        }
    }
}
