using System.Collections.Generic;
using System.IdentityModel.Claims;
using System.IdentityModel.Policy;
using System.Security.Principal;
using Lanlavik.ServiceModel;
using Lanlavik.Diagnostics;
using System.Linq;

namespace Lanlavik.ServiceModel.Security
{
	/// <summary>
	/// Secured identity
	/// </summary>
	public class CustomPrincipalPolicy : IAuthorizationPolicy
	{
		/// <summary>
		/// Evaluates the autorization policy.
		/// </summary>
		/// <param name="evaluationContext">The evaluation context.</param>
		/// <param name="primaryIdentity">The primary identity.</param>
		/// <param name="secondaryIdentity">The secondary identity.</param>
		/// <param name="roles">The roles.</param>
		/// <returns></returns>
		protected bool EvaluateAutorizationPolicy(EvaluationContext evaluationContext, string primaryIdentity, string secondaryIdentity, List<string> roles)
		{
			// With no current service context, the policy fails and adds nothing to the evaluation
			// context.
			if (ServiceContextBase.Current == null)
			{
				return false;
			}
			if (string.IsNullOrEmpty(primaryIdentity))
			{
				return false;
			}
			var primary = new GenericIdentity(primaryIdentity);
			var roleArray = roles.ToArray();
			var principal = new GenericPrincipal(primary, roleArray);
			// Add throws when the key is already present, so evaluating twice against the same
			// context fails here rather than replacing Principal.
			evaluationContext.Properties.Add("Principal", principal);
			evaluationContext.Properties.Add("PrimaryIdentity", primary);
			object obj;
			bool isNew = false;
			if (!(evaluationContext.Properties.TryGetValue("Identities", out obj)))
			{
				obj = new List<IIdentity>();
				isNew = true;
			}

			// An existing "Identities" value that is not a List<IIdentity> gets no identities
			// added.
			var identities = obj as List<IIdentity>;
			if (identities != null)
			{
				identities.Add(primary);
				// An empty secondary identity is skipped, so each call adds one or two identities.
				if (!string.IsNullOrEmpty(secondaryIdentity))
				{
					identities.Add(new GenericIdentity(secondaryIdentity));
				}
			}

			// A new key needs Add; an existing one is written through the indexer.
			if (isNew)
			{
				evaluationContext.Properties.Add("Identities", identities);
			}
			else
			{
				evaluationContext.Properties["Identities"] = identities;
			}

			return true;
		}

		/// <summary>
		/// Evaluates the specified evaluation context.
		/// </summary>
		/// <param name="evaluationContext">The evaluation context.</param>
		/// <param name="state">The state.</param>
		/// <returns></returns>
		public virtual bool Evaluate(EvaluationContext evaluationContext, ref object state)
		{
			// By default every caller gets the fixed name "User", no roles and no secondary
			// identity. Derived classes override this to supply their own.
			return EvaluateAutorizationPolicy(evaluationContext, "User", "", new List<string>());
		}

		/// <summary>
		/// Gets the issuer.
		/// </summary>
		/// <value>The issuer.</value>
		public ClaimSet Issuer => ClaimSet.System;

        /// <summary>
        /// Gets the id.
        /// </summary>
        /// <value>The id.</value>
        public string Id => "IW.ServiceModel.AuthorisationPolicy";
	}
}
