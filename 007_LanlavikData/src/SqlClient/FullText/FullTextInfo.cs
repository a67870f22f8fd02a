#region Using Directives

using System;

#endregion

namespace Lanlavik.Data.SqlClient.FullText
{
    /// <summary>
    /// Represents the data containing information about FullText index.
    /// </summary>
    public class FullTextInfo
    {
        /// <summary>
        /// Gets or sets the value indicates whether full-text index is enabled.
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Gets or sets the value indicates to which catalog index belongs.
        /// </summary>
        public string CatalogName { get; set; }

        /// <summary>
        /// Gets or sets the table FullText index is set on.
        /// </summary>
        public string TableName { get; set; }

        /// <summary>
        /// Gets or sets the size of index.
        /// </summary>
        public int IndexSizeMB { get; set; }

        /// <summary>
        /// Gets or sets the value indicates whether index shows
        /// the result with respect to diacritics and accents.
        /// </summary>
        public bool IsAccentSensitive { get; set; }

        /// <summary>
        /// Gets or sets the number of unique values (key) in index.
        /// </summary>
        public int UniqueKeyCount { get; set; }

        /// <summary>
        /// Gets or sets the number of rows (in thousands) in indexed column or table.
        /// </summary>
        public int RowCountThousands { get; set; }

        /// <summary>
        /// Gets or sets the value indicates whether clustered index is required for indexing.
        /// </summary>
        public bool IsClusteredIndexScan { get; set; }

        /// <summary>
        /// Gets or sets the value indicates whether import option for catalog is on or off.
        /// </summary>
        public bool ImportStatus { get; set; }

        /// <summary>
        /// Gets or sets the value indicates the state of index.
        /// </summary>
        public string CurrentState { get; set; }

        /// <summary>
        /// Gets or sets the value indicates whether population operation is paused or not.
        /// </summary>
        public bool IsPaused { get; set; }

        /// <summary>
        /// Gets or sets the value indicates the status of population operation.
        /// </summary>
        public string PopulationStatus { get; set; }

        /// <summary>
        /// Gets or sets the how index is populated.
        /// </summary>
        public string PopulationType { get; set; }

        /// <summary>
        /// Gets or sets the status of population operation.
        /// </summary>
        public string StatusOfPopulation { get; set; }

        /// <summary>
        /// Gets or sets how index is completed.
        /// </summary>
        public string CompletionType { get; set; }

        /// <summary>
        /// Gets or sets the type of population.
        /// </summary>
        public string QueuePopulationType { get; set; }

        /// <summary>
        /// Gets or sets start time of population operation.
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// Gets or sets when indexed population is done.
        /// </summary>
        public DateTime LastPopulated { get; set; }
    }
}
