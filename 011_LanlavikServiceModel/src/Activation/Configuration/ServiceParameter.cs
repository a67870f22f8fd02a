/*
 * Groups one service's endpoints, keyed by string, together with two names that internal code
 * sets. The constructor builds the dictionary, so ServiceEndPointCollection is never null. The
 * getter returns that same dictionary, so callers add or remove endpoints on it directly.
 */
using System.Collections.Generic;
using System.Xml.Schema;
using System.Configuration;
using Lanlavik.ServiceModel.Activation.Configuration.Schema;

namespace Lanlavik.ServiceModel.Activation.Configuration 
{
	/// <summary>
	/// Class updated from ptm
	/// </summary>
	public class ServiceParameter 
	{
		#region Public members

		/// <summary>
		/// The keys are unique, so adding an endpoint under an existing key with Add throws.
		/// </summary>
		private readonly Dictionary<string, ServiceEndPoint> _serviceEndPointCollection;
		private string _almostFullName = string.Empty;
		private string _implementationType = string.Empty;

		public Dictionary<string, ServiceEndPoint> ServiceEndPointCollection
		{
			get { return _serviceEndPointCollection; }
		}

		public string AlmostFullName
		{
			get { return _almostFullName; }
			internal set { _almostFullName = value; }
		}

		public string ImplementationType
		{
			get { return _implementationType; }
			internal set { _implementationType = value; }
		}

		#endregion

		#region Initialization

		public ServiceParameter()
		{
			_serviceEndPointCollection = new Dictionary<string, ServiceEndPoint>();
		}

		#endregion
	}
}
