using System;

namespace Lanlavik.Data
{
    /// <summary>
    /// Attribute désignant le context de resource pour la récupération de l'enum pour l'affichage.
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum, AllowMultiple = false)]
    public sealed class EnumDescriptionAttribute : Attribute
    {
		private readonly string _resourceContext;

		public string ResourceContext
		{
			get { return _resourceContext; }
		}

        /// <summary>
        /// Constructeurde EnumDescriptionAttribute.
        /// </summary>
        /// <param name="resourceContext"> resourceContext.</param>
        public EnumDescriptionAttribute(string resourceContext)
        {
            // AttributeUsage limits this to enum types, one per enum. The context is stored as
            // given, null included.
            _resourceContext = resourceContext;
        }

    }
}
