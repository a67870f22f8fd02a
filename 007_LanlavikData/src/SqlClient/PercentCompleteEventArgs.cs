using System;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;

namespace Lanlavik.Data.SqlClient
{
    /// <summary>
    /// Provides data for the <see cref="ExecutionMonitor.PercentComplete" /> event.
    /// </summary>
    public class PercentCompleteEventArgs : ServerMessageEventArgs
    {
        /// <summary>
        /// Gets or sets the percent.
        /// </summary>
        /// <value>The percent.</value>
        public Int32 Percent { get; set; }

        /// <summary>
        /// Initializes a new instance of <see cref="Lanlavik.Data.SqlClient.PercentCompleteEventArgs" /> class.
        /// </summary>
        /// <param name="sqlError">SQL error.</param>
        public PercentCompleteEventArgs(SqlError sqlError) : base(sqlError)
        {
            // Extracts the digits that follow the last ']', or that start the message when there
            // is none.
            string message = sqlError.Message;

            //Backup pourcent : le pourcentage débute par []
            //[Microsoft][SQL Native Client][SQL Server]9%
            //[Microsoft][SQL Native Client][SQL Server]9% processed.
            //[Microsoft][SQL Native Client][SQL Server]22% processed.
            //[Microsoft][SQL Native Client][SQL Server]36% processed.
            //[Microsoft][SQL Native Client][SQL Server]47% processed.
            //[Microsoft][SQL Native Client][SQL Server]50% processed.
            //[Microsoft][SQL Native Client][SQL Server]50% processed.
            //[Microsoft][SQL Native Client][SQL Server]59% processed.
            //[Microsoft][SQL Native Client][SQL Server]64% processed.
            //[Microsoft][SQL Native Client][SQL Server]72% processed.
            //[Microsoft][SQL Native Client][SQL Server]80% processed.
            //[Microsoft][SQL Native Client][SQL Server]86% processed.
            //[Microsoft][SQL Native Client][SQL Server]93% processed.
            //[Microsoft][SQL Native Client][SQL Server]99% processed.

            //Restore pourcent : ne commence pas par []
            //11 percent processed.
            //21 percent processed.
            //51 percent processed.
            //61 percent processed.
            //71 percent processed.
            //81 percent processed.
            //91 percent processed.
            //95 percent processed.
            //97 percent processed.
            Int32 startIndex = message.LastIndexOf(']');
            StringBuilder pourcentage = new StringBuilder();
            Int32 fin = startIndex+1;
            // fin stops one past the first non-digit; the digits span fin - startIndex - 2
            // characters. Example: "11 percent processed." has startIndex -1, stops at fin 3,
            // giving length 2 and "11".
            while (fin < message.Length)
            {
                // If the message ends in digits, or has none after ']', nothing is appended and
                // the conversion below throws FormatException.
                if (!Char.IsNumber(message[fin++]))
                {
                    pourcentage.Append(message, startIndex + 1, (fin - startIndex - 2));
                    break;
                }
            }

            Percent = Convert.ToInt32(pourcentage.ToString(), CultureInfo.InvariantCulture);
        }
    }
}
