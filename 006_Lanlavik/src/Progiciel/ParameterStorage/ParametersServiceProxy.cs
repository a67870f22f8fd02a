using Lanlavik.ServiceModel;

namespace Lanlavik.Progiciel.ParameterStorage
{
  /// <summary>
  /// Helper to contact <see cref="IParametersService"/>
  /// </summary>
  public class ParametersServiceProxy : ServiceProviderHelper<IParametersService>
  {
  }
}
