/*
 * Three-state security choice: Default, alongside explicit On and Off.
 */
namespace Lanlavik.ServiceModel.Configuration
{
    internal enum SecurityModeValue
    {
        Default,
        On,
        Off
    }
}
