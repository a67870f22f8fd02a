/*
 * Treats two domain contexts as equal when both DomainId and DataSetLabel match, and combines
 * their hash codes with XOR.
 */
using System.Collections.Generic;
using Lanlavik;

namespace Lanlavik.Progiciel.Data.Domain
{
	public class DomainContextInformationEqualityComparer : IEqualityComparer<DomainContextInformation>
	{
        public bool Equals(DomainContextInformation x, DomainContextInformation y)
		{
			// Two null arguments return true here; a single null argument is dereferenced below.
			if (ReferenceEquals(x, y))
				return true;

			return (object.Equals(x.DomainId, y.DomainId) && string.Equals(x.DataSetLabel, y.DataSetLabel));
		}

        public int GetHashCode(DomainContextInformation obj)
		{
			Requires.NotNull(obj, "obj");

			int _domainId = obj.DomainId.GetHashCode();
			int _dataSetLabel = (obj.DataSetLabel == null ? 0 : obj.DataSetLabel.GetHashCode());

			return _domainId ^ _dataSetLabel;
		}
	}
}
