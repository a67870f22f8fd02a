/*
 * Exposes a contract's name and the name of its implementation type.
 */
namespace Lanlavik.ServiceModel.Configuration
{
    interface IContractForWcf
    {
        string Name { get; }

        string ImplementationType { get; }
    }
}
