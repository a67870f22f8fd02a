using System;

namespace Lanlavik.Data
{
    /// <summary>
    /// Contient les nom des fichiers physiques de la base de données.
    /// </summary>
    public struct DataBaseFiles
    {
        #region Propriétés

        private string _dataFileName;
        /// <summary>
        /// Gets or sets the data file name.
        /// </summary>
        public string DataFileName
        {
            get { return _dataFileName; }
            set { _dataFileName = value; }
        }

        private string _logFileName;
        /// <summary>
        /// Gets or sets the log file name.
        /// </summary>
        public string LogFileName
        {
            get { return _logFileName; }
            set { _logFileName = value; }
        }

        #endregion Propriétés

        #region IEquatable Members

        /// <summary>
        /// Test l'egalité
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Only a boxed DataBaseFiles can be equal. Null and other types give false.
            if (!(obj is DataBaseFiles))
            {
                return false;
            }

            return Equals((DataBaseFiles)obj);
        }

        /// <summary>
        /// Gets the hash code of this instance.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // A constant keeps hashing consistent with the case-insensitive Equals: values equal
            // under it always share a hash, at the cost of every instance sharing one bucket.
            return 0;
        }

        /// <summary>
        /// Test l'egalité
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(DataBaseFiles other)
        {
            // Names are compared ignoring case under the invariant culture, and two null names are
            // equal. Two default values are therefore equal.
            return string.Equals(DataFileName, other.DataFileName, StringComparison.InvariantCultureIgnoreCase)
                && string.Equals(LogFileName, other.LogFileName, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Operateur ==
        /// </summary>
        /// <param name="dataBaseFiles1"></param>
        /// <param name="dataBaseFiles2"></param>
        /// <returns></returns>
        public static bool operator ==(DataBaseFiles dataBaseFiles1, DataBaseFiles dataBaseFiles2)
        {
            return dataBaseFiles1.Equals(dataBaseFiles2);
        }

        /// <summary>
        /// Operateur !=
        /// </summary>
        /// <param name="dataBaseFiles1"></param>
        /// <param name="dataBaseFiles2"></param>
        /// <returns></returns>
        public static bool operator !=(DataBaseFiles dataBaseFiles1, DataBaseFiles dataBaseFiles2)
        {
            return !dataBaseFiles1.Equals(dataBaseFiles2);
        }

        #endregion IEquatable Members
    }
}
