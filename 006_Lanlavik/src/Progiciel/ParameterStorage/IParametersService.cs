using Lanlavik.Data;
using Lanlavik.ServiceModel;
using System;
using System.ServiceModel;

namespace Lanlavik.Progiciel.ParameterStorage
{
	/// <summary>
	/// Contrat de service d'accès au service de stockage de paramètres générique
	/// </summary>
  [ServiceContract]
  [StandardFaults]
  public interface IParametersService : IServiceBase
	{
    /// <summary>
    /// Récupération de tous les paramètres sous la forme d'un objet <see cref="ApplicationParameters"/>
    /// </summary>
    /// <param name="parentId">Identifiant du paramètre parent</param>
    /// <param name="concept">Concept à remonter</param>
    /// <returns>Un résultat d'exécution avec les paramètres</returns>
    [OperationContract]
    BusinessResult<ApplicationParameters> GetAllParameters(Guid parentId, string concept);

    /// <summary>
    /// Récupération d'une liste d'id de paramètres par rapport au concept
    /// </summary>
    /// <param name="concept">Concept de recherche id</param>
    /// <returns>Liste d'id</returns>
    [OperationContract]
    BusinessResult<System.Collections.Generic.List<Guid>> GetParametersId(string concept);


    /// <summary>
    /// Creation de paramètres génériques
    /// </summary>
    /// <param name="applicationParameters">Paramètres</param>
    /// <returns>Identifiant de création des paramètres</returns>
    [OperationContract]
    BusinessResult<Guid> Create(ApplicationParameters applicationParameters);

    /// <summary>
    /// Insérer un ensemble de paramètres dans l'application
    /// </summary>
    /// <param name="conceptId">Identifiant du concept en cours</param>
    /// <param name="applicationParameters">Paramètres génériques</param>
    /// <returns>Résultat d'exécution</returns>
    [OperationContract]
    BusinessResult Insert(Guid conceptId, ApplicationParameters applicationParameters);

    /// <summary>
    /// Suppression d'un ensemble de paramètres
    /// </summary>
    /// <param name="conceptId">Identifiant du concept</param>
    /// <returns>Résultat d'exécution</returns>
    [OperationContract]
    BusinessResult Delete(Guid conceptId);

    /// <summary>
    /// Replaces the parameters stored under the concept id; Insert adds a set, Create returns a new
    /// id.
    /// </summary>
    [OperationContract]
    BusinessResult Update(Guid conceptId, ApplicationParameters applicationParameters);
  }
}
