/*
 * Checks that TokensContext finds tokens by tenant value rather than by instance, and that a
 * declared correlation lets an associated tenant read, and clear, the tokens of its main tenant.
 */
using Lanlavik.ServiceModel.Security;
using Xunit;

namespace Backend.Tests.ServiceModel
{
    public class TokensContextTests
    {
        [Fact]
        public void Tokens_are_kept_per_tenant_value_and_an_associated_tenant_reads_its_main_tenant_tokens()
        {
            var context = new TokensContext();
            var main = (TenantScheme)("IP", "12", "Main", "bob");
            var associated = (TenantScheme)("IP", "12", "Other", "bob");

            context.SaveTokens("access-1", "refresh-1", main);

            Assert.Equal("access-1", context.ReadAccessToken((TenantScheme)("IP", "12", "Main", "bob")));
            Assert.Equal(string.Empty, context.ReadAccessToken(associated));

            context.DeclareCorrelation(associated, main);
            Assert.Equal("access-1", context.ReadAccessToken(associated));
            // Reading follows the correlation, but HasToken reports only tokens saved under this
            // tenant itself.
            Assert.False(context.HasToken(associated));

            // Clearing through the associated tenant removes the main tenant's tokens.
            context.ClearTokens(associated);
            Assert.False(context.HasToken(main));
        }
    }
}
