/*
 * Packs a content folder and a SetupDescription into a package file with
 * SetupPackageHelper.CreatePackage. GetDescription then reads the description back, and
 * ExtractPackage unpacks the files and also returns the description. Each test builds its own
 * folder under the temp path and deletes it in finally. The cases are a plain package, an
 * extraction into a folder that already holds files, and a package written after an executable
 * stub.
 */
using System;
using System.IO;
using System.Linq;
using Lanlavik.Data.Deployment;
using Xunit;

namespace Backend.Tests.Data
{
    /// <summary>
    /// A setup package built from a content folder, its description read back, and its content extracted.
    /// </summary>
    public class SetupPackageTests
    {
        [Fact]
        public void APackageCarriesItsDescriptionAndItsFolderContent()
        {
            string root = Path.Combine(Path.GetTempPath(), "setup-" + Guid.NewGuid().ToString("N"));
            string content = Path.Combine(root, "content");
            Directory.CreateDirectory(Path.Combine(content, "bin"));
            File.WriteAllText(Path.Combine(content, "setup.ini"), "[setup]\r\nname=demo");
            File.WriteAllBytes(Path.Combine(content, "bin", "tool.dll"), new byte[] { 1, 2, 3, 4 });
            string package = Path.Combine(root, "demo.pkg");
            try
            {
                var description = new SetupDescription { Title = "Demo", ApplicationName = "DemoApp", Version = "1.2.3" };
                description.OSVersions.Add("Windows 10");
                // The whole content folder goes in, subfolders included, as the extracted
                // bin/tool.dll shows.
                SetupPackageHelper.CreatePackage(description, content, package);
                Assert.True(File.Exists(package));

                // The description is read without extracting anything.
                SetupDescription read = SetupPackageHelper.GetDescription(package);
                Assert.Equal("Demo", read.Title);
                Assert.Equal("1.2.3", read.Version);

                string target = Path.Combine(root, "out");
                // ExtractPackage recreates the folder tree under target and returns the stored
                // description, OSVersions included.
                Assert.Equal(new[] { "Windows 10" }, SetupPackageHelper.ExtractPackage(package, target).OSVersions);
                Assert.Equal("[setup]\r\nname=demo", File.ReadAllText(Path.Combine(target, "setup.ini")));
                Assert.Equal(new byte[] { 1, 2, 3, 4 }, File.ReadAllBytes(Path.Combine(target, "bin", "tool.dll")));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void AFailedExtractionLeavesAnExistingFolderInPlace()
        {
            string root = Path.Combine(Path.GetTempPath(), "setup-" + Guid.NewGuid().ToString("N"));
            string content = Directory.CreateDirectory(Path.Combine(root, "content")).FullName;
            File.WriteAllText(Path.Combine(content, "setup.ini"), "[setup]");
            string package = Path.Combine(root, "demo.pkg");
            // The target exists already; it holds a setup.ini, which the package also contains,
            // and a notes.txt, which it does not.
            string target = Directory.CreateDirectory(Path.Combine(root, "out")).FullName;
            File.WriteAllText(Path.Combine(target, "setup.ini"), "[old]");
            File.WriteAllText(Path.Combine(target, "notes.txt"), "mine");
            try
            {
                SetupPackageHelper.CreatePackage(new SetupDescription { Title = "Demo", Version = "1.0" }, content, package);
                // ThrowsAny accepts any IOException subtype, and after the failure the file that
                // is not from the package must still be there.
                Assert.ThrowsAny<IOException>(() => SetupPackageHelper.ExtractPackage(package, target));
                Assert.Equal("mine", File.ReadAllText(Path.Combine(target, "notes.txt")));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void ASelfExtractingPackageIsReadAfterItsStub()
        {
            string root = Path.Combine(Path.GetTempPath(), "setup-" + Guid.NewGuid().ToString("N"));
            string content = Directory.CreateDirectory(Path.Combine(root, "content")).FullName;
            File.WriteAllText(Path.Combine(content, "setup.ini"), "[setup]");
            string stub = Path.Combine(root, "stub.exe");
            // A 3000-byte stub beginning with MZ, the header marker of a Windows executable.
            byte[] stubBytes = new byte[3000];
            stubBytes[0] = (byte)'M';
            stubBytes[1] = (byte)'Z';
            File.WriteAllBytes(stub, stubBytes);
            string package = Path.Combine(root, "demo.exe");
            try
            {
                var infos = new PackageExecutionInfos { CommandLine = "setup.exe /quiet", Version = "1.0" };
                // Given a stub and execution infos, the package begins with the unchanged stub
                // bytes, and the package data follows them.
                SetupPackageHelper.CreatePackage(new SetupDescription { Title = "Demo", Version = "2.0" }, content, package, stub, infos);
                Assert.Equal(stubBytes, File.ReadAllBytes(package).Take(stubBytes.Length));

                // GetDescription and ExtractPackage still find the data after the stub. The
                // version read is the description's 2.0, not the execution infos' 1.0.
                Assert.Equal("2.0", SetupPackageHelper.GetDescription(package).Version);
                string target = Path.Combine(root, "out");
                SetupPackageHelper.ExtractPackage(package, target);
                Assert.Equal("[setup]", File.ReadAllText(Path.Combine(target, "setup.ini")));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
