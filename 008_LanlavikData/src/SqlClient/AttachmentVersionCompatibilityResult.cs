using System;

using System.Data.SqlClient;

using Lanlavik.Data;
using Lanlavik.Data.Internal;
using Lanlavik.Data.Entities;
using Lanlavik.Data.SqlClient.AttachmentsTools;
using Lanlavik.Data.SqlClient.DataAccess;

using System.Runtime.Caching;
using System.Reflection.Emit;
using System.Drawing.Imaging;
using Lanlavik.Data.Backup;
using Lanlavik.Data.DataAccess;

namespace Lanlavik.Data.SqlClient
{
    /// <summary>
    /// Resultat of the Attachment Version Sql Scripts.
    /// </summary>
    public enum AttachmentVersionCompatibilityResult
    {
        /// <summary>
        /// Normal update: all scripts done properly
        /// </summary>
        Normal,
        /// <summary>
        /// Migration is occuring, update with migration: migration Sql Script have occured.
        /// </summary>
        Migration,
        /// <summary>
        /// Update is incompatible with the current version (some scripts hasn't worked).
        /// </summary>
        Incompatible,
    }
}
