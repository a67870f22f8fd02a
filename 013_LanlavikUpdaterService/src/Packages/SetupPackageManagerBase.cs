/*
 * Builds setup packages in the system temp folder from a source file and a setup description, and
 * picks the concrete manager for each package type.
 */
using Lanlavik.Data.Deployment;
using System;
using System.IO;

namespace Lanlavik.UpdaterService.Packages
{
    internal abstract class SetupPackageManagerBase
    {
        internal virtual string TransformToPackage(string filePath, SetupDescription description)
        {
            string fileName = Path.GetFileName(filePath);
            // The package path is the temp folder plus the source file name plus the package
            // extension, so two sources with the same file name map to the same path.
            string packagePath = Path.Combine(Path.GetTempPath(), fileName + DeploymentConst.SetupPackageExtention);
            SetupPackageHelper.CreatePackage(description, fileName, packagePath);
            return packagePath;
        }

        internal abstract string TransformToPackage(string filePath);

        internal abstract void CleanPackageSource(string filePath);
    }

    internal static class SetupPackageManagerFactory
    {
        internal static SetupPackageManagerBase GetSetupPackageManager(SetupPackageType type)
        {
            switch (type)
            {
                case SetupPackageType.Params:
                    return new SetupPackageManagerParams();
                case SetupPackageType.Program:
                    return new SetupPackageManagerProgram();
                case SetupPackageType.Test:
                    return new SetupPackageManagerTest();
                case SetupPackageType.Patch:
                    return new SetupPackageManagerPatch();
                default:
                    // Any type outside the four handled cases throws, with a message from the
                    // framework resources.
                    throw new ArgumentException(FrameworkResources.Instance.GetString("PackageTypeErrorMEssage"));
            }
        }
    }
}
