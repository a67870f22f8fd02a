using Lanlavik.Rights;

namespace Lanlavik.Progiciel
{
    internal static class FunctionHelper
    {
        /// <summary>
        /// Builds a new Function from an id, a label and a right type. Each call returns its own
        /// instance.
        /// </summary>
        internal static Function CreateFunction(string id, string label, RightType right)
        {
            // on crée la fonction
            Function fonction = new Function();

            // on initialise la fonction
            fonction.Id = id;
            fonction.Label = label;
            fonction.RightType = right;

            // on retourne la fonctionnalité créée
            return fonction;
        }
    }
}
