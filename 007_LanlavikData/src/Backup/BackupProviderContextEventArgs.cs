/*
 * Event data for a backup provider's process context. It starts with an empty Guid and a null
 * status, plus a fresh BusinessResult so handlers can add violations without creating one.
 */
using System;
using Lanlavik.Data.Process;

namespace Lanlavik.Data.Backup
{
    public class BackupProviderContextEventArgs : EventArgs
    {
        #region Propriétés

        public Guid IdProcess { get; set; }

        public ProcessStatus ProcessStatus { get; set; }
        
        public BusinessResult BR { get; set; }

        #endregion

        #region Constructeurs et destructeur

        public BackupProviderContextEventArgs()
        {
			IdProcess = Guid.Empty;
			ProcessStatus = null;
            BR = new BusinessResult();
        }        

        #endregion
    }
}
