/*
 * Queries a list of PDI header lines by key, ignoring case, and splits the list into BEGIN/END
 * blocks. The wrapper keeps a reference to the list it is given, so later changes to that list are
 * seen here.
 */
using System;
using System.Collections.Generic;
using Limilabs.Infrastructure;
using Limilabs.Mail.Appointments;

namespace Limilabs.Mail.PDI
{
	internal class PdiHeaderListWrapper
	{
		private readonly List<PdiHeader> _list;
		public PdiHeaderListWrapper(List<PdiHeader> list)
		{
			_list = list;
		}

		public string GetValue(string key)
		{
			var header = GetHeader(key);
			return header == null ? null : header.Value;
		}

		public PdiHeader GetHeader(string key)
		{
			// Returns only the first match; GetHeaders returns all of them in list order.
			return _list.Find(x => CaseInsensitive.AreEqual(x.Key, key));
		}

    public List<PdiHeader> GetHeaders(string key)
    {
      return _list.FindAll(x => CaseInsensitive.AreEqual(x.Key, key));
    }

		public PdiHeader FindHeader(Predicate<PdiHeader> func)
		{
			return _list.Find(func);
		}

		public List<List<PdiHeader>> Extract(string name)
		{
			var results = new List<List<PdiHeader>>();
			bool extraction = false;
			var list = new List<PdiHeader>();

			// Example: BEGIN:VEVENT, X, END:VEVENT, BEGIN:VEVENT, END:VEVENT gives two lists of
			// three and two headers, each including its BEGIN and END lines. A block with no
			// matching END is never added to the results.
			foreach (var header in _list)
			{
				if (CaseInsensitive.AreEqual(header.Key, "BEGIN") && CaseInsensitive.AreEqual(header.Value, name))
				{
					extraction = true;
				}

				if (extraction)
				{
					list.Add(header);
				}

				if (CaseInsensitive.AreEqual(header.Key, "END") && CaseInsensitive.AreEqual(header.Value, name))
				{
					extraction = false;
					results.Add(list);
					list = new List<PdiHeader>();
				}
			}

			return results;
		}

    public VDateTime GetDateTime(string key)
    {
      PdiHeader header = GetHeader(key);
      if (header == null)
        return null;

      return VDateTime.Parse(header);
    }

    /// <summary>Extracts a numerical value of the given key.</summary>
    public int? GetInt(string key)
    {
      string value = GetValue(key);
      if (value == null)
        return null;

      // A missing key gives null, and a non-numeric value makes int.Parse throw.
      return int.Parse(value);
    }
  }
}
