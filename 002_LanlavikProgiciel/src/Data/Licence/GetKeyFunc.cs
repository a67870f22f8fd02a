using System;

namespace Lanlavik.Progiciel.Data.Licence
{
    /// <summary>
    /// Key getter
    /// </summary>
    public delegate Byte[] GetKeyFunc();
}
