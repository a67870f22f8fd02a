/*
 * A lazily created single factory that remembers one registered provider type and builds a new
 * instance of it on each CreateInstance call.
 */
using System;

namespace Lanlavik.Progiciel.Data.PdfSignature
{
    internal class JeSignExpertAuthenticationFormFactory
    {
        private Type _authenticationFormProvider;

        private static JeSignExpertAuthenticationFormFactory _instance;

        internal static JeSignExpertAuthenticationFormFactory Instance
        {
            get
            {
                return _instance ?? (_instance = new JeSignExpertAuthenticationFormFactory());
            }
        }

        /// <summary>
        /// The new() constraint guarantees the parameterless constructor Activator needs;
        /// registering again replaces the earlier type.
        /// </summary>
        internal void Register<T>() where T: IJeSignExpertAuthenticationFormProvider, new()
        {
            this._authenticationFormProvider = typeof(T);
        }

        internal IJeSignExpertAuthenticationFormProvider CreateInstance()
        {
            // Before any Register call the type is null, and Activator.CreateInstance throws
            // ArgumentNullException.
            return (IJeSignExpertAuthenticationFormProvider)Activator.CreateInstance(this._authenticationFormProvider);
        }
    }
}
