/*
 * Supplies a fixed fallback data source to the base rule, which writes it into any connection
 * string from the wrapped rule that lacks one.
 */
using System;

namespace Lanlavik.Progiciel.Data
{
    internal class FallbackDataSourceConnectionStringRule : FallbackDataSourceConnectionStringRuleBase
    {
        private readonly string _fallbackDataSource;

        #region Constructeurs

        internal FallbackDataSourceConnectionStringRule(Lanlavik.Data.ConnectionStringRuleBase rule, String dataSource)
            : base(rule)
        {
            // Checked before storing; every call to GetFallbackDataSource then returns this same
            // value.
            Requires.NotNull(dataSource, "dataSource");
            this._fallbackDataSource = dataSource;
        }

        #endregion

        internal override string GetFallbackDataSource()
        {
            return this._fallbackDataSource;
        }
    }
}
