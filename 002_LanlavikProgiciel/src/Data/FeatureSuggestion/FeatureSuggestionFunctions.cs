/*
 * Lazily creates and caches the Function for the feature suggestion access right, using a label
 * taken from framework resources.
 */
using System.Text;
using Lanlavik.Rights;

namespace Lanlavik.Progiciel.Data.FeatureSuggestion
{
    public static class FeatureSuggestionFunctions
    {
        public static readonly string FeatureSuggestionAccessRight = "FeatureSuggestionAccessRight";
        private static Function _FeatureSuggestionAccessRightFunction;
        /// <summary>
        /// Read once during static initialization of the class, before any getter call, and reused
        /// as the Function's label.
        /// </summary>
        private static readonly string FeatureSuggestionRightLabel = Lanlavik.FrameworkResources.Instance.GetString("Help.Common.FeatureSuggestionAction");

        /// <summary>
        /// Permet d'obtenir la fonction correspondant aux droits d'accès au menu "Soumettre une suggestion"
        /// </summary>
        public static Function FeatureSuggestionAccessRightFunction
        {
            get
            {
                // The Function is built on first access only; later calls return the same
                // instance.
                if (_FeatureSuggestionAccessRightFunction == null)
                {
                    _FeatureSuggestionAccessRightFunction =  FunctionHelper.CreateFunction(FeatureSuggestionAccessRight, FeatureSuggestionRightLabel, RightType.RightManagement);
                }

                return _FeatureSuggestionAccessRightFunction;
            }
        }
    }
    
}
