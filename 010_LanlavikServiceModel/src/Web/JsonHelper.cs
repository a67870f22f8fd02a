using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.Script.Serialization;

namespace Lanlavik.ServiceModel.Web
{
	/// <summary>
	/// Json Helpers methods
	/// </summary>
	public static class JsonHelper
	{
        /// <summary>
        /// Deserialize Json data to a instance of the <see cref="T:T"/> type.
        /// </summary>
        /// <typeparam name="T">Type of instance to deserialize the Json data</typeparam>
        /// <param name="data">Json data</param>
        /// <param name="isValid">flag to check if the system can deserialize correctly the message.</param>
        /// <param name="exceptionMessage">message of the exception happened during Json deserialize</param>
        /// <returns>An instance of <see cref="T:T"/> fill with data from Json data</returns>
        public static T Deserialize<T>(string data, out bool isValid, out string exceptionMessage) where T : class, new()
		{
			return Deserialize<T>(data, null, out isValid, out exceptionMessage);
		}

		/// <summary>
		/// Deserialize Json data to a instance of the <see cref="T:T"/> type.
		/// </summary>
		/// <typeparam name="T">Type of instance to deserialize the Json data</typeparam>
		/// <param name="data">Json data</param>
		/// <param name="converters">Json specific object converter</param>
		/// <param name="isValid">flag to check if the system can deserialize correctly the message.</param>
		/// <param name="exceptionMessage">message of the exception happened during Json deserialize</param>
		/// <returns>An instance of <see cref="T:T"/> fill with data from Json data</returns>
		public static T Deserialize<T>(string data, IEnumerable<JavaScriptConverter> converters, out bool isValid, out string exceptionMessage) where T : class, new()
		{
			// T is created first, so a failed parse returns a fresh empty instance rather than
			// null, with isValid set to false.
			T toReturn = new T();
			isValid = true;
			exceptionMessage = string.Empty;
			// int.MaxValue lifts the serializer's default length limit for large payloads. The
			// same setting is used in Serialize.
			JavaScriptSerializer serializer = new JavaScriptSerializer
			{
				MaxJsonLength = int.MaxValue
			};
			if (converters != null)
			{
				serializer.RegisterConverters(converters);
			}

			try
			{
				// Any exception is reported through isValid and exceptionMessage and is never
				// rethrown.
				toReturn = serializer.Deserialize<T>(data);
			}
			catch (Exception exception)
			{
				isValid = false;
				exceptionMessage = exception.Message;
				return toReturn;
			}

			return toReturn;
		}

		/// <summary>
		/// Serialize a object for JSON system.
		/// </summary>
		/// <param name="data">object to serialize</param>
		/// <returns>a stream composed with JSON strings</returns>
		public static Stream Serialize(object data)
		{
			return Serialize(data, null);
		}

		/// <summary>
		/// Serialize a object for JSON system.
		/// </summary>
		/// <param name="data">object to serialize</param>
		/// <param name="converters">converters to use</param>
		/// <returns>a stream composed with JSON strings</returns>
		public static Stream Serialize(object data, IEnumerable<JavaScriptConverter> converters)
		{
			var serializer = new JavaScriptSerializer
			{
				MaxJsonLength = int.MaxValue
			};
			if (converters != null)
			{
				serializer.RegisterConverters(converters);
			}

			// GetBytes writes no byte order mark. The stream starts at position 0, ready to be
			// read.
			var buffer = Encoding.UTF8.GetBytes(serializer.Serialize(data));
			return new MemoryStream(buffer);
		}

		/// <summary>
		/// Gets the iso format date.
		/// </summary>
		/// <param name="date">The date.</param>
		/// <returns></returns>
		public static string GetIsoFormatDate(DateTime? date)
		{
			string isoFormatString = null;

			if (date.HasValue)
			{
				// "s" is the sortable pattern yyyy-MM-ddTHH:mm:ss, with no fraction and no offset,
				// whatever the DateTimeKind.
				isoFormatString = date.Value.ToString("s", CultureInfo.InvariantCulture);
			}

			if (string.IsNullOrEmpty(isoFormatString))
			{
				isoFormatString = null;
			}

			return isoFormatString;
		}

		/// <summary>
		/// Formats the JSON data.
		/// </summary>
		/// <param name="jsonData">The json data.</param>
		/// <returns></returns>
		public static string FormatJson(string jsonData)
		{
            if (jsonData == null)
			{
				return null;
			}

			var quote = false;
			var ignore = false;
			var offset = 0;
			var identString = "    ";
			var sb = new StringBuilder();
			for (var i = 0; i < jsonData.Length; i++)
			{
				var ch = jsonData[i];
				switch (ch)
				{
					case '{':
					case '[':
						sb.Append(ch);
						if (!quote)
						{
							sb.AppendLine();
							Enumerable.Range(0, ++offset).ToList().ForEach(item => sb.Append(identString));
						}

						break;
					case '}':
					case ']':
						if (!quote)
						{
							sb.AppendLine();
							// A closing bracket with no opener drives offset negative, and
							// Enumerable.Range then throws ArgumentOutOfRangeException.
							Enumerable.Range(0, --offset).ToList().ForEach(item => sb.Append(identString));
						}

						sb.Append(ch);
						break;
					case '"':
						sb.Append(ch);
						var escaped = false;
						var index = i;
						// Counts the backslashes just before the quote. An odd count means the
						// quote is escaped and the string state is kept. For example, a quote
						// preceded by \\ still closes the string.
						while (index > 0 && jsonData[--index] == '\\')
						{
							escaped = !escaped;
						}
						if (!escaped)
						{
							quote = !quote;
						}

						break;
					case ',':
						sb.Append(ch);
						if (!quote)
						{
							sb.AppendLine();
							Enumerable.Range(0, offset).ToList().ForEach(item => sb.Append(identString));
						}
						break;
					case ':':
						sb.Append(ch);
						if (!quote)
						{
							sb.Append(" ");
						}
						break;
					default:
						sb.Append(ch);
						break;
				}
			}

			return sb.ToString();
		}
	}
}
