using System;
using System.Net;
using System.ServiceModel.Web;

namespace Lanlavik.ServiceModel.Web
{
	/// <summary>
	/// HTTP helper methods
	/// </summary>
	public static class WebServiceHelper
	{
		/// <summary>
		/// Inserts the headers.
		/// </summary>
		public static void InsertHeaders()
		{
			// Must run inside a web operation, because every line reads
			// WebOperationContext.Current.
			WebOperationContext.Current.OutgoingResponse.ContentType = "application/json;charset=UTF-8";

            // Any origin is allowed. Warning is exposed so browser scripts can read the message
            // that ManageKnownErrors writes.
            WebOperationContext.Current.OutgoingResponse.Headers.Add("Access-Control-Allow-Origin", "*");
            WebOperationContext.Current.OutgoingResponse.Headers.Add("Access-Control-Expose-Headers", "Warning");
		}

		/// <summary>
		/// Manages the service exception.
		/// </summary>
		/// <param name="e">The e.</param>
		public static void ManageServiceException(Exception e)
		{
			// A null exception still yields status 500, just without a Warning header.
			ManageKnownErrors(HttpStatusCode.InternalServerError, e?.Message ?? string.Empty);
		}

		/// <summary>
		/// Manages the known errors.
		/// </summary>
		/// <param name="errorCode">The error code.</param>
		/// <param name="errorMessage">The error message.</param>
		public static void ManageKnownErrors(HttpStatusCode errorCode, string errorMessage)
		{
			WebOperationContext.Current.OutgoingResponse.StatusCode = errorCode;

			// An empty message sets only the status code.
			if (!string.IsNullOrEmpty(errorMessage))
			{
				WebOperationContext.Current.OutgoingResponse.Headers.Add(HttpResponseHeader.Warning, errorMessage);
			}
		}
	}
}
