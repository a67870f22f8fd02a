using System.Data;

namespace Lanlavik.Data.SqlClient
{
    /// <summary>
    /// Classe de conversion d'un type vers un autre.
    /// </summary>
    internal static class CommandTypeConverter
    {
        /// <summary>
        /// Convertit une valeur de l'enum de la couche Dao vers l'enum SqlClient (Framework .NET) équivalente
        /// </summary>
        /// <param name="dataAccessCommandType">Valeur de l'érnum de la couche Dao</param>
        /// <returns>Valeur de l'érnum du Framework .NET</returns>        
        internal static CommandType Convert(this DataAccessCommandType dataAccessCommandType)
        {
            // Text is the fallback: any value outside the three known members maps to Text rather
            // than throwing.
            CommandType cmdType = CommandType.Text;
            // Keep these cases in step with the reverse Convert below so a round trip gives back
            // the same value.
            switch (dataAccessCommandType)
            {
                case DataAccessCommandType.StoredProcedure:
                    cmdType = CommandType.StoredProcedure;
                    break;
                case DataAccessCommandType.TableDirect:
                    cmdType = CommandType.TableDirect;
                    break;
                case DataAccessCommandType.Text:
                    cmdType = CommandType.Text;
                    break;
                default:
                    cmdType = CommandType.Text;
                    break;
            }
            return cmdType;
        }

        /// <summary>
        /// Convertit une valeur de l'enum SqlClient (Framework .NET) vers l'enum de la couche Dao équivalente
        /// </summary>
        /// <param name="commandType">Valeur de l'érnum du Framework .NET</param>
        /// <returns>Valeur de l'érnum de la couche Dao</returns>
        internal static DataAccessCommandType Convert(this CommandType commandType)
        {
            // Any CommandType outside the three known members maps back to Text, mirroring the
            // forward conversion.
            DataAccessCommandType cmdType = DataAccessCommandType.Text;
            switch (commandType)
            {
                case CommandType.StoredProcedure:
                    cmdType = DataAccessCommandType.StoredProcedure;
                    break;
                case CommandType.TableDirect:
                    cmdType = DataAccessCommandType.TableDirect;
                    break;
                case CommandType.Text:
                    cmdType = DataAccessCommandType.Text;
                    break;
                default:
                    cmdType = DataAccessCommandType.Text;
                    break;
            }
            return cmdType;
        }
    }
}
