/*
 * Lets an application supply its own user directory to the service.
 */
using Lanlavik.Progiciel.Data.Authentication;
using Lanlavik.ServiceModel;

namespace Lanlavik.Progiciel.ServiceModel
{
    public interface IServiceApplicationParameters
	{

        UserDirectoryBase CustomUserDirectory { get; }

    }
}
