using Lanlavik.Data;
using Lanlavik.ServiceModel;
using System;
using System.ServiceModel;

namespace Lanlavik
{
  /// <summary>
  /// Contrat de service d'accès au service de manipulation de Sql Server
  /// </summary>
  [ServiceContract]
  [StandardFaults]
  public interface ISqlManagementService : IServiceBase
  {
    /// <summary>
    /// Méthode de création de la base locale
    /// </summary>
    /// <param name="logicalBaseName">Nom logique de la base de données</param>
    /// <param name="physicalBaseName">Nom physique de la base de données</param>
    /// <param name="baseSize">Taille alloué à la base</param>
    /// <param name="baseLang">Langue des messages Sql à créer</param>
    /// <param name="br">Résultat de l'execution</param>
    [OperationContract]
    void CreateDatabase(string logicalBaseName, string physicalBaseName, int baseSize, string baseLang, out BusinessResult br);

    /// <summary>
    /// Méthode de récupération de valeurs de paramètres de l'application
    /// </summary>
    /// <param name="name">Nom du paramètre à connaître</param>
    /// <param name="br">Résultat de l'execution</param>
    /// <returns>Valeur du paramètre</returns>
    [OperationContract]
    string GetParameter(string name, out BusinessResult br);

    /// <summary>
    /// Méthode de gestion de l'index avec les valeurs de la doc
    /// </summary>
    /// <param name="baseName">Nom de la base</param>
    /// <param name="br">Résultat de l'execution</param>
    [OperationContract(Name = "MI1")]
    void ManageIndex(string baseName, out BusinessResult br);

    /// <summary>
    /// Méthode de gestion de l'index avec un taux de fragmentation défini
    /// </summary>
    /// <param name="baseName">Nom de la base</param>
    /// <param name="fragmentationLevel1">Seuil de fragmentation déclenchant une réorganisation</param>
    /// <param name="fragmentationLevel2">Seuil de fragmentation déclenchant une reconstruction</param>
    /// <param name="br">Résultat de l'execution</param>
    [OperationContract(Name = "MI2")]
    void ManageIndex(string baseName, int fragmentationLevel1, int fragmentationLevel2, out BusinessResult br);

    /// <summary>
    /// Méthode de gestion de l'index avec un taux de fragmentation et level fillfactor défini
    /// </summary>
    /// <param name="baseName">Nom de la base</param>
    /// <param name="fragmentationLevel1">Seuil de fragmentation déclenchant une réorganisation</param>
    /// <param name="fragmentationLevel2">Seuil de fragmentation déclenchant une reconstruction</param>
    /// <param name="fillFactor">Part des bloquers libre pour les index</param>
    /// <param name="br">Résultat de l'execution</param>
    [OperationContract(Name = "MI3")]
    void ManageIndex(string baseName, int fragmentationLevel1, int fragmentationLevel2, int fillFactor, out BusinessResult br);

    /// <summary>
    /// Méthode de reconstruction des index
    /// </summary>
    /// <param name="baseName">Nom de la base</param>
    /// <param name="br">Résultat de l'execution</param>
    [OperationContract(Name = "RI1")]
    void RebuildIndex(string baseName, out BusinessResult br);

    /// <summary>
    /// Méthode de reconstruction des index avec optimisation des fillfactors
    /// </summary>
    /// <param name="baseName">Nom de la base</param>
    /// <param name="fillFactor">Niveau du fillfactor</param>    
    /// <param name="br">Résultat de l'execution</param>
    [OperationContract(Name = "RI2")]
    void RebuildIndex(string baseName, int fillFactor, out BusinessResult br);

    /// <summary>
    /// Méthode de création d'un checkpoint
    /// </summary>
    /// <param name="br">Résultat de l'execution</param>
    [OperationContract(Name = "CC")]
    void CreateCheckpoint(out BusinessResult br);

    /// <summary>
    /// Execute les post actions pour une base (execution Asynchrone)
    /// </summary>
    [OperationContract(Name = "FD", IsOneWay = true)]
    void FinalizeDatabase();

    /// <summary>
    /// Logge les informations du serveur SQL:
    /// - Edirion
    /// - Version de Sql Server
    /// - Nom du serveur
    /// - Version de l'OS
    /// - Information sur la mémoire du serveur
    /// 
    /// Les logs sont envoyés à la fois dans Nlog ms Tracer et 
    /// dans ms Log imbriquant des logs Sql. Pour récupérer les logs
    /// SQL il faut modifier le fichier de configuration insert_schema.xml pour ajouter 
    /// une ligne de logScript
    /// </summary>
    [OperationContract(IsOneWay = true)]
    void LogSqlServerInformations();
  }
}
