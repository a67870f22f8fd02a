/*
 * Reads a completion percentage from a SQL Server message. The SqlError is kept through
 * ServerMessageEventArgs, and the digits right after the last ']' are parsed into Percent.
 */
using System;
using System.Data.SqlClient;
using System.Text;
using System.Globalization;
namespace Lanlavik.Data.SqlClient
{

    public class PercentCompleteEventArgs : ServerMessageEventArgs
	{
		#region Public Properties

		public int Percent { get; set; }

		#endregion

		#region Contructors

		public PercentCompleteEventArgs(SqlError sqlError) : base(sqlError)
		{		
			string message = sqlError.Message;
			int index = message.LastIndexOf(']');
			StringBuilder strPercent = new StringBuilder();
			int i = index + 1;
			while (i < message.Length)	
			{
				if (!char.IsNumber(message[i++]))
				{
					// Copies the digit run. For "[x]42 %", ']' is at 2 and the space stops the
					// scan with i at 6, so the length is 6-2-2=2 and the result is "42". If no
					// non-digit follows, nothing is appended and Convert.ToInt32 receives an empty
					// string.
					strPercent.Append(message, index + 1, i - index - 2);
					break;
				}
			}
			Percent = Convert.ToInt32(strPercent.ToString(), CultureInfo.InvariantCulture);
		}

		#endregion
    }
}
