/*
 * Keeps two growable lists of endpoints gathered from external sources, shared by the process
 * through Instance: one for service-manager endpoints and one for other service endpoints. Each
 * list is created on first access and grows only through its Add method. The read-only properties
 * return the live lists rather than copies, so endpoints added later also appear through a list
 * reference already handed out.
 */
using System.Collections.Generic;
using Lanlavik.ServiceModel.Activation.Configuration;

namespace Lanlavik.ServiceModel
{
    internal class ExternalServiceEndpointsCollections
    {
        #region Singleton

        private static ExternalServiceEndpointsCollections _instance;

        private ExternalServiceEndpointsCollections()
        {
        }

        /// <summary>
        /// Singleton
        /// </summary>
        internal static ExternalServiceEndpointsCollections Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new ExternalServiceEndpointsCollections();
                return _instance;
            }
        }

        #endregion

        #region Cache (Custom)

        /// <summary>
        /// Gets the service managers from external system.
        /// </summary>
        /// <returns>Collection of ServiceEndpoints</returns>
        internal IReadOnlyList<ServiceEndPoint> ExternalServiceManagerEndPoints
        {
            get
            {
                // Returns the same list object AddServiceManagerEndpoint adds to, typed as
                // read-only.
                return ServiceManagerEndPoints;
            }            
        }

        internal void AddServiceManagerEndpoint(ServiceEndPoint serviceEndPoint)
        {
            // Runs outside the lock, which only guards creation of the list. Add does no duplicate
            // check, so adding the same endpoint twice lists it twice.
            ServiceManagerEndPoints.Add(serviceEndPoint);
        }

        List<ServiceEndPoint> _externalServiceManagerEndPoints = null;

        /// <summary>
        /// Static, while the lists are per-instance fields. It guards creation of the
        /// service-manager list only.
        /// </summary>
        private static readonly object _externalServiceManagerEndPointsLock = new object();

        private List<ServiceEndPoint> ServiceManagerEndPoints
        {
            get
            {
                lock (_externalServiceManagerEndPointsLock)
                {
                    if (_externalServiceManagerEndPoints == null)
                        _externalServiceManagerEndPoints = new List<ServiceEndPoint>();
                }
                return _externalServiceManagerEndPoints;
            }
        }


        /// <summary>
        /// Gets the service endpoints from external system.
        /// </summary>
        /// <returns>Collection of ServiceEndpoints</returns>
        internal IReadOnlyList<ServiceEndPoint> ExternalServiceEndPoints
        {
            get
            {
                return ServiceEndPoints;
            }
        }

        internal void AddServiceEndpoint(ServiceEndPoint serviceEndPoint)
        {
            // No duplicate check here either. An endpoint added twice appears twice.
            ServiceEndPoints.Add(serviceEndPoint);
        }

        List<ServiceEndPoint> _externalServiceEndPoints = null;

        private List<ServiceEndPoint> ServiceEndPoints
        {
            get
            {
                // Created without the lock that guards the service-manager list.
                if (_externalServiceEndPoints == null)
                    _externalServiceEndPoints = new List<ServiceEndPoint>();
                return _externalServiceEndPoints;
            }
        }

        #endregion
    }
}
