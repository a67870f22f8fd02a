/*
 * Two endpoint generator kinds, Client and Server, with the fixed values 0 and 1.
 */
namespace Lanlavik.ServiceModel.Configuration
{
    internal enum EndPointGeneratorType
    {
        Client = 0,
        Server = 1
    }
}
