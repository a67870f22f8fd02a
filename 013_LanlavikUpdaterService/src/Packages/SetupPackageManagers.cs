using System.IO;
using Lanlavik.Data.Deployment;

namespace Lanlavik.UpdaterService.Packages
{
    /// <summary>
    /// A downloaded setup is already a package (its header was read from it): it is copied as
    /// &lt;file&gt;.dplx in the temp folder for AddPackage to move into the repository, and the
    /// download is then removed with its checksum.
    /// </summary>
    internal class SetupPackageManagerProgram : SetupPackageManagerBase
    {
        internal override string TransformToPackage(string filePath)
        {
            string packagePath = Path.Combine(Path.GetTempPath(), Path.GetFileName(filePath) + DeploymentConst.SetupPackageExtention);
            File.Copy(filePath, packagePath, true);
            // The checksum that a failed import of a package of this name left beside the copy is not this one's.
            File.Delete(packagePath + DeploymentConst.SetupCheckSumExtention);
            return packagePath;
        }

        internal override void CleanPackageSource(string filePath)
        {
            File.Delete(filePath);
            File.Delete(filePath + DeploymentConst.SetupCheckSumExtention);
        }
    }

    /// <summary>
    /// Parameters, test and patch packages arrive in the same form as setups.
    /// </summary>
    internal class SetupPackageManagerParams : SetupPackageManagerProgram
    {
    }

    internal class SetupPackageManagerTest : SetupPackageManagerProgram
    {
    }

    internal class SetupPackageManagerPatch : SetupPackageManagerProgram
    {
    }
}
