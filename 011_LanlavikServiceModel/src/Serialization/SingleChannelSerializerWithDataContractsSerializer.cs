/*
 * Turns service-call requests, responses and context properties into Base64 text and back, using
 * DataContractSerializer over binary XML. Each object is written as a record: an 8-byte length
 * from BitConverter, then that many bytes of binary XML, and records are concatenated in one
 * stream. A request or response is a header record followed, per parameter, by a description
 * record and a value record; a response ends with its return value record, and the whole buffer is
 * compressed before encoding. Reading walks the same records in the same order, resolving each
 * value's type from the assembly-qualified name in its description and checking it against the
 * operations of the known contracts. Resolved types are kept in a static cache shared by all
 * instances.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

using Lanlavik.ServiceModel.Configuration;
using Lanlavik.IO;

namespace Lanlavik.ServiceModel.Serialization
{
	/// <summary>
	/// Holds no instance state; the instance methods wrap the static record reader and writer.
	/// </summary>
	internal class SingleChannelSerializerWithDataContractsSerializer : ISingleChannelSerializer
	{
		public SingleChannelSerializerWithDataContractsSerializer()
		{
		}

		public TObject Deserialize<TObject>(string valueToDeserialize) where TObject : class
		{
			return (TObject)Deserialize(typeof(TObject), valueToDeserialize);
		}

		public static TObject Deserialize<TObject>(Stream valueToDeserialize) where TObject : class
		{
			return (TObject)Deserialize(typeof(TObject), valueToDeserialize);
		}

		/// <summary>
		/// Returns the 8-byte record prefix as an Int64 in the machine's byte order, matching
		/// BitConverter.GetBytes in Serialize; the stream must sit at the start of a record.
		/// </summary>
		private static long ReadLengthOfData(Stream stream)
		{
			byte[] lengthData = new byte[8];
			stream.Read(lengthData, 0, 8);
			return BitConverter.ToInt64(lengthData, 0);
		}

		/// <summary>
		/// Reads one record at the current position: the length prefix, then the binary XML limited
		/// to that length by the SubStream, so the XML reader is bounded by the record and not by
		/// the records after it. DeserializeRequest and DeserializeResponse call this repeatedly on
		/// one stream and need each call to leave it at the start of the next record. Quotas are
		/// set to the maximum, so no reader size limit applies.
		/// </summary>
		public static object Deserialize(Type objectType, Stream valueToDeserialize)
		{
			DataContractSerializer dataContractSerializer = new DataContractSerializer(objectType);

			long length = ReadLengthOfData(valueToDeserialize);

			SubStream subStream = new SubStream(valueToDeserialize, 0, length, false);

			using (XmlDictionaryReader reader = XmlDictionaryReader.CreateBinaryReader(subStream, XmlDictionaryReaderQuotas.Max))
			{
				return dataContractSerializer.ReadObject(reader);
			}
		}

		/// <summary>
		/// Inverse of Serialize(Type, object): decodes the Base64 text and reads the single record
		/// it holds; the null check covers a failure inside Convert.FromBase64String, before any
		/// stream exists.
		/// </summary>
		public object Deserialize(Type objectType, string valueToDeserialize)
		{
			Stream s = null;
			try
			{
				s = new MemoryStream(Convert.FromBase64String(valueToDeserialize));
				s.Seek(0, SeekOrigin.Begin);
				return Deserialize(objectType, s);
			}
			finally
			{
				s?.Dispose();
			}
		}

		public string Serialize<TObject>(TObject objectToSerialize) where TObject : class
		{
			return Serialize(typeof(TObject), objectToSerialize);
		}

		public static void Serialize<TObject>(TObject objectToSerialize, Stream stream) where TObject : class
		{
			Serialize(typeof(TObject), objectToSerialize, stream);
		}

		/// <summary>
		/// Writes one length-prefixed record into a memory buffer and returns the whole buffer as
		/// Base64, so the decoded text starts with the 8-byte length.
		/// </summary>
		public string Serialize(Type objectType, object objectToSerialize)
		{
			string serializedObject = "";
			using (MemoryStream stream = new MemoryStream(8192))
			{
				Serialize(objectType, objectToSerialize, stream);
				stream.Seek(0, SeekOrigin.Begin);
				serializedObject = Convert.ToBase64String(stream.ToArray());
			}
			return serializedObject;
		}

		/// <summary>
		/// Appends one record at the stream's current position; the stream must be seekable because
		/// the length is written after the payload.
		/// </summary>
		public static void Serialize(Type objectType, object objectToSerialize, Stream stream)
		{
			DataContractSerializer dataContractSerializer = new DataContractSerializer(objectType);

			using (XmlDictionaryWriter writer = XmlDictionaryWriter.CreateBinaryWriter(stream, null, null, false))
			{
				// The 8-byte gap skipped here is filled with the payload length once it is known.
				// For example, a payload of 120 bytes written from position 0 ends at 128, giving
				// 128 - 0 - 8 = 120.
				long position = stream.Position;
				stream.Seek(8, SeekOrigin.Current);

				dataContractSerializer.WriteObject(writer, objectToSerialize);
				// Flush is needed before reading Position, otherwise bytes still buffered in the
				// writer would be left out of the length.
				writer.Flush();
				long length = stream.Position - position - 8;

				stream.Seek(position, SeekOrigin.Begin);
				stream.Write(BitConverter.GetBytes(length), 0, 8);
				// Moving back to the end lets the next record be appended after this one instead
				// of overwriting it; the writer was created with ownsStream false, so disposing it
				// leaves the stream open for that.
				stream.Seek(0, SeekOrigin.End);
			}
		}

		/// <summary>
		/// Writes the request header record, then for each parameter a description record carrying
		/// its type name and a record of its value, compresses the lot and encodes it as Base64.
		/// Each parameter's ParameterType must be set, since its name is read unconditionally and
		/// the value is serialized with that declared type rather than its runtime type.
		/// </summary>
		public string SerializeRequest(SingleChannelCallRequest request)
		{
			Requires.NotNull(request, "request");
			MemoryStream requestContent = new MemoryStream();

			Serialize(request, requestContent);
			foreach (SingleChannelCallParameter p in request.Parameters)
			{
				Type tmpParamType = p.ParameterType;
				// The type name travels in the description record so the reader can choose the
				// type for the value record that follows.
				p.ParameterTypeAssemblyQualifiedName = tmpParamType.AssemblyQualifiedName;
				Serialize(p, requestContent);
				Serialize(tmpParamType, p.Value, requestContent);
			}

			MemoryStream requestOut = new MemoryStream();

			requestContent.Seek(0, SeekOrigin.Begin);
			StreamHelper.Compress(requestContent, requestOut);

			return Convert.ToBase64String(requestOut.ToArray());
		}

		/// <summary>
		/// Undoes SerializeRequest: decodes, decompresses into a buffer whose starting capacity is
		/// the compressed length, reads the header and then one description/value pair for each
		/// parameter the header lists. Pairs are matched to the header's parameters by position, so
		/// the writer's order must be kept.
		/// </summary>
		public SingleChannelCallRequest DeserializeRequest(string request)
		{
			byte[] byteArray = Convert.FromBase64String(request);
			MemoryStream content = new MemoryStream(byteArray);

			MemoryStream decompress = new MemoryStream(byteArray.Length);
			StreamHelper.Decompress(content, decompress);

			decompress.Seek(0, SeekOrigin.Begin);
			SingleChannelCallRequest requestObject = Deserialize<SingleChannelCallRequest>(decompress);

			// Each parameter object from the header is completed in place from the next records in
			// the stream.
			foreach (SingleChannelCallParameter param in requestObject.Parameters)
			{
				RebuildParameter(param, decompress);
			}

			return requestObject;
		}

		/// <summary>
		/// Same layout as SerializeRequest, but the return value is written with its runtime type,
		/// a by-ref parameter may have no type, and the return value record comes after all
		/// parameter records.
		/// </summary>
		public string SerializeResponse(SingleChannelCallResponse response)
		{
			Requires.NotNull(response, "response");
			MemoryStream responseContent = new MemoryStream();

			Type responseType = null;
			// The type name is set before the header is written so it travels inside the header; a
			// null response leaves it as it was and no value record is written.
			if (response.Response != null)
			{
				responseType = response.Response.GetType();
				response.ResponseTypeAssemblyQualifiedName = responseType.AssemblyQualifiedName;
			}

			Serialize(response, responseContent);

			foreach (SingleChannelCallParameter p in response.RefParameters)
			{
				Type tmpParamType = p.ParameterType;
				if (tmpParamType != null)
				{
					p.ParameterTypeAssemblyQualifiedName = tmpParamType.AssemblyQualifiedName;
				}
				else
				{
					// An empty name marks a parameter with no type; no value record follows it,
					// and RebuildParameter then reads nothing more for it.
					p.ParameterTypeAssemblyQualifiedName = "";
				}
				Serialize(p, responseContent);
				if (!string.IsNullOrEmpty(p.ParameterTypeAssemblyQualifiedName))
				{
					Serialize(tmpParamType, p.Value, responseContent);
				}
			}

			if (responseType != null)
			{
				Serialize(responseType, response.Response, responseContent);
			}

			MemoryStream responseOut = new MemoryStream();

			responseContent.Seek(0, SeekOrigin.Begin);
			StreamHelper.Compress(responseContent, responseOut);

			return Convert.ToBase64String(responseOut.ToArray());
		}

		/// <summary>
		/// Reads the header, then the by-ref parameter pairs, then the return value record only if
		/// the header carries a type name; this is the order SerializeResponse writes.
		/// </summary>
		public SingleChannelCallResponse DeserializeResponse(string response)
		{
			byte[] byteArray = Convert.FromBase64String(response);
			MemoryStream content = new MemoryStream(byteArray);

			MemoryStream decompress = new MemoryStream(byteArray.Length);
			StreamHelper.Decompress(content, decompress);

			decompress.Seek(0, SeekOrigin.Begin);
			SingleChannelCallResponse responseObject = Deserialize<SingleChannelCallResponse>(decompress);

			foreach (SingleChannelCallParameter param in responseObject.RefParameters)
			{
				RebuildParameter(param, decompress);
			}

			// When the name is empty, Response keeps whatever value came from the header record.
			if (!string.IsNullOrEmpty(responseObject.ResponseTypeAssemblyQualifiedName))
			{
				Type responseType = CheckOperationType(GetTypeFromAssemblyQualifiedName(responseObject.ResponseTypeAssemblyQualifiedName));
				if (responseType != null)
				{
					responseObject.Response = Deserialize(responseType, decompress);
				}
				else
				{
					throw new InvalidOperationException("The Type described in the serialized Type Response cannot be found.\n\tNom du Type : "
					                                    + responseObject.ResponseTypeAssemblyQualifiedName);
				}
			}

			return responseObject;
		}

		/// <summary>
		/// Reads the next description record and, when it names a type, the value record after it,
		/// then copies the value, resolved type, modifier and type name onto the parameter from the
		/// header. With an empty name only the description record is consumed and the parameter is
		/// left unchanged.
		/// </summary>
		private static void RebuildParameter(SingleChannelCallParameter parameter, Stream stream)
		{
			SingleChannelCallParameter param = Deserialize<SingleChannelCallParameter>(stream);
			if (!string.IsNullOrEmpty(param.ParameterTypeAssemblyQualifiedName))
			{
				// The type is resolved first, which throws if no assembly yields it, and then
				// checked against the contracts before any value bytes are read with it.
				Type paramType = CheckOperationType(GetTypeFromAssemblyQualifiedName(param.ParameterTypeAssemblyQualifiedName));
				if (paramType != null)
				{
					parameter.Value = Deserialize(paramType, stream);
					parameter.ParameterType = paramType;
					parameter.Modifier = param.Modifier;
					parameter.ParameterTypeAssemblyQualifiedName = param.ParameterTypeAssemblyQualifiedName;
				}
				else
				{
					throw new InvalidOperationException("The Type described in the serialized Type Parameter cannot be found.\n\tNom du Type : "
					                                    + parameter.ParameterTypeAssemblyQualifiedName);
				}
			}
		}

		/// <summary>
		/// Only a type that an operation of the known contracts takes or returns is read from the wire: the
		/// proxies write their parameters' types, a service the type of the value it returns.
		/// </summary>
		private static Type CheckOperationType(Type type)
		{
			// The allowed set is rebuilt on each call from the contracts of both the SingleChannel
			// and WCF protocols, including the interfaces each contract inherits; a by-ref
			// parameter counts as its element type, and a missing explorer entry adds nothing.
			IEnumerable<Type> operationTypes = new[] { Configuration.Internal.ProtocolType.SingleChannel, Configuration.Internal.ProtocolType.WCF }
				.SelectMany(protocolType => ContractsAndServicesExplorer.Instance[protocolType]?.ContractTypes ?? Enumerable.Empty<Type>())
				.SelectMany(contract => contract.GetInterfaces().Append(contract))
				.SelectMany(contract => contract.GetMethods())
				.SelectMany(operation => operation.GetParameters().Select(parameter => parameter.ParameterType.IsByRef ? parameter.ParameterType.GetElementType() : parameter.ParameterType).Append(operation.ReturnType));
			// A type passes when it equals an operation type or derives from or implements one,
			// e.g. List<int> passes for an operation returning IList<int>. Assignability to object
			// is excluded, so an object-typed parameter or return only admits typeof(object)
			// itself.
			if (!operationTypes.Any(operationType => operationType == type || (operationType != typeof(object) && operationType.IsAssignableFrom(type))))
			{
				throw new InvalidOperationException("While deserializing for SingleChannel, no operation of the contracts takes or returns the Type " + type.AssemblyQualifiedName);
			}
			return type;
		}

		/// <summary>
		/// Context properties use the single-record Base64 format of Serialize and Deserialize,
		/// with no compression and no contract check.
		/// </summary>
		public Dictionary<string, object> DeserializeContextProperties(string properties)
		{
			return this.Deserialize<Dictionary<string, object>>(properties);
		}

		public string SerializeContextProperties(Dictionary<string, object> properties)
		{
			return this.Serialize<Dictionary<string, object>>(properties);
		}

		/// <summary>
		/// Maps an assembly-qualified name, exactly as received, to its resolved Type; only
		/// successful lookups are stored and entries are never removed.
		/// </summary>
		private static readonly ConcurrentDictionary<string, Type> _typeCache = new ConcurrentDictionary<string, Type>();

		//Les Regex utilisées pour extraire les différentes informations
		internal static readonly string FullTypeNameKey = "FullTypeName";
		/// <summary>
		/// Each key is both a regex group name in ExtractInformationsFromAssemblyQualifiedName and
		/// a key of the dictionary it returns; generic arguments use GenericParamsKey followed by
		/// their index, as GenericParams0.
		/// </summary>
		internal static readonly string FullTypeNameWithoutGenericKey = "FullTypeNameWithoutGeneric";
		internal static readonly string NamespaceKey = "Namespace";
		internal static readonly string TypeNameKey = "TypeName";
		internal static readonly string GenericParamCountKey = "GenericParamCount";
		internal static readonly string GenericParamsKey = "GenericParams";
		internal static readonly string AssemblyFullNameKey = "AssemblyFullName";
		internal static readonly string AssemblyNameKey = "AssemblyName";
		internal static readonly string DeclaringTypeKey = "DeclaringType";
		internal static readonly string NestedTypeKey = "NestedType";

		/// <summary>
		/// Resolves a name in steps: parse it, list candidate assembly names, resolve any generic
		/// arguments recursively, then try each candidate assembly in order until one yields the
		/// type. It either returns a non-null Type or throws.
		/// </summary>
		internal static Type GetTypeFromAssemblyQualifiedName(string assemblyQualifiedTypeName)
		{
			if (_typeCache.ContainsKey(assemblyQualifiedTypeName))
			{
				return _typeCache[assemblyQualifiedTypeName];
			}

			Type type = null;
			Dictionary<string, string> infos = SingleChannelSerializerWithDataContractsSerializer.ExtractInformationsFromAssemblyQualifiedName(assemblyQualifiedTypeName);

			// Dictionary is empty
			//
			if (infos.Count == 0)
			{
				throw new ArgumentException("The parameter of the method GetTypeFromAssemblyQualifiedName was not correctly formed.", "assemblyQualifiedTypeName");
			}

			// Construction de la liste d'assemblies dans lesquels il faut rechercher le type
			// Ceci permet de gérer les différentes plateformes possibles .Framework, .MWC, .Standard avec un seul enregistrement par type
			//
			List<string> matchingAssemblies = new List<string>();
			// Candidates are tried in list order, so the exact full name comes first, then the
			// simple name.
			matchingAssemblies.Add(infos[AssemblyFullNameKey]);
			matchingAssemblies.Add(infos[AssemblyNameKey]);

			string assemblyNameWithoutPlatformSpecifities = infos[AssemblyNameKey];
			Regex regexPlatformSpecifities = new Regex(@"^(?<baseString>([\w\d\.]+))\.(Framework|MWC|Standard)$", RegexOptions.ExplicitCapture | RegexOptions.Singleline);
			Match matchPlatformSpecifities = regexPlatformSpecifities.Match(infos[AssemblyNameKey]);
			// For example, an assembly named Foo.Contracts.Standard gives the base Foo.Contracts,
			// and the list becomes the full name, Foo.Contracts.Standard, Foo.Contracts,
			// Foo.Contracts.Framework, Foo.Contracts.MWC; the Contains checks keep each name once.
			if (matchPlatformSpecifities.Success)
			{
				assemblyNameWithoutPlatformSpecifities = matchPlatformSpecifities.Groups["baseString"].Value;
			}

			if (!matchingAssemblies.Contains(assemblyNameWithoutPlatformSpecifities))
				matchingAssemblies.Add(assemblyNameWithoutPlatformSpecifities);

			string assemblyNameWithFrameworkSuffix = string.Format(CultureInfo.InvariantCulture, @"{0}.{1}", assemblyNameWithoutPlatformSpecifities, "Framework");
			if (!matchingAssemblies.Contains(assemblyNameWithFrameworkSuffix))
				matchingAssemblies.Add(assemblyNameWithFrameworkSuffix);

			string assemblyNameWithMWCSuffix = string.Format(CultureInfo.InvariantCulture, @"{0}.{1}", assemblyNameWithoutPlatformSpecifities, "MWC");
			if (!matchingAssemblies.Contains(assemblyNameWithMWCSuffix))
				matchingAssemblies.Add(assemblyNameWithMWCSuffix);

			string assemblyNameWithStandardSuffix = string.Format(CultureInfo.InvariantCulture, @"{0}.{1}", assemblyNameWithoutPlatformSpecifities, "Standard");
			if (!matchingAssemblies.Contains(assemblyNameWithStandardSuffix))
				matchingAssemblies.Add(assemblyNameWithStandardSuffix);

			// Construction de la liste des assemblies dans lesquels rechercher en fonction des assemblies enregistrées dans le changeLoader, et du domaine d'exécution de l'application
			//
			Assembly[] runningProcessAssembliesArray = AppDomain.CurrentDomain.GetAssemblies();
			IList<Assembly> runningProcessAssembliesList = new List<Assembly>();
			foreach (Assembly assembly in runningProcessAssembliesArray)
			{
				// Not include assemblies inside the special context created by the changeloader
				// Because a temporary loader created during the application execution can contain the RealAssembly, BUT a different Type
				// We only search inside the main execution context, and the ContractsAndServices() context
				//
				if (!ContractsAndServicesExplorer.Instance.ContractsAndServicesAssembliesLoader.IsAssemblyLoadedInTemporaryContext(assembly))
				{
					// Each other loaded assembly is also added as a candidate, after the named
					// ones, so a type found in any such assembly can still be resolved.
					runningProcessAssembliesList.Add(assembly);

					string loadedAssemblyName = assembly.GetName().Name;
					if (!matchingAssemblies.Contains(loadedAssemblyName))
						matchingAssemblies.Add(loadedAssemblyName);
				}
			}

			// Construction pour le cas de la récupération d'un Type Générique
			//
			string fullTypeNameForGeneric = infos[FullTypeNameKey];
			int genericParamCount = 0;
			// For a non-generic name the stored count is empty and TryParse fails, so the plain
			// full type name is used.
			if ((int.TryParse(infos[GenericParamCountKey], out genericParamCount)) && (genericParamCount > 0))
			{
				Type[] genericParams = new Type[genericParamCount];
				for (int i = 0; i < genericParamCount; i++)
				{
					// Maintenant qu'il n'y a plus de recherche automatique des assemblies pour les Types Param et associés, il est IMPORTANT
					// que les assemblies associées aient été déjà pré-chargées avant l'EndInvoke()
					// C'est forcémment une méthode EndInvoke() qui est sérialisée, et donc le System.RuntimeType utilisé en param generics
					// doit être chargé en pré-amont d'un appel à EndInvoke()
					//
					string currentGenericParamKey = string.Format(CultureInfo.InvariantCulture, @"{0}{1}", GenericParamsKey, i.ToString(CultureInfo.InvariantCulture));
					if (infos.ContainsKey(currentGenericParamKey))
					{
						string currentGenericString = infos[currentGenericParamKey];
						// The recursive call throws when an argument cannot be resolved, so the
						// lookup stops there.
						Type currentGenericParam = GetTypeFromAssemblyQualifiedName(currentGenericString);
						if (currentGenericParam != null)
						{
							genericParams[i] = currentGenericParam;
						}
					}
				}

				// Rebuilds the name in the form Assembly.GetType accepts, e.g. Ns.Pair`2[[Ns.A,
				// LibA],[Ns.B, LibB]], from the resolved arguments' own assembly-qualified names.
				fullTypeNameForGeneric = infos[FullTypeNameWithoutGenericKey] + @"`" + infos[GenericParamCountKey] + "[";
				bool first = true;
				foreach (Type t in genericParams)
				{
					if (!first)
					{
						fullTypeNameForGeneric += @",";
					}
					fullTypeNameForGeneric = fullTypeNameForGeneric + "[" + t.AssemblyQualifiedName + "]";
					first = false;
				}
				fullTypeNameForGeneric += "]";
			}

			// Recherche du Type grâce aux différents nom d'assemblies
			//
			Assembly matchingAssembly = null;
			foreach (string assemblyName in matchingAssemblies)
			{
				// A loaded assembly matches by its full name or its simple name, compared
				// ordinally.
				matchingAssembly = runningProcessAssembliesList.FirstOrDefault((loadedAssembly) =>
				                                                               string.Equals(loadedAssembly.FullName, assemblyName, StringComparison.Ordinal)
				                                                               || string.Equals(loadedAssembly.GetName().Name, assemblyName, StringComparison.Ordinal));
				if (matchingAssembly == null)
				{
					try
					{
						// Only FileNotFoundException is absorbed; any other load failure
						// propagates out of the lookup.
						matchingAssembly = Assembly.Load(assemblyName);
					}
					catch (FileNotFoundException)
					{
						// On ne considère pas cette exception comme une erreur
						// Car c'est bien normal que certains assemblyName ne soit pas chargeable, on teste plusieurs moyens d'écrire le même assembly
						//
					}
				}

				if (matchingAssembly != null)
				{
					// The first candidate assembly that knows the name ends the search; later
					// candidates are not loaded.
					type = matchingAssembly.GetType(fullTypeNameForGeneric);
				}

				if (type != null)
				{
					break;
				}
			}

			if (type != null)
			{
				// Only found types are cached, so a name that fails is parsed and searched again
				// on every call.
				_typeCache.TryAdd(assemblyQualifiedTypeName, type);
			}
			else
			{
				throw new InvalidOperationException("While deserializing for SingleChannel, cannot find the Type described in " + assemblyQualifiedTypeName);
			}

			return type;
		}

		/// <summary>
		/// Splits an assembly-qualified name into named parts with one of two regexes, chosen by
		/// whether the name contains a backquote. When the chosen regex does not match, the
		/// dictionary is returned empty, which GetTypeFromAssemblyQualifiedName treats as malformed
		/// input.
		/// </summary>
		internal static Dictionary<string, string> ExtractInformationsFromAssemblyQualifiedName(string assemblyQualifiedTypeName)
		{
			Dictionary<string, string> infos = new Dictionary<string, string>();

			// For Foo.Bar.Outer+Inner, Foo.Bar, Culture=neutral this yields Namespace Foo.Bar.,
			// TypeName Outer+Inner, DeclaringType Outer, NestedType Inner, AssemblyName Foo.Bar
			// and AssemblyFullName Foo.Bar, Culture=neutral. A type name with no namespace does
			// not match.
			string pattern = string.Format(CultureInfo.InvariantCulture,
			                               @"^(?<{0}>(?<{1}>(\w+\.)+)(?<{2}>(?<{5}>\w+)(\+(?<{6}>\w+))?))(, (?<{3}>(?<{4}>\w+(\.\w+)*)[\w\s,=\.]+))$",
			                               FullTypeNameKey, NamespaceKey, TypeNameKey, AssemblyFullNameKey, AssemblyNameKey, DeclaringTypeKey, NestedTypeKey);
			Regex regexGeneric = new Regex(pattern, RegexOptions.ExplicitCapture | RegexOptions.Singleline);

			// The generic form accepts a single-digit argument count after the backquote and
			// captures the whole bracketed argument list as GenericParams.
			string patternGeneric = string.Format(CultureInfo.InvariantCulture,
			                                      @"^(?<{0}>(?<{1}>(?<{2}>(\w+\.)+)(?<{3}>(?<{8}>\w+)(\+(?<{9}>\w+))?))`(?<{4}>\d)\[(?<{5}>\[.*\])\])(, (?<{6}>(?<{7}>\w+(\.\w+)*)[\w\s,=\.]+))$",
			                                      FullTypeNameKey, FullTypeNameWithoutGenericKey, NamespaceKey, TypeNameKey, GenericParamCountKey, GenericParamsKey, AssemblyFullNameKey, AssemblyNameKey,
			                                      DeclaringTypeKey, NestedTypeKey);
			Regex regexGenericParam = new Regex(patternGeneric, RegexOptions.ExplicitCapture | RegexOptions.Singleline);

			bool isGeneric = assemblyQualifiedTypeName.Contains('`');
			Match match = null;
			if (isGeneric)
			{
				match = regexGenericParam.Match(assemblyQualifiedTypeName);
			}
			else
			{
				match = regexGeneric.Match(assemblyQualifiedTypeName);
			}

			// Dictionary is filled with informations, like Namespace/TypeName or AssemblyFullName/AssemblyName
			//
			if (match.Success)
			{
				// Groups absent from the chosen pattern give empty strings, so for a non-generic
				// name FullTypeNameWithoutGeneric and GenericParamCount are stored as empty.
				infos.Add(FullTypeNameKey, match.Groups[FullTypeNameKey].Value);
				infos.Add(NamespaceKey, match.Groups[NamespaceKey].Value.Remove(match.Groups[NamespaceKey].Value.Length - @".".Length)); // Suppression du '.' final
				infos.Add(TypeNameKey, match.Groups[TypeNameKey].Value);
				infos.Add(AssemblyFullNameKey, match.Groups[AssemblyFullNameKey].Value);
				infos.Add(AssemblyNameKey, match.Groups[AssemblyNameKey].Value);
				if (!string.IsNullOrEmpty(match.Groups[NestedTypeKey].Value))
				{
					infos.Add(DeclaringTypeKey, match.Groups[DeclaringTypeKey].Value);
					infos.Add(NestedTypeKey, match.Groups[NestedTypeKey].Value);
				}
				infos.Add(FullTypeNameWithoutGenericKey, match.Groups[FullTypeNameWithoutGenericKey].Value);
				infos.Add(GenericParamCountKey, match.Groups[GenericParamCountKey].Value);

				int genericParamCount = 0;
				List<string> genericParamKeys = new List<string>();
				// Gestion des paramètres génériques (donne les mêmes informations, sous le nom GenericParamsKey suivi de l'index n)
				//
				// On essaie de construire une Regex pour matcher exactement le nombre d'arguments génériques
				//
				if (int.TryParse(infos[GenericParamCountKey], out genericParamCount))
				{
					// Construction de la clé de cette valeur
					//
					genericParamKeys.Add(string.Format(CultureInfo.InvariantCulture, @"{0}{1}", GenericParamsKey, 0.ToString(CultureInfo.InvariantCulture)));
					// Construction du pattern de recherche
					//
					string patternGenericParams = string.Format(CultureInfo.InvariantCulture, @"^\[(?<{0}>.*)\]", genericParamKeys[0]);
					// One bracketed group is added per argument, e.g. for a count of 2 the pattern
					// is ^\[(?<GenericParams0>.*)\],\[(?<GenericParams1>.*)\]$; each capture is
					// itself an assembly-qualified name that the caller resolves recursively.
					for (int i = 1; i < genericParamCount; i++)
					{
						genericParamKeys.Add(string.Format(CultureInfo.InvariantCulture, @"{0}{1}", GenericParamsKey, i.ToString(CultureInfo.InvariantCulture)));
						patternGenericParams += string.Format(CultureInfo.InvariantCulture, @",\[(?<{0}>.*)\]", genericParamKeys[i]);
					}
					patternGenericParams += @"$";
					Regex regexGenericParams = new Regex(patternGenericParams, RegexOptions.ExplicitCapture | RegexOptions.Singleline);
					Match matchGenericParams = regexGenericParams.Match(match.Groups[GenericParamsKey].Value);

					// If the split does not match, no argument keys are added.
					if (matchGenericParams.Success)
					{
						foreach (string key in genericParamKeys)
						{
							infos.Add(key, matchGenericParams.Groups[key].Value);
						}
					}
				}
			}

			return infos;
		}
	}
}
