/*
 * Validates messages whose receivers have or lack an e-mail address, using MessageHelper.Validate
 * and the IsSuccess of its result.
 */
using Lanlavik.Data.Messaging;
using Xunit;

namespace Backend.Tests.Data
{
    /// <summary>
    /// Message validation, one valid and one invalid message.
    /// </summary>
    public class MessageValidationTests
    {
        [Fact]
        public void AReceiverWithoutMailNorMobileMakesTheMessageInvalid()
        {
            var valid = new Message();
            valid.To.Add(new Receiver { FirstName = "Ana", LastName = "Lopez", EMail = "ana@example.org" });
            Assert.True(MessageHelper.Validate(valid).IsSuccess);

            var invalid = new Message();
            // Bob has names but no EMail, and that alone makes the whole message fail.
            invalid.To.Add(new Receiver { FirstName = "Bob", LastName = "Stone" });
            var result = MessageHelper.Validate(invalid);
            Assert.False(result.IsSuccess);
        }

        [Fact]
        public void AReceiverInBlindCopyWithoutMailNorMobileMakesTheMessageInvalid()
        {
            var message = new Message();
            message.To.Add(new Receiver { FirstName = "Ana", LastName = "Lopez", EMail = "ana@example.org" });
            // Receivers in BlindCarbonCopy are checked as well, so a valid To receiver does not
            // save the message.
            message.BlindCarbonCopy.Add(new Receiver { FirstName = "Bob", LastName = "Stone" });
            Assert.False(MessageHelper.Validate(message).IsSuccess);
        }
    }
}
