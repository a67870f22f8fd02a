using System;
using System.Runtime.Serialization;
using Lanlavik.Data.Internal;

namespace Lanlavik.Data
{
	/// <summary>
	/// Récupère ou filtre les violations métiers. Voir <see cref="Lanlavik.Data.Internal.BusinessViolationCollectionBase"/> pour plus de détails
	/// </summary>
	[Serializable]
	[CollectionDataContract]
	[KnownType(typeof(BusinessViolation))]
	public class BusinessViolationCollection : BusinessViolationCollectionBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="BusinessViolationCollection"/> class.
		/// </summary>
		/// <param name="entityRefKey">The entity ref key.</param>
		public BusinessViolationCollection(EntityKey entityRefKey)
			: base(entityRefKey) { }
		/// <summary>
		/// Initializes a new instance of the <see cref="BusinessViolationCollection"/> class.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		public BusinessViolationCollection(String propertyName)
			: base(propertyName) { }
		/// <summary>
		/// Initializes a new instance of the <see cref="BusinessViolationCollection"/> class.
		/// </summary>
		public BusinessViolationCollection() { }


		/// <summary>
		/// Sorts the specified type of sorting.
		/// </summary>
		/// <param name="typeOfSorting">The type of sorting.</param>
		public void SortBy(int typeOfSorting)
		{
		}

		/// <summary>
		/// Merges the specified result temp with the current instance.
		/// </summary>
		/// <param name="resultTemp">The result temp to merge.</param>
		/// <returns>The result of the merge.</returns>
		public BusinessViolationCollection Merge(BusinessViolationCollection resultTemp)
		{
			BusinessViolationCollection result = new BusinessViolationCollection();

			// this is never null inside an instance method, so the merge always adds into the
			// current collection and returns it.
			if (this == null)
			{
				result = resultTemp;
			}
			else
			{
				result = this;
				if (resultTemp != null)
				{
					// Merged violations are the same objects as in resultTemp, and their
					// PropertyName is overwritten when this collection has one.
					foreach (BusinessViolation rVal in resultTemp)
					{
						result.Add(rVal);
						if (!String.IsNullOrEmpty(PropertyName))
						{
							rVal.PropertyName = PropertyName;
						}
					}
				}
			}
			return result;
		}
	}
}
