using System;
using System.IO;
using System.Data.SqlClient;

using Lanlavik.Data;
using Lanlavik.Data.Internal;
using Lanlavik.Data.SqlClient;

namespace Lanlavik.Progiciel.Data.Licence
{
  /// <summary>
  /// SQL Access Class. Access to database The user gets the machine id in the registry.
  /// </summary>
  public static class SqlMachineIdProvider
  {
    /// <summary>
    /// Get the machine Id from SQL Server.
    /// </summary>
    /// <param name="br">BusinessResult to build (if Exception encountered)</param>
    /// <returns></returns>
    /// <exception cref="System.Data.SqlClient.SqlException"></exception>
    public static Guid GetMachineId (out BusinessResult br)
    {
      // br is always assigned, even when an exception escapes one of the catch blocks.
      br = new BusinessResult();
      string ExceptionMessage = string.Empty;
      try {
        using (Connect cnx = new InternalProtection.InternalProtectionConnect()) {
          cnx.Open();
          // The script is embedded in this assembly under this resource name; renaming the file or
          // the namespace makes GetManifestResourceStream return null.
          var assembly = System.Reflection.Assembly.GetExecutingAssembly();
          using (StreamReader reader = new StreamReader(assembly.GetManifestResourceStream("Lanlavik.Progiciel.Data.Licence.Ressources.RegReadMachineId.sql"))) {
            using (SqlCommand cmd = cnx.CreateSqlCommand(reader.ReadToEnd())) {
              // C# -> ambiguïté sur nature du Guid -> ToString
              return new Guid(cmd.ExecuteScalar().ToString());
            }
          }
        }
      }
      catch (SqlHelperException sex) {
        // Only these four exception types are turned into a violation; anything else propagates to
        // the caller.
        ExceptionMessage = sex.Message;
      }
      catch (SqlException sex) {
        ExceptionMessage = sex.Message;
      }
      catch (FormatException ex) {
        ExceptionMessage = ex.Message;
      }
      catch (OverflowException oex) {
        ExceptionMessage = oex.Message;
      }

      br.Violations.Add(FrameworkBusinessErrorKinds.ProtectionRef.GetComputerIdError, BusinessViolationLevel.Error, ResourceTypes.Constant, ExceptionMessage);
      // Guid.Empty together with an Error violation in br signals failure; callers must check br
      // rather than treat the empty guid as an identifier.
      return Guid.Empty;
    }
  }
}
