using Lanlavik.Progiciel.Data.Authentication;
using Lanlavik.ServiceModel;
using System;

namespace Lanlavik.Progiciel.ServiceModel
{
    /// <summary>
    /// Customizable behaviors reflecting versions and adaptability of the service layer.
    /// </summary>
    public class ServiceApplicationParameters : ServiceApplicationParametersBase, IServiceApplicationParameters
    {
        /// <summary>
        /// Gets a reference on your own implementation of UserDirectory for client's AD integration.
        /// </summary>
        public virtual UserDirectoryBase CustomUserDirectory => throw new NotImplementedException("Si le paramètre UserDirectoryType est défini à \"Custom\", il faut surcharger le getter de ServiceApplication.CustomUserDirectory");
    }
}
