/*
 * Four rights control the ribbon action buttons for tutorials, version novelties, version
 * requirements and the dashboard. Each is exposed as a Function that is created lazily on first
 * getter access through FunctionHelper.CreateFunction and cached in its own static field.
 */
using Lanlavik.Rights;

namespace Lanlavik.Progiciel.Data.Help
{
    public static class HelpFunctions
    {
        /// <summary>
        /// These public string names are the identifiers passed to CreateFunction, so renaming one
        /// changes the right name the Function is built with.
        /// </summary>
        public static readonly string RightTutorialAction = "RightTutorialAction";
        public static readonly string RightVersionNoveltiesAction = "RightVersionNoveltiesAction";
        public static readonly string RightVersionRequirementsAction = "RightVersionRequirementsAction";
        public static readonly string RightDashBoardToolBarAction = "RightDashBoardToolBarAction";

        private static Function _tutorialActionFunction;
        public static Function TutorialActionFunction
        {
            get
            {
                // A null field means the Function has not been created yet. Once it is set, the
                // same Function is returned for the rest of the process.
                if (_tutorialActionFunction == null)
                {
					// Uses RightType.RightManagement, as the novelties and requirements rights do;
					// only the dashboard right below differs.
					_tutorialActionFunction = FunctionHelper.CreateFunction(RightTutorialAction, "Paramétrage de la visibilité du bouton d'action du ruban permettant l'accès aux tutoriels", RightType.RightManagement);
				}

                return _tutorialActionFunction;
            }
        }

        private static Function _versionNoveltiesActionFunction;
        public static Function VersionNoveltiesActionFunction
        {
            get
            {
                if (_versionNoveltiesActionFunction == null)
                {
					_versionNoveltiesActionFunction = FunctionHelper.CreateFunction(RightVersionNoveltiesAction, "Paramétrage de la visibilité du bouton d'action du ruban permettant l'accès aux nouveautés de la version", RightType.RightManagement);
				}

                return _versionNoveltiesActionFunction;
            }
        }

        private static Function _versionRequirementsActionFunction;
        public static Function VersionRequirementsActionFunction
        {
            get
            {
                if (_versionRequirementsActionFunction == null)
                {
					_versionRequirementsActionFunction = FunctionHelper.CreateFunction(RightVersionRequirementsAction, "Paramétrage de la visibilité du bouton d'action du ruban permettant l'accès aux prérequis de la version", RightType.RightManagement);
				}

                return _versionRequirementsActionFunction;
            }
        }

        private static Function _dashBoardToolBarActionFunction;
        public static Function DashBoardToolBarActionFunction
        {
            get
            {
                if (_dashBoardToolBarActionFunction == null)
                {
					// Unlike the other three rights in this class, this one is created with
					// RightType.Access rather than RightType.RightManagement.
					_dashBoardToolBarActionFunction = FunctionHelper.CreateFunction(RightDashBoardToolBarAction, "Paramétrage de la visibilité du bouton d'action du ruban permettant l'accès aux tableau de bord", RightType.Access);
				}

                return _dashBoardToolBarActionFunction;
            }
        }
    }
}
