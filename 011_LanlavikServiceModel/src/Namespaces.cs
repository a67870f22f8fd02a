// Namespaces that files of this assembly name in using directives and that hold none of the
// types those files use; declared here so that the directives resolve.
namespace Lanlavik.ServiceModel.Activation.Configuration.Schema { }
namespace Lanlavik.ServiceModel.Runtime.Addressing { }
namespace Lanlavik.ServiceModel.Runtime.ApplicationContainers { }
namespace Lanlavik.ServiceModel.Bindings { }
namespace Lanlavik.ServiceModel.Configuration.WCFConfiguration.Binding { }
namespace Lanlavik.ServiceModel.Policy.WCF.IM { }
namespace Lanlavik.Data.Runtime { }
namespace Lanlavik.Data.Internal.ServiceModel { }
namespace Lanlavik.Progiciel.Configuration { }
namespace Lanlavik.SqlManager.Configuration { }
namespace Lanlavik.Progiciel.ExternalContracts { }
