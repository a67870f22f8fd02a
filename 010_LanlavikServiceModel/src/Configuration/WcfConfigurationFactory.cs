using System;
using Lanlavik.ServiceModel.Configuration.Internal;
using Lanlavik.ServiceModel.Runtime;
using System.Configuration;

namespace Lanlavik.ServiceModel.Configuration
{
  /// <summary>
  /// Classe utilitaire pour la manipulation de la configuration Wcf.
  /// renvoie le  type d'implémentation du <see cref="ClientConfigurationBase"/>, 
  /// le type d'implémentation du <see cref="ContractsAndServicesExplorer"/>
  /// le type d'implémentation du <see cref="CustomConfigurationDeployment"/>
  /// le type de <see cref="ProtocolType"/>
  /// Pourra être redéfini pour personnalimser les implementations pour un contexte client.
  /// </summary>
  class WcfConfigurationFactory : ConfigurationFactoryBase
  {
    #region Fields
    static WcfConfigurationFactory _instance;
    #endregion

    #region Singleton
    internal static WcfConfigurationFactory Instance
    {
      get
      {
        // Lazily created and not locked; the setter lets a derived factory replace the instance to
        // customise implementations.
        if (_instance == null)
        {
          _instance = new WcfConfigurationFactory();
        }
        return _instance;
      }
      set
      {
        _instance = value;
      }
    }
    #endregion

    #region ProtéctedInternal Properties : surchargé ici
    /// <summary>
    /// This factory fixes the protocol to Wcf and maps each extension point to its Wcf
    /// implementation type.
    /// </summary>
    protected internal override ProtocolType ProtocolType
    {
      get 
      {
        return ProtocolType.WCF;
      }
    }

    protected internal override Type CustomClientConfigurationType
    {
      get 
      {
        return typeof(WcfClientConfiguration);
      }
    }

    protected internal override Type CustomContractsAndServicesExplorerType
    {
      get 
      {
        return typeof(WcfContractsAndServicesExplorer);
      }
    }

    protected internal override Type ConfigurationDeploymentType
    {
      get
      {
        return typeof(WcfConfigurationDeployment);
      }
    }
    #endregion

    #region ProtéctedInternal Methodes : surchargé ici
    protected internal override void InitializeClientConfiguration(StandardServiceParametersBase serviceParameterBase)
    {
      WcfClientConfiguration.Initialize(serviceParameterBase);
    }
    #endregion
  }
}
