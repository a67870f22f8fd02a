#region

using System;
using System.Collections;
using Lanlavik.Data.Totalization.Internal;

#endregion

namespace Lanlavik.Data.Totalization
{
	/// <summary>
	/// Holds the registered totals by key and one column information entry per property name.
	/// Totals on the same property share that entry.
	/// </summary>
	public class DataTotal : DataTotalBase
	{
		private readonly TotalInformationCollection _totalInformations;
		private readonly ColumnInformationCollection _columnInformations;

		public DataTotal()
		{
			_totalInformations = new TotalInformationCollection(this);
			_columnInformations = new ColumnInformationCollection(this);
		}

		public DataTotal(IDataTotalNotificationsListener notificationsListener):
			base(notificationsListener)
		{
			_totalInformations = new TotalInformationCollection(this);
			_columnInformations = new ColumnInformationCollection(this);
		}

		/// <summary>
		/// Keys must be unique across all totals. A repeated key throws ArgumentException before
		/// anything is registered.
		/// </summary>
		private void AddTotalInformation(string key, string propertyName, object initialValue,
										 DataTotalCalculatorFactoryBase factory)
		{
			if (TotalInformations.ContainsKey(key))
			{
				throw new ArgumentException("A total with the key " + key + "already exists", key);
			}

			// Reused when another total already targets this property.
			DataTotalColumnInformation columnInformation = _columnInformations.GetOrCreateInformation(propertyName);
			TotalInformation information = new TotalInformation(key, initialValue, factory, columnInformation);
			TotalInformations.Add(information);
		}

		#region Sum

		/// <summary>
		/// Adds a Sum calculator using a specified key and a given initial value
		/// </summary>
		/// <param name="key">The key used for calculating a total using this Sum calculator</param>
		/// <param name="propertyName">The name of the property of a data on which to apply the Sum Calculator</param>
		/// <param name="initialValue">The initial value of the Sum calculator</param>
		public void AddSum(string key, string propertyName, decimal? initialValue)
		{
			// Parameters are checked and the sum factory initialised before AddTotalInformation
			// reads SumFactory.
			InitSum(key, propertyName);
			AddTotalInformation(key, propertyName, initialValue, SumFactory);
		}

		private void InitSum(string key, string propertyName)
		{
			CheckParameters(key, propertyName);
			InitSumFactory();
		}

		private static void CheckParameters(string key, string propertyName)
		{
			// Empty strings are rejected like null, both with ArgumentNullException.
			if (string.IsNullOrEmpty(key))
			{
				throw new ArgumentNullException("key");
			}
			if (string.IsNullOrEmpty(propertyName))
			{
				throw new ArgumentNullException("propertyName");
			}
		}

		/// <summary>
		/// Adds a Sum calculator using a specified key and a given initial value
		/// </summary>
		/// <param name="key">The key used for calculating a total using this Sum calculator</param>
		/// <param name="propertyName">The name of the property of a data on which to apply the Sum Calculator</param>
		/// <param name="initialValue">The initial value of the Sum calculator</param>
		public void AddSum(string key, string propertyName, double? initialValue)
		{
			// Convert.ToDecimal rounds the double to 15 significant digits, so 0.1 becomes exactly
			// 0.1m. NaN, infinities and values beyond the decimal range throw OverflowException.
			decimal? decInitialValue = initialValue.HasValue ? Convert.ToDecimal(initialValue.Value) : (decimal?) null;
			AddSum(key, propertyName, decInitialValue);
		}

		/// <summary>
		/// Adds a Sum calculator using a specified key and no specified initial value
		/// </summary>
		/// <param name="key">The key used for calculating a total using this Sum calculator</param>
		/// <param name="propertyName">The name of the property of a data on which to apply the Sum Calculator</param>
		public void AddSum(string key, string propertyName)
		{
			AddSum(key, propertyName, (decimal?) null);
		}

		/// <summary>
		/// Adds a Sum calculator using the name of the property as key and using a specified initial value
		/// </summary>
		/// <param name="propertyName">The name of the property of a data on which to apply the Sum Calculator</param>
		/// <param name="initialValue">The initial value of the Sum calculator</param>
		public void AddSum(string propertyName, decimal? initialValue)
		{
			// The property name doubles as the key, so a second keyless sum on the same property
			// throws on the duplicate key.
			AddSum(propertyName, propertyName, initialValue);
		}

