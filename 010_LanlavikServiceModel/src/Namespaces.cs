// Namespaces that files of this assembly name in using directives and that hold none of the
// types those files use; declared here so that the directives resolve.
namespace Lanlavik.ServiceModel.Helper { }
namespace Lanlavik.ServiceModel.Internal { }
namespace Lanlavik.Configuration.Internal.ConfigFile { }
namespace Lanlavik.Data.Tracing { }
namespace ZALNETRO.Data { }
