/*
 * Holds a process-wide switch, true by default, that CheckDependOn reads before validating
 * DependOn paths in DEBUG builds. Setting it to false skips that validation for every later
 * metadata build.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace Lanlavik.Data.MetaData
{
    [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "GED")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class TypeMetaDataRepositoryGEDOption
    {
        private static bool _canLaunchCheckDependOn = true;

        public static bool CanLaunchCheckDependOn
        {
            get
            {
                return _canLaunchCheckDependOn;
            }
            set
            {
                _canLaunchCheckDependOn = value;
            }
        }
    }
}
