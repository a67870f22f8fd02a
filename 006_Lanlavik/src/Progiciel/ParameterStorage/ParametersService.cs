using Lanlavik.Data;
using Lanlavik.ServiceModel;
using System;
using System.Collections.Generic;

namespace Lanlavik.Progiciel.ParameterStorage
{
  /// <summary>
  /// Service de stockage de paramètres génériques. Aucune classe du back end ne stocke les
  /// <see cref="ApplicationParameters"/> : chaque opération le dit.
  /// </summary>
  public class ParametersService : ServiceBase, IParametersService
  {
    private const string NoStorage = "No class of the back end stores the application parameters.";

    public BusinessResult<ApplicationParameters> GetAllParameters(Guid parentId, string concept)
    {
      throw new NotSupportedException(NoStorage);
    }

    public BusinessResult<List<Guid>> GetParametersId(string concept)
    {
      throw new NotSupportedException(NoStorage);
    }

    public BusinessResult<Guid> Create(ApplicationParameters applicationParameters)
    {
      throw new NotSupportedException(NoStorage);
    }

    public BusinessResult Insert(Guid conceptId, ApplicationParameters applicationParameters)
    {
      throw new NotSupportedException(NoStorage);
    }

    public BusinessResult Delete(Guid conceptId)
    {
      throw new NotSupportedException(NoStorage);
    }

    public BusinessResult Update(Guid conceptId, ApplicationParameters applicationParameters)
    {
      throw new NotSupportedException(NoStorage);
    }
  }
}
