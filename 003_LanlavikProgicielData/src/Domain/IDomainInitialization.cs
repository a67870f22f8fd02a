using Lanlavik.Data;
using System.Collections.Generic;

namespace Lanlavik.Progiciel.Data.Domain
{
    /// <summary>
    /// Fournit le comportement nécessaire à la création et à l'initialisation d'une base de données de données applicatives.
    /// </summary>
    public interface IDomainInitialization
    {
        /// <summary>
        /// Tells how the application database is to be created: from script, from files or from
        /// code.
        /// </summary>
        DataBaseCreationMode ApplicationDataBaseCreationMode { get; }

        /// <summary>
        /// Analyse la base logique indiquée, en fonction du contexte fourni et si besoin retourne des requêtes SQL compatibles avec cette 
        /// analyse.
        /// </summary>
        /// <param name="dbCreationContext">contexte qui possède sous forme de dictionnaire, les informations utiles concernant 
        /// les chaines de connexion existantes ou à créer.</param>
        /// <param name="dataSource">Source de données dans laquelle la base de référence de l'application est rose.</param>
        /// <param name="logicalDataBaseName">Nom de la base de données logique du tool en cours d'initialisation.</param>
        BusinessResult GetDataBaseInitializationByCode(DataBaseCreationContext dbCreationContext, string dataSource, string logicalDataBaseName);

        /// <summary>
        /// Retourne des requêtes SQL destinées à la création ou l'intialisation de la base logique indiquée, en fonction du contexte fourni, du 
        /// serveur et de la database choisi par le client. Les requêtes compatibles retournées, peuvent être executées en fonction de la nature 
        /// de la base (création ou initialisation).
        /// Si ces requêtes sont non nulles et non vides, elles seront utilisés en lieu et place des fichiers de base.
        /// </summary>
        /// <param name="dbCreationContext">Contexte qui possède sous forme de dictionnaire, les informations utiles concernant les
        /// chaines de connexion existantes ou à créer.</param>
        IEnumerable<string> GetDataBaseInitializationSqlRequests(DataBaseCreationContext dbCreationContext);

        /// <summary>
        /// Retourne des informations sur les fichiers de base utilisés par l'application pour l'initialisation ou la création de base de données.
        /// </summary>
        /// <param name="dbCreationContext">Contexte qui possède sous forme de dictionnaire, les informations utiles concernant les
        /// chaines de connexion existantes ou à créer.</param>
        DataBaseFiles GetApplicationDataBaseReferenceFiles(DataBaseCreationContext dbCreationContext);
    }
}
