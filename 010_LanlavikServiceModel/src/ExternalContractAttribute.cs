namespace Lanlavik.ServiceModel
{
    using System;

    /// <summary>
    /// Indique qu'un contrat est une interface externe.
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface, AllowMultiple = false, Inherited = true)]
    public sealed class ExternalContractAttribute : Attribute
    {
        /// <summary>
        /// Constructeur de l'attribut qui indique qu'un contrat est une interface externe.
        /// </summary>
        public ExternalContractAttribute()
        {
            // No instructions needed.
        }
    }
}
