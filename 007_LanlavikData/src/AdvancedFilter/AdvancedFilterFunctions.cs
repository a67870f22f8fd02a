/*
 * Exposes the right to use parameters in advanced filters, as a string id constant and a lazily
 * built Rights.Function that takes that id, a French label and the Action right type.
 */
using System;
using Lanlavik.Data.AdvancedFilter;
using Lanlavik.Data.DataDescription;

namespace Lanlavik.Data.AdvancedFilter
{
	public static class AdvancedFilterFunctions
	{
		#region Constants

		/// <summary>
		/// Droit d'utiliser les paramètres dans les filtres avancés.
		/// </summary>
		public const string RightAccessToAdvancedFiltersWithParameters = "RightAccessToAdvancedFiltersWithParameters";

		#endregion

		#region Rights Management

		private static Rights.Function _rightAccessToAdvancedFiltersWithParametersFunction;
		public static Rights.Function RightAccessToAdvancedFiltersWithParametersFunction
		{
			get
			{
				// Built on the first read and stored in the static field, so later reads return
				// that same instance.
				return _rightAccessToAdvancedFiltersWithParametersFunction ??
					   (_rightAccessToAdvancedFiltersWithParametersFunction = new Rights.Function { Id = RightAccessToAdvancedFiltersWithParameters, Label = "Droit d'accès à l'utilisation des paramètres.", RightType = Rights.RightType.Action });
			}
		}

		#endregion
	}
}
