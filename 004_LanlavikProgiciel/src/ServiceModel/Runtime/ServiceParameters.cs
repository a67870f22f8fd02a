/*
 * Server-side service parameters that add a one-time verbose trace of the runtime environment
 * name. The static Parameters property shares the base class's single slot and casts it back to
 * this type.
 */
using System.Globalization;
using Lanlavik.Diagnostics;
using Lanlavik.ServiceModel.Configuration;
using Lanlavik.ServiceModel.Runtime;

namespace Lanlavik.Progiciel.ServiceModel.Runtime
{
    public class ServiceParameters : ServiceParametersBase
	{
        #region private fields
        private bool _traceDriServiceDone = false;
        #endregion private fields

        #region constructors
        public ServiceParameters(Side side) : base(side)
        {
        }
        #endregion constructors

        #region properties
        /// <summary>
        /// The as cast yields null when the shared slot holds another ServiceParametersBase type.
        /// </summary>
        internal static new ServiceParameters Parameters
        {
            // this new Class dedicated to manager server parameters is really useful with the hosting 
            // in order that the client doesn't have the same functionnality 
            get { return ServiceParametersBase.Parameters as ServiceParameters; }
            set { ServiceParametersBase.Parameters = value; }
        }
        #endregion properties

        #region internal methods

        internal void AddTraceDriServiceDone(string runtimeEnvironment)
		{
			// The flag is per instance, so the message is written once per parameters object;
			// later calls with another environment name write nothing.
			if (!_traceDriServiceDone)
			{
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "**** Utilisation des serveurs '{0}' DRI activé *****", runtimeEnvironment), TraceLevel.Verbose);
				_traceDriServiceDone = true;
			}
		}
        #endregion internal methods

	}
}