		/// <summary>
		/// Adds a Sum calculator using the name of the property as key and using a specified initial value
		/// </summary>
		/// <param name="propertyName">The name of the property of a data on which to apply the Sum Calculator</param>
		/// <param name="initialValue">The initial value of the Sum calculator</param>
		public void AddSum(string propertyName, double? initialValue)
		{
			AddSum(propertyName, propertyName, initialValue);
		}

		/// <summary>
		/// Adds a Sum calculator using the name of the property as key and using no specified initial value
		/// </summary>
		/// <param name="propertyName">The name of the property of a data on which to apply the Sum Calculator</param>
		public void AddSum(string propertyName)
		{
			AddSum(propertyName, propertyName, (decimal?) null);
		}

		#endregion

		protected internal override TotalInformationCollection TotalInformations
		{
			get { return _totalInformations; }
		}

		protected internal override ColumnInformationCollection ColumnInformations
		{
			get { return _columnInformations; }
		}

		/// <summary>
		/// Fills the tree property of each total calculator depending on the specified properties
		/// </summary>
		/// <param name="propertyNames">A list of property names whose values will partition the data in order to calculate totals</param>
		public void InitTree(params string[] propertyNames)
		{
			base.InitTree(propertyNames);
		}

		/// <summary>
		/// Calculates a set of totals corresponding to each total calculator of this DataTotal
		/// </summary>
		/// <param name="datas">The list of datas on which the totals will be calculated</param>
		public void InitTotals(IEnumerable datas)
		{
			base.InitTotals(datas);
		}

		/// <summary>
		/// Sets the total value for a specified total key and a specified criteria
		/// This calculation is made by substracting the total previously obtained with the given criteria
		/// to the total value set in this DataTotal for the given total key.
		/// </summary>
		/// <param name="totalKey">The total key</param>
		/// <param name="totalValue">The total value corresponding to the specified criteria</param>
		/// <param name="criterias">The values of the criteria</param>
		public void SetTotal(string totalKey, object totalValue, params object[] criterias)
		{
			base.SetTotal(totalKey, totalValue, criterias);
		}

		/// <summary>
		/// Sets the total value for a specified total key and a specified count and a specified criteria
		/// This calculation is made by substracting the total previously obtained with the given criteria
		/// to the total value set in this DataTotal for the given total key.
		/// </summary>
		/// <param name="totalKey">The total key</param>
		/// <param name="dataCount">The total data count corresponding to the specified criteria</param>
		/// <param name="totalValue">The total value corresponding to the specified criteria</param>
		/// <param name="criterias">The values of the criteria</param>
		public void SetTotal(string totalKey, int dataCount, object totalValue, params object[] criterias)
		{
			base.SetTotal(totalKey, dataCount, totalValue, criterias);
		}

		/// <summary>
		/// Clears the tree structure of the DataTotal which consists of a tree of TotalCriteria
		/// </summary>
		public void ClearTotals()
		{
			base.ClearTotals();
		}

		/// <summary>
		/// Clears the total calculators contained in this DataTotal
		/// </summary>
		public void ClearTree()
		{
			base.ClearTree();
		}

		/// <summary>
		/// Clears oall the totals and all the total calculators
		/// </summary>
		public new void Clear()
		{
			base.Clear();
			if (_totalInformations != null)
			{
				_totalInformations.Clear();
			}
			if (_columnInformations != null)
			{
				_columnInformations.Clear();
			}
		}

		/// <summary>
		/// Execute a clear method that will not check if the data exists in the clear methods
		/// This is supposed to speed up clearing. The only drawback is that the methods SubstractData
		/// and RemoveCriteriaTotal are not supported. Using this method should only be done from a wealth data
		/// behavior OnDeleted method call
		/// </summary>
		public void ClearBeforeRemove()
		{
            // The flag is reset in finally, so an exception from Clear does not leave later clears
            // running in this mode.
            this._isRemoving = true ;
            try
            {
			    Clear();
            }
            finally
            {
                this._isRemoving = false;
            }
		}
	}
}
