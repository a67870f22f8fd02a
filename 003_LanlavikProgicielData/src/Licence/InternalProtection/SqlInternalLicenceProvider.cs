using System.Data.SqlClient;
using System.IO;

using Lanlavik.Data;
using Lanlavik.Data.Internal;
using Lanlavik.Data.SqlClient;

using Lanlavik.Progiciel.Data;

namespace Lanlavik.Progiciel.Data.Licence.InternalProtection {
  /// <summary>
  /// SQL Access Class. Access to database
  /// </summary>
  public static class SqlInternalLicenceProvider {

    /// <summary>
    /// Gets the InternalLicence on the internal protection table of the SQL Server instance on which the connection is set.
    /// </summary>
    /// <param name="br">BusinessResult to build (if Exception encounterned)</param>
    /// <param name="sqlServerDateTimeNow"></param>
    /// <returns></returns>
    /// <exception cref="System.Data.SqlClient.SqlException"></exception>
    public static Stream GetInternalLicence (out BusinessResult br, out System.DateTime sqlServerDateTimeNow) {
      br = new BusinessResult();
      // Local time is only a default; it is replaced by the server time once that has been read.
      sqlServerDateTimeNow = System.DateTime.Now;
      try {
        using (InternalProtectionConnect cnx = new InternalProtectionConnect()) {

          sqlServerDateTimeNow = new SqlHelper(cnx.DataSource).DateTimeNow;

          cnx.Open();
          using (SqlCommand cmd = cnx.CreateSqlCommand("SELECT TOP 1 InternalLicence FROM InternalLicence")) {
            object result;
            try {
              result = cmd.ExecuteScalar();
            }
            catch (SqlException) {
              // la table InternalLicence peut ne pas exister
              return null;
            }
            if (result == System.DBNull.Value) {
              return null;
            }
            else {
              byte[] bResult = (byte[])result;
              // An empty value counts as no licence, like NULL.
              if (EnumerableHelper.IsNullOrEmpty(bResult)) {
                return null;
              }
              else {
                return new MemoryStream(bResult);
              }
            }
          }
        }
      }
      catch (SqlException ex) {
        br.Violations.Add(FrameworkBusinessErrorKinds.ProtectionRef.InternalLicenceRef.ReadInternalLicenceError, BusinessViolationLevel.Error, ResourceTypes.Constant, ex.Message);
        return null;
      }
    }

    /// <summary>
    /// Sets the InternalLicence on the internal protection table of the SQL Server instances.
    /// </summary>
    /// <param name="internalLicence"></param>
    /// <param name="br">BusinessResult to build (if Exception encounterned)</param>
    /// <exception cref="System.Data.SqlClient.SqlException"></exception>
    /// <exception cref="System.ArgumentNullException"></exception>
    /// <exception cref="System.ArgumentOutOfRangeException"></exception>
    /// <exception cref="System.ArgumentException"></exception>
    public static void SetInternalLicence (Stream internalLicence, out BusinessResult br) {
      if (internalLicence == null) {
        throw new System.ArgumentNullException("internalLicence");
      }
      // The stream must be seekable and non-empty, because it is passed as a parameter to several
      // instances.
      if (!internalLicence.CanSeek) {
        throw new System.ArgumentException("The stream can't seeking.", "internalLicence");
      }
      if (internalLicence.Length <= 0) {
        throw new System.ArgumentOutOfRangeException("internalLicence");
      }
      br = new BusinessResult();
      try {
        SqlParameter[] parameters = new SqlParameter[] {
                    SqlParameterHelper.GetParameter("@InternalLicence", internalLicence)
                    };
        var assembly = typeof(SqlInternalLicenceProvider).Assembly;
        using (StreamReader reader = new StreamReader(assembly.GetManifestResourceStream("Lanlavik.Progiciel.Data.Licence.InternalProtection.Ressources.CreateOrUpdateInternalLicence.sql"))) {
          using (InternalProtectionConnect cnx = new InternalProtectionConnect()) {
            InternalProtectionConnect forceConnection = cnx;
            SqlHelper helper = new SqlHelper(forceConnection.DataSource);
            // la table peut ne pas exister.
            helper.ExecuteScriptStream(reader, SqlHelper.MasterBaseName, parameters);
            // Mise à jour sur tous les autres sqlservers connus
            string rawAlias = "";
            string datasource = helper.DataSource;
            if (datasource.Contains("\\")) {
              // For a data source like machine\instance this takes the instance name, so that
              // instance is not updated a second time. A default instance leaves rawAlias empty.
              rawAlias = Path.GetFileName(datasource);
            }

            string machineName = helper.SqlServerMachineName;
            foreach (string instance in SqlHelper.GetServerInstances(machineName)) {
              if (!string.Equals(rawAlias, instance, System.StringComparison.OrdinalIgnoreCase)) {
                // The script reader is rewound before each instance because the previous execution
                // read it to the end.
                reader.BaseStream.Seek(0, SeekOrigin.Begin);
                try {
                  SqlHelper h = new SqlHelper(machineName, instance);
                  // The same parameter array, and therefore the same licence stream, is reused for
                  // every instance.
                  h.ExecuteScriptStream(reader, SqlHelper.MasterBaseName, parameters);
                }
                catch {
                  // On ne lève pas l'exception. On ne fera rien si la connexion à 
                  // l'instance ne peut pas s'établir.
                }
              }
            }
          }
        }
      }
      catch (SqlException ex) {
        br.Violations.Add(FrameworkBusinessErrorKinds.ProtectionRef.InternalLicenceRef.WriteInternalLicenceError, BusinessViolationLevel.Error, ResourceTypes.Constant, ex.Message);
      }
    }
  }
}
