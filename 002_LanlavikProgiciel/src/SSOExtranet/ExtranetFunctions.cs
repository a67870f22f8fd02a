/*
 * Exposes the extranet access right as a Function with RightType.None and a fixed label. It is
 * built through FunctionHelper.CreateFunction on first read and cached in the private field
 * afterwards.
 */
using Lanlavik.Rights;

namespace Lanlavik.Progiciel.SSOExtranet
{
    public static class ExtranetFunctions
    {

        public static string RightExtranetAccess = "RightExtranetAccess";

        private static Function _rightExtranetAccessFunction;
        public static Function RightExtranetAccessFunction
        {
            get
            {
                if (_rightExtranetAccessFunction == null)
                {
                    _rightExtranetAccessFunction = FunctionHelper.CreateFunction(RightExtranetAccess, "fonctionnalité d'accès à l'extranet Lanlavik sans authentification explicite", RightType.None);
                }
                return _rightExtranetAccessFunction;
            }
        }
    }
}
