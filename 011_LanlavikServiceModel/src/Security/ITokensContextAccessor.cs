/*
 * Gets or sets the single tokens context held by the implementer.
 */
namespace Lanlavik.ServiceModel.Security
{
    public interface ITokensContextAccessor
    {
        TokensContext TokensContext { get; set; }
    }
}
