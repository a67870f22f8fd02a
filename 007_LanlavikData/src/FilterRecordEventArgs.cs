namespace Lanlavik.Data
{
    using System;

    /// <summary>
    /// Paramètres de l'évenement FilterRecord.
    /// </summary>
    public class FilterRecordEventArgs : EventArgs
    {
        /// <summary>
        /// Records are accepted unless a handler sets Accept to false.
        /// </summary>
        private bool _accept = true;

        /// <summary>
        /// Constructeur
        /// </summary>
        public FilterRecordEventArgs() { }

        #region Accept

        /// <summary>
        /// Permet de savoir si on accepte l'enregistrement 
        /// </summary>
        public bool Accept
        {
            get { return _accept; }
            set { _accept = value; }
        }

        #endregion
    }
}
