using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;

namespace Lanlavik.Data
{
    /// <summary>
	/// Déprécié au profit de Lanlavik.Utilities.SerializeHelper
    /// </summary>
	public static class DataContractSerializerHelper
    {
        /// <summary>
        /// Sérialise un objet avec un DataContractSerializer
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="objectToSerialize"></param>
        /// <returns></returns>
        public static string SerializeObject<T>(T objectToSerialize)
        {
            return SerializeObject<T>(objectToSerialize, null);
        }

        /// <summary>
        /// Sérialise un objet avec un DataContractSerializer
        /// </summary>
        public static string SerializeObject<T>(T objectToSerialize, IEnumerable<Type> knownTypes)
        {
            // Sérilisation XML d'un proxy client
            StringWriter writer = null;
            // The invariant culture keeps the writer's formatting independent of the current
            // thread culture.
            writer = new StringWriter(System.Globalization.CultureInfo.InvariantCulture);

#pragma warning disable CA2000 // Dispose objects before losing scope
            using (var xmlTextWriter = new XmlTextWriter(writer)
            {
                Formatting = Formatting.Indented
            })
            {
#pragma warning restore CA2000 // Dispose objects before losing scope
                // A null knownTypes is passed to the serializer unchanged.
                var serializer = new DataContractSerializer(typeof(T), knownTypes);
                serializer.WriteObject(xmlTextWriter, objectToSerialize);
                var res = writer.GetStringBuilder().ToString();
                writer = null;
                return res;
            }
        }
    

        /// <summary>
        /// Déprécié au profit de Lanlavik.Utilities.SerializeHelper
        /// Retourne l'objet dé-sérialisé
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        public static T Deserialize<T>(string xml)
        {
            return Deserialize<T>(xml, null);
        }
        /// <summary>
        /// Déprécié au profit de Lanlavik.Utilities.SerializeHelper
        /// Retourne l'objet dé-sérialisé
        /// </summary>
        /// <param name="xml"></param>
        /// <param name="kownTypes"></param>
        /// <returns></returns>
        public static T Deserialize<T>(string xml, IEnumerable<Type> kownTypes)
        {
			using (Stream readStream = new MemoryStream())
			{
#pragma warning disable CA1303 // Do not pass literals as localized parameters
				// A null xml makes GetBytes throw ArgumentNullException. The text is re-encoded as
				// UTF-8 before it is read back.
				byte[] data = System.Text.Encoding.UTF8.GetBytes(xml);
#pragma warning restore CA1303 // Do not pass literals as localized parameters
				readStream.Write(data, 0, data.Length);
				// Writing leaves the position at the end of the stream. Without rewinding,
				// ReadObject would find no data.
				readStream.Position = 0;

				DataContractSerializer deserializer = new DataContractSerializer(typeof(T), kownTypes);
				T objetRetourne = (T)deserializer.ReadObject(readStream);
				return objetRetourne;
			}
        }
    }
}
