/*
 * Exposes log text and fills a caller-supplied dictionary with extra string pairs for logging.
 */
using System.Collections.Generic;

namespace Lanlavik.ServiceModel
{
    public interface IServiceApplicationParametersBase
    {
        string ExceptionLogInformation { get; }
        void GetProjectInformationsForLog(IDictionary<string, string> extendedInformations);
    }
}
