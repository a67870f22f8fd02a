/*
 * Stores key/value property sets in dbo.ApplicationParameters, one row per property, each row also
 * carrying the owner id, the concept name and the concept value. The read methods rebuild an
 * ApplicationParameters from the rows of one id and concept, or list the distinct ids that have
 * rows for a concept. Create draws a new Guid and writes the set under it, Insert writes under a
 * given id, and Update first deletes the rows of that id and concept and then writes the new set.
 * All three writers go through InsertProperties, and every method runs inside TableSession.Execute
 * with the same resource name.
 */
using Lanlavik.Data;
using Lanlavik.Data.SqlClient;
using Lanlavik.ServiceModel;
using System;
using System.Collections.Generic;

namespace Lanlavik.Progiciel.ParameterStorage
{
  /// <summary>
  /// Service de stockage de paramètres génériques, dans la table ApplicationParameters de la base de la
  /// connexion par défaut : une ligne par propriété, rangée sous l'identifiant et le concept
  /// (<see cref="ApplicationParameters.ConceptProperty"/>) de son ensemble. Un identifiant porte un
  /// ensemble par concept : Insert en ajoute un, Update remplace celui de son concept.
  /// </summary>
  public class ParametersService : ServiceBase, IParametersService
  {
    private const string _resParametersTable = "Lanlavik.Progiciel.Ressources.ApplicationParameters.sql";

    /// <summary>
    /// L'ensemble du concept rangé sous l'identifiant ; sans ligne, la valeur est nulle.
    /// </summary>
    public BusinessResult<ApplicationParameters> GetAllParameters(Guid parentId, string concept)
    {
      var br = new BusinessResult<ApplicationParameters>();
      return TableSession.Execute(_resParametersTable, br, session =>
      {
        using (DataAccessCommand command = session.CreateSqlCommand("SELECT [ConceptValue], [Name], [Value] FROM [dbo].[ApplicationParameters] WHERE [Id] = @id AND [Concept] = @concept"))
        {
          command.SetParam("id", parentId);
          command.SetParam("concept", concept);
          using (DataAccessReaderResult reader = command.ExecuteReader())
          {
            while (reader.Read())
            {
              // The object is built on the first row only, so ConceptValue comes from that row and
              // later rows only add to Properties; a repeated Name keeps the last value read. For
              // example, the rows (A, p, 1) and (A, q, 2) give ConceptValue A and Properties {p:
              // 1, q: 2}.
              br.Value = br.Value ?? new ApplicationParameters { ConceptProperty = concept, ConceptValue = reader.GetStringValue("ConceptValue") };
              br.Value.Properties[reader.GetStringValue("Name")] = reader.GetStringValue("Value");
            }
          }
        }
      });
    }

    public BusinessResult<List<Guid>> GetParametersId(string concept)
    {
      var br = new BusinessResult<List<Guid>>();
      return TableSession.Execute(_resParametersTable, br, session =>
      {
        using (DataAccessCommand command = session.CreateSqlCommand("SELECT DISTINCT [Id] FROM [dbo].[ApplicationParameters] WHERE [Concept] = @concept"))
        {
          command.SetParam("concept", concept);
          using (DataAccessReaderResult reader = command.ExecuteReader())
          {
            // The list is assigned before any row is read, so a concept with no rows yields an
            // empty list rather than null.
            br.Value = new List<Guid>();
            while (reader.Read())
            {
              br.Value.Add(reader.GetGuidValue("Id"));
            }
          }
        }
      });
    }

    public BusinessResult<Guid> Create(ApplicationParameters applicationParameters)
    {
      // The id is drawn before the session runs and is the id that InsertProperties writes every
      // row under.
      var br = new BusinessResult<Guid> { Value = Guid.NewGuid() };
      return TableSession.Execute(_resParametersTable, br, session => InsertProperties(session, br.Value, applicationParameters));
    }

    public BusinessResult Insert(Guid conceptId, ApplicationParameters applicationParameters)
    {
      // Adds rows and removes none; Update is the path that replaces an existing set for a
      // concept.
      return TableSession.Execute(_resParametersTable, new BusinessResult(), session => InsertProperties(session, conceptId, applicationParameters));
    }

    /// <summary>
    /// Supprime tous les ensembles rangés sous l'identifiant.
    /// </summary>
    public BusinessResult Delete(Guid conceptId)
    {
      return TableSession.Execute(_resParametersTable, new BusinessResult(), session =>
      {
        // There is no Concept filter, so the rows of every concept stored under this id are
        // removed.
        using (DataAccessCommand command = session.CreateSqlCommand("DELETE FROM [dbo].[ApplicationParameters] WHERE [Id] = @id"))
        {
          command.SetParam("id", conceptId);
          command.ExecuteNonQuery();
        }
      });
    }

    /// <summary>
    /// Remplace l'ensemble du concept des paramètres rangé sous l'identifiant (celui que lit GetAllParameters).
    /// </summary>
    public BusinessResult Update(Guid conceptId, ApplicationParameters applicationParameters)
    {
      return TableSession.Execute(_resParametersTable, new BusinessResult(), session =>
      {
        // Only the concept of the new set is cleared, and rows of other concepts under the same id
        // stay. The delete runs before the insert in the same lambda, so the new rows are never
        // removed by it.
        using (DataAccessCommand command = session.CreateSqlCommand("DELETE FROM [dbo].[ApplicationParameters] WHERE [Id] = @id AND [Concept] = @concept"))
        {
          command.SetParam("id", conceptId);
          command.SetParam("concept", applicationParameters.ConceptProperty);
          command.ExecuteNonQuery();
        }
        InsertProperties(session, conceptId, applicationParameters);
      });
    }

    /// <summary>
    /// Writes one row per entry of Properties with a single reused command. An empty Properties
    /// writes nothing, so after an Update with no properties, GetAllParameters returns null for
    /// that id and concept.
    /// </summary>
    private static void InsertProperties(DataAccessSessionBase session, Guid conceptId, ApplicationParameters applicationParameters)
    {
      using (DataAccessCommand command = session.CreateSqlCommand("INSERT INTO [dbo].[ApplicationParameters] ([Id], [Concept], [ConceptValue], [Name], [Value]) VALUES (@id, @concept, @conceptValue, @name, @value)"))
      {
        foreach (KeyValuePair<string, string> property in applicationParameters.Properties)
        {
          // The parameters are cleared and set again for each property, so the reused command
          // never keeps the previous row's values.
          command.ClearParams();
          command.SetParam("id", conceptId);
          command.SetParam("concept", applicationParameters.ConceptProperty);
          command.SetParam("conceptValue", applicationParameters.ConceptValue);
          command.SetParam("name", property.Key);
          command.SetParam("value", property.Value);
          command.ExecuteNonQuery();
        }
      }
    }
  }
}
