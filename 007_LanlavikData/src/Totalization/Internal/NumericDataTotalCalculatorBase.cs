using System;
using System.Globalization;

namespace Lanlavik.Data.Totalization.Internal
{
    /// <summary>
    /// Calculateur de total numérique : sa valeur courante est un décimal (nul tant qu'aucune
    /// valeur n'a été prise en compte).
    /// </summary>
    public abstract class NumericDataTotalCalculatorBase : DataTotalCalculatorBase
    {
        private decimal? _currentNumericValue;

        protected NumericDataTotalCalculatorBase(ITotalInformation totalInformation)
            : base(totalInformation)
        {
        }

        protected override object InternalCurrentValue
        {
            get { return _currentNumericValue; }
            set { _currentNumericValue = value == null ? (decimal?)null : Convert.ToDecimal(value, CultureInfo.CurrentCulture); }
        }

        /// <summary>Valeur courante du total.</summary>
        public decimal? CurrentNumericValue
        {
            get { return _currentNumericValue; }
        }
    }
}
