using System;
using Lanlavik.Data;
using Lanlavik.Resources;

namespace Lanlavik.Progiciel.Data.PostalAddress
{

    /// <summary>
    /// Differents kinds of location / address
    /// </summary>
	[Flags]
	public enum LocationKinds
    {
        /// <summary>
        /// Cities
        /// </summary>
        Cities = 0x1,
        /// <summary>
        /// Region level2 (called canton in france)
        /// </summary>
        RegionsLevel2 = 0x2,
        /// <summary>
        /// None
        /// </summary>
        None = 0x4
    }
}
