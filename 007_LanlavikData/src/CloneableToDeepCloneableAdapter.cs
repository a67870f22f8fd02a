using System;

namespace Lanlavik.Data
{
	/// <summary>
	/// Adapts a <see cref="System.ICloneable"/> as a <see cref="IDeepCloneable"/>
	/// </summary>
	public class CloneableToDeepCloneableAdapter<T> : ICloneableToDeepCloneableAdapter where T : ICloneable
	{
		/// <summary>
		/// Clones the source through its <see cref="System.ICloneable"/> implementation.
		/// </summary>
		public object Clone(object source)
		{
			// The source must be a T or the cast throws; how deep the copy goes depends on T's
			// Clone.
			return ((T)source).Clone();
		}
	}
}
