/*
 * Checks that a ValidationViewException written with BinaryFormatter into a memory stream and read
 * back out of it still carries its message.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Lanlavik.Data;
using Xunit;

namespace Backend.Tests.Data
{
    /// <summary>
    /// ValidationViewException across a serialization boundary.
    /// </summary>
    public class ValidationViewExceptionTests
    {
        [Fact]
        public void TheExceptionSurvivesABinaryRoundTrip()
        {
            var formatter = new BinaryFormatter();
            using (var stream = new MemoryStream())
            {
                formatter.Serialize(stream, new ValidationViewException("Name is required."));
                // Serialize leaves the stream at its end, so without rewinding to 0 Deserialize
                // would find nothing to read.
                stream.Position = 0;

                var copy = (ValidationViewException)formatter.Deserialize(stream);
                Assert.Equal("Name is required.", copy.Message);
            }
        }
    }
}
