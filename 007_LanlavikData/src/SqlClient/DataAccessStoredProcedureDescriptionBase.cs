/*
 * Adds no members; it only marks stored-procedure descriptions as their own type.
 */
namespace Lanlavik.Data.SqlClient
{
    public abstract class DataAccessStoredProcedureDescriptionBase : DataAccessSchemaElementDescriptionBase
    {
    }
}
