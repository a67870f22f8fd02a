using System;

namespace Lanlavik.Data
{
    /// <summary>
    /// Set temporarily the <see cref="ConnectBase.ThreadConnectionStringRule"/> property in thread context 
    /// This object is useful to ensure that the rule will which it will be replaced with 
    /// will be reset, even if an exception is thrown
    /// </summary>
    internal  class ConnectionStringRuleContext : IDisposable
    {
        /// <summary>
        /// Store the <see cref="ConnectBase.ThreadConnectionStringRule"/> property in thread context which has been replaced
        /// </summary>
        private readonly ConnectionStringRuleBase _previousConnectionStringRule;

        /// <summary>
        /// Set temporarily the <see cref="ConnectBase.ThreadConnectionStringRule"/> property in thread context 
        /// This object is useful to ensure that the rule will which it will be replaced with 
        /// will be reset, even if an exception is thrown
        /// </summary>
        internal ConnectionStringRuleContext(ConnectionStringRuleBase rule)
        {
            //Store the previous connectionStringRule in thread context
            _previousConnectionStringRule = ConnectBase.ThreadConnectionStringRule; 
            //Change the connectionStringRule in thread context
            ConnectBase.ThreadConnectionStringRule = rule; 
        }

        /// <summary>
        /// Set to <see cref="ConnectBase.ThreadConnectionStringRule"/> in thread context the rule which has been replaced
        /// </summary>
        private void RestorePreviousConnectionStringRule()
        {
            // Sets the value back even when it was null, so the thread ends up as it was before
            // the context.
            ConnectBase.ThreadConnectionStringRule = _previousConnectionStringRule;
        }

        #region IDisposable Support
        private bool disposedValue = false; // Pour détecter les appels redondants

        /// <summary>
        /// Set to <see cref="ConnectBase.ThreadConnectionStringRule"/> in thread context the rule which existed before the creation
        /// of this object
        /// </summary>
        /// <param name="disposing"></param>
        internal virtual void Dispose(bool disposing)
        {
            // Restores only once; a second Dispose must not overwrite a rule that was set
            // afterwards.
            if (!disposedValue)
            {
                if (disposing)
                {
                    //We set back the threadConnectionStringRule which has been replaced
                    RestorePreviousConnectionStringRule(); 
                }

                disposedValue = true;
            }
        }

        // Ce code est ajouté pour implémenter correctement le modèle supprimable.
        /// <summary>
        /// Restore the previous <see cref="ConnectBase.ThreadConnectionStringRule"/> in thread context.
        /// Ce code est ajouté pour implémenter correctement le modèle supprimable.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // The class has no finalizer, so this call has no effect here.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
