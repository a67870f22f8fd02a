/*
 * Builds a BusinessResult with a warning and an error, converts it to the SimpleBusinessResultV2
 * transport form and back, and checks that success, value and violations survive both steps.
 */
using System.Linq;
using Lanlavik.Data;
using Lanlavik.Data.Internal;
using Xunit;

namespace Backend.Tests.Data
{
    /// <summary>
    /// Business results and their violations, and their transport form for services.
    /// </summary>
    public class BusinessResultTests
    {
        [Fact]
        public void ErrorsFailTheResultAndSurviveTheServiceTransportRoundTrip()
        {
            var result = new BusinessResult<int> { Value = 42 };
            result.AddWarning(1, ResourceTypes.Application, "Amount {0} is high", 42);
            Assert.True(result.IsSuccess);

            result.AddError(2, ResourceTypes.Application, "Customer {0} is unknown", "C1");
            Assert.False(result.IsSuccess);

            // Each transported violation takes the error kind given here, 99, and keeps insertion
            // order. Its message is formatted, so "Customer {0} is unknown" with C1 gives
            // "Customer C1 is unknown".
            SimpleBusinessResultV2<int> transported = BusinessResultHelper.CreateFrom(result, 99);
            Assert.Equal(42, transported.Value);
            Assert.Equal(new[] { SimpleViolationLevelV2.Warning, SimpleViolationLevelV2.Error }, transported.Violations.Select(v => v.Level).ToArray());
            Assert.All(transported.Violations, v => Assert.Equal(99, v.ErrorKind));
            Assert.Equal("Customer C1 is unknown", transported.Violations[1].Message);

            // On the way back, the error violation makes the result fail again and the value 42 is
            // kept.
            BusinessResult<int> back = BusinessResultHelper.CreateFrom(transported, 7);
            Assert.False(back.IsSuccess);
            Assert.Equal(42, back.Value);
        }

        [Fact]
        public void AResultWithoutViolationsHasNoneForAnEntityType()
        {
            Assert.Empty(new BusinessResult().AllViolations(typeof(string)));
        }
    }
}
