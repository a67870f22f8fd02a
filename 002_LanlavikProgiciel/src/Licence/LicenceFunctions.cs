/*
 * Exposes the licence-update right as a Function with Read rights, built once and cached. The
 * label is looked up through FrameworkResources when the class is first initialised.
 */
using System.Text;
using Lanlavik.Rights;

namespace Lanlavik.Progiciel.Licence
{
    public static class LicenceFunctions
    {

        public static string RightLicenceUpdate = "RightLicenceUpdate";

        public static string RightLicenceUpdateLabel= FrameworkResources.Instance.GetString("Licence.Licence.RightLicenceUpdateLabel");

        private static Function _rightLicenceUpdateFunction;
        public static Function RightLicenceUpdateFunction
        {
            get
            {
                if (_rightLicenceUpdateFunction == null)
                {
                    // The id and label fields are public and not readonly, so a value assigned to
                    // them before the first read of this property is the one baked into the cached
                    // Function.
                    _rightLicenceUpdateFunction = FunctionHelper.CreateFunction(RightLicenceUpdate, RightLicenceUpdateLabel, RightType.Read);
                }
                return _rightLicenceUpdateFunction;
            }
        }
    }
}
