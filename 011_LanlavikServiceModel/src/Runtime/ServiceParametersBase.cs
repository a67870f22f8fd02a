/*
 * Gives the runtime a typed view of the single static parameters object held by
 * StandardServiceParametersBase.
 */
namespace Lanlavik.ServiceModel.Runtime
{
    using System.Security;
    using System.Security.Cryptography.X509Certificates;
    using System.ServiceModel.Dispatcher;

    using Lanlavik.ServiceModel.Configuration;

    /// <summary>Parameters for a service contract implementation.</summary>
    public class ServiceParametersBase : StandardServiceParametersBase
    {

        #region Constructors and Destructors

        /// <summary>Parameter constructor.</summary>
        /// <param name="side"><see cref="Side" />.</param>
        public ServiceParametersBase(Side side)
            : base(side)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Shares the StandardParameters slot in both directions. The getter casts, so it throws
        /// InvalidCastException if the slot holds a plain StandardServiceParametersBase, which
        /// CreateServiceParameters builds when no type is registered; it returns null while the
        /// slot is empty.
        /// </summary>
        internal static ServiceParametersBase Parameters
        {
            get
            {
                return (ServiceParametersBase)StandardParameters;
            }

            set
            {
                StandardParameters = value;
            }
        }

        #endregion
    }
}
