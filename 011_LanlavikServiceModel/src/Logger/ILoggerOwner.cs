using System.Runtime.CompilerServices;
using Microsoft.Extensions.Logging;

namespace Lanlavik.ServiceModel.Logger
{
    // Moved from MWC since very close to ComponentModel.IDomainLogger, so that any contract can reference this interface in order to inject a custom logger allowing asynchronous calls. 
    public interface ILoggerOwner
    {
        ILogger Logger { get; set; }
    }
}
