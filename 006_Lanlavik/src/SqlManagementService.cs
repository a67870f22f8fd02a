using Lanlavik.Data;
using Lanlavik.Data.SqlClient;
using Lanlavik.Diagnostics;
using Lanlavik.ServiceModel;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;

namespace Lanlavik
{
  /// <summary>
  /// Service de manipulation de Sql Server : chaque opération est confiée à <see cref="SqlHelper"/>
  /// sur la source de données de la connexion par défaut du service.
  /// </summary>
  public class SqlManagementService : ServiceBase, ISqlManagementService
  {
    public void CreateDatabase(string logicalBaseName, string physicalBaseName, int baseSize, string baseLang, out BusinessResult br)
    {
      br = Execute(sqlHelper => sqlHelper.CreateBase(logicalBaseName, physicalBaseName, baseSize, baseLang));
    }

    public string GetParameter(string name, out BusinessResult br)
    {
      string value = null;
      br = Execute(sqlHelper => value = sqlHelper.GetParameter(name));
      return value;
    }

    public void ManageIndex(string baseName, out BusinessResult br)
    {
      br = Execute(sqlHelper => sqlHelper.ManageIndex(baseName));
    }

    public void ManageIndex(string baseName, int fragmentationLevel1, int fragmentationLevel2, out BusinessResult br)
    {
      br = Execute(sqlHelper => sqlHelper.ManageIndex(baseName, fragmentationLevel1, fragmentationLevel2));
    }

    /// <summary>
    /// SqlHelper ne gère pas de fillfactor : l'opération n'a pas de classe qui la réalise.
    /// </summary>
    public void ManageIndex(string baseName, int fragmentationLevel1, int fragmentationLevel2, int fillFactor, out BusinessResult br)
    {
      throw new NotSupportedException("SqlHelper manages indexes without a fill factor.");
    }

    public void RebuildIndex(string baseName, out BusinessResult br)
    {
      br = Execute(sqlHelper => sqlHelper.RebuildIndex(baseName));
    }

    /// <summary>
    /// SqlHelper ne gère pas de fillfactor : l'opération n'a pas de classe qui la réalise.
    /// </summary>
    public void RebuildIndex(string baseName, int fillFactor, out BusinessResult br)
    {
      throw new NotSupportedException("SqlHelper rebuilds indexes without a fill factor.");
    }

    /// <summary>
    /// Sans nom de base, la procédure de checkpoint prend sa base par défaut.
    /// </summary>
    public void CreateCheckpoint(out BusinessResult br)
    {
      br = Execute(sqlHelper => sqlHelper.CreateCheckpoint(null));
    }

    /// <summary>
    /// Aucune classe ne porte les post actions d'une base.
    /// </summary>
    public void FinalizeDatabase()
    {
      throw new NotSupportedException("No class carries the post actions of a database.");
    }

    public void LogSqlServerInformations()
    {
      foreach (KeyValuePair<string, string> information in new SqlHelper().GetServerInstanceInformations())
      {
        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0}: {1}", information.Key, information.Value), TraceLevel.Info);
      }
    }

    /// <summary>
    /// Les erreurs Sql, seules ou portées par une <see cref="SqlHelperException"/>, reviennent dans le
    /// résultat, analysées par <see cref="SqlExceptionHandler"/>.
    /// </summary>
    private static BusinessResult Execute(Action<SqlHelper> operation)
    {
      var br = new BusinessResult();
      try
      {
        operation(new SqlHelper());
      }
      catch (SqlException exception)
      {
        SqlExceptionHandler.Analyze(exception, br);
      }
      catch (SqlHelperException exception)
      {
        SqlExceptionHandler.Analyze(exception.InnerException as SqlException, br);
      }
      return br;
    }
  }
}
