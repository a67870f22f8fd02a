/*
 * Tests package descriptions. A root description holding a derived container is written by
 * SerializeDescription into a memory stream, read back by DeserializeDescription with the same
 * version, and keeps its concrete types. ControlToGenerate gives each description its own id.
 * NotesRootDescription overrides the type name and the known types that the helper uses for this
 * round trip.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Lanlavik.Data;
using Lanlavik.Data.Package;
using Xunit;

namespace Backend.Tests.Data
{
    /// <summary>
    /// The description of a package written and read back with the types its root declares.
    /// </summary>
    public class ContainerRootDescriptionHelperTests
    {
        [DataContract]
        public class NotesDescription : ContainerDescription
        {
            [DataMember]
            public string Folder { get; set; }
        }

        [DataContract]
        public class NotesRootDescription : ContainerRootDescription
        {
            /// <summary>
            /// Returns this test type's assembly-qualified name and ignores defaultValue.
            /// </summary>
            protected override string GetFulltTypeNameValue(string defaultValue)
            {
                return typeof(NotesRootDescription).AssemblyQualifiedName;
            }

            protected override Collection<Type> GetTypesToKnown(Collection<Type> defaultCollection)
            {
                // Replaces the default collection, so NotesDescription is the only type declared.
                return new Collection<Type> { typeof(NotesDescription) };
            }
        }

        [Fact]
        public void ADescriptionWithADerivedContainerIsWrittenAndReadBack()
        {
            var description = new NotesRootDescription();
            description.AddContainerDescription(new NotesDescription { Folder = "monday" });
            var version = new Version(3, 80);

            using (var stream = new MemoryStream())
            {
                ContainerRootDescriptionHelper.SerializeDescription(description, version, stream);
                // Rewinds the stream; otherwise reading would start at the end of what was just
                // written.
                stream.Position = 0;

                var copy = ContainerRootDescriptionHelper.DeserializeDescription(stream, version);
                Assert.IsType<NotesRootDescription>(copy);
                Assert.Equal("monday", Assert.IsType<NotesDescription>(copy.ContainerDescriptions.Single()).Folder);
            }
        }

        [Fact]
        public void EachDescriptionCheckedToGenerateGetsAnIdOfItsOwn()
        {
            var first = new ContainerRootDescription { UserName = "ana", IdProvider = Guid.NewGuid() };
            // Same user and provider as the first, so only the generated id can tell the two
            // apart.
            var second = new ContainerRootDescription { UserName = "ana", IdProvider = first.IdProvider };
            var result = new BusinessResult();
            // Both checks report into one BusinessResult, so IsSuccess covers the two of them.
            first.ControlToGenerate(result);
            second.ControlToGenerate(result);
            Assert.True(result.IsSuccess);
            Assert.NotEqual(Guid.Empty, first.Id.Value);
            Assert.NotEqual(first.Id, second.Id);
        }
    }
}
