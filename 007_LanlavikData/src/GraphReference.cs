using System.Collections.Generic;

namespace Lanlavik.Data
{
	/// <summary>
	/// A two-way map: the reversed view lets a value be found by value and its key returned.
	/// </summary>
	internal class GraphReference : Dictionary<object, object>
	{
		private Dictionary<object, object> _graphReversed = null;

		public GraphReference()
			: base()
		{
		}

		private GraphReference(GraphReference graph)
			:base(graph)
		{
		}

		private Dictionary<object, object> GraphReversed
		{
			get
			{
				// The reversed map is built lazily and thrown away by Add, Remove, Clear and
				// the indexer setter; two keys with the same value make this throw.
				if (_graphReversed == null)
				{
					this._graphReversed = new Dictionary<object, object>();
					foreach (KeyValuePair<object, object> pair in this)
					{
						_graphReversed.Add(pair.Value, pair.Key);
					}
				}
				return this._graphReversed;
			}
		}

		public GraphReference ToGraphReference()
		{
			// The copy shares the key and value objects and starts with no reversed map.
			return new GraphReference(this);
		}

		internal bool TryGetKey(object value, out object key)
		{
			return this.GraphReversed.TryGetValue(value, out key);
		}

		/// <summary>
		/// These hide, and do not override, the base members, so a call through a Dictionary
		/// reference skips clearing the reversed map.
		/// </summary>
		public new void Add(object key, object value)
		{
			this._graphReversed = null;
			base.Add(key, value);
		}

		public new bool Remove(object key)
		{
			this._graphReversed = null;
			return base.Remove(key);
		}

		public new object this[object key]
		{
			get { return base[key]; }
			set { this._graphReversed = null; base[key] = value; }
		}

		public new void Clear()
		{
			this._graphReversed = null;
			base.Clear();
		}
	}
}
