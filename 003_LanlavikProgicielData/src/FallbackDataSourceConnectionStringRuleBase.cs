/*
 * Wraps another connection string rule and completes the connection strings it produces. When a
 * non-empty string has no data source, one is taken from the subclass's GetFallbackDataSource.
 * Cache clearing and the listing of cached strings go straight to the wrapped rule, so this layer
 * keeps no cache of its own.
 */
using Lanlavik.Data;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;

namespace Lanlavik.Progiciel.Data
{
    internal abstract class FallbackDataSourceConnectionStringRuleBase : Lanlavik.Data.ConnectionStringRuleBase
    {
        private Lanlavik.Data.ConnectionStringRuleBase _innerRule;

        #region Constructeurs

        internal FallbackDataSourceConnectionStringRuleBase(Lanlavik.Data.ConnectionStringRuleBase rule)
        {
            Requires.NotNull(rule, "rule");
            this.InnerRule = rule;
        }

        #endregion

        /// <inheritdoc />
        public override string GetConnectionString(Lanlavik.Data.ConnectionType connectionType, Boolean seekForDatabase = true)
        {
            // Example: the inner rule yields "Initial Catalog=Db;Integrated Security=True" with no
            // data source; with fallback "SRV" the result gains "Data Source=SRV". A null or empty
            // string skips parsing and is returned as is.
            String cs = this.InnerRule.GetConnectionString(connectionType, seekForDatabase);
            if (!EnumerableHelper.IsNullOrEmpty(cs))
            {
                SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder(cs);
                if (EnumerableHelper.IsNullOrEmpty(csb.DataSource))
                {
                    csb.DataSource = this.GetFallbackDataSource();
                }
                // The builder rebuilds the string even when a data source was already set, so its
                // text may differ in form from what the inner rule returned.
                cs = csb.ConnectionString;
            }
            return cs;
        }

        /// <inheritdoc />
        public override void ClearCurrentCacheConnectionString()
        {
            this.InnerRule.ClearCurrentCacheConnectionString();
        }

        /// <inheritdoc />
        public override void ClearAllCacheConnectionStrings()
        {
            this.InnerRule.ClearAllCacheConnectionStrings();
        }

        /// <inheritdoc />
        internal override IEnumerable<string> GetCachedConnectionStrings()
        {
            return this.InnerRule.GetCachedConnectionStrings();
        }

        /// <summary>
        /// Called only when the parsed data source is empty, and again on each such call.
        /// </summary>
        internal abstract string GetFallbackDataSource();

        #region Propriétés protégées

        protected Lanlavik.Data.ConnectionStringRuleBase InnerRule
        {
            get { return this._innerRule; }
            set { this._innerRule = value; }
        }

        #endregion
    }
}
