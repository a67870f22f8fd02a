namespace Lanlavik.Progiciel.ServiceModel
{
    /// <summary>
    /// Class de constante pour le ServiceModel
    /// </summary>
    public static class ServiceModelConst
    {

        /// <summary>
        /// Groupe de deployement du WS pour la gestion des licences
        /// </summary>
        public static readonly string IsaLicenceDeplomentGroupName = "ToolsIsaLicence";

        /// <summary>
        /// URL de Licence WS Recette
        /// </summary>
        public static readonly string IsaLicenceTestAddress = "https://demo-licence.vendor.example:8093/IS-Licence_2013/IsaLicenceProxyServiceDeployment/Lanlavik.Progiciel.Licence.IExternalPurchasedLicenceServiceV1.svc";

        /// <summary>
        /// Groupe de deployement du WS pour l'info utilisateur
        /// </summary>
        public static readonly string RalsaVioDeplomentGroupName = "ToolsRalsaVio";

        /// <summary>
        /// URL de ralsavio WS Recette
        /// </summary>
        public static readonly string RalsaVioTestAddress = "http://demo-dashboard.vendor.example/IS-Dashboard/DashboardDeployment/Lanlavik.Progiciel.DashBoard.IRalsaVioServiceV1.svc";

        /// <summary>
        /// Groupe de deployement du WS pour SSO Extranet
        /// </summary>
        public static readonly string SsoExtranetDeploymentGroupName = "SSOExtranet_WebService";

        /// <summary>
        /// URL de SSO Extranet WS Recette
        /// </summary>
        public static readonly string SsoExtranetTestAddress = "https://demo-sso.vendor.example/serviceSSO.svc";

        /// <summary>
        /// Groupe de deployement du WS de Update
        /// </summary>
        public static readonly string IsaUpdateDeplomentGroupName = "ToolsIsaUpdate";

        /// <summary>
        /// URL de Isaupdate WS Recette
        /// </summary>
        public static readonly string IsaUpdateTestAddress = "https://demo-updater.vendor.example/IS-Update/IsaUpdateDeployment/Lanlavik.Deployment.IUpdateServiceV1.svc";

        /// <summary>
        /// Groupe de deployement du WS de Videos d'aide
        /// </summary>
        public static readonly string IsaHelpVideosDeplomentGroupName = "ToolsIsaHelpVideos";

        /// <summary>
        /// URL du WS de video d'aide en recette
        /// </summary>
        public static readonly string HelpVideoDemoAddress = "https://test-videos.vendor.example/IS-Video/IsaVideoDeployment/Lanlavik.Deployment.IVideoServiceV1.svc";

        /// <summary>
        /// URL du WS de video d'aide en production
        /// </summary>
        public static readonly string HelpVideoProdAddress = "https://videos.vendor.example/IS-Video/IsaVideoDeployment/Lanlavik.Deployment.IVideoServiceV1.svc";

        /// <summary>
        /// Groupe de deployement du WS de messaging
        /// </summary>
        public static readonly string MessagingDeploymentGroupName = "IW_MessagingDeployment";

        /// <summary>
        /// URL du WS de de messaging en recette
        /// </summary>
        public static readonly string MessagingTestAddress = "mailing.vendor.example/IsafilNet_V2.asmx";

        /// <summary>
        /// Groupe de déploiement des sondages de satisfaction
        /// </summary>
        public static readonly string SatisfactionSurveyName = "ToolsSatisfactionSurvey";

        /// <summary>
        /// Groupe de déploiement du chat bot
        /// </summary>
        public static readonly string ChatBotName = "ToolsChatBot";

        /// <summary>
        /// URL racine du service des questionnaires de satisfaction en Recette
        /// </summary>
        internal static readonly string SatisfactionSurveyDemoBaseUrl = "https://demo-crm.vendor.example/serviceCRMRest.svc";

        /// <summary>
        /// URL racine du service du chat bot en Recette
        /// </summary>
        internal static readonly string ChatBotDemoUrl = "https://demo-chat.vendor.example/api/Session/InitSession";

        /// <summary>
        /// URL racine du service des questionnaires de satisfaction en preprod
        /// </summary>
        internal static readonly string SatisfactionSurveyPreProdBaseUrl = "https://crm.vendor.example/serviceCRMRest.svc";

        /// <summary>
        /// URL racine du service du chat bot en preprod
        /// </summary>
        internal static readonly string ChatBotPreProdUrl = "https://chat.vendor.example/api/Session/InitSession";
        /// <summary>
        /// URL racine du service des questionnaires de satisfaction en prod
        /// </summary>
        internal static readonly string SatisfactionSurveyProdBaseUrl = "https://crm.vendor.example/serviceCRMRest.svc";

        /// <summary>
        /// URL racine du service du chat bot en prod
        /// </summary>
        internal static readonly string ChatBotProdUrl = "https://chat.vendor.example/api/Session/InitSession";

    }
}
