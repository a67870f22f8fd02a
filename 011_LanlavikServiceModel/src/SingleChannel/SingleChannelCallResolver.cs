/*
 * Turns a serialized single-channel request into a serialized response. The request is
 * deserialized, its context properties become a fresh non-WCF service context, the service
 * implementation and contract type are resolved, the method is invoked by reflection, and the
 * return value plus out/ref arguments are serialized back. An empty string is returned when the
 * request, the service or the response is missing. Exceptions raised during processing are caught
 * and turned into serialized responses that carry an exception detail or a generic error text. The
 * Log helper adds an optional timestamp and leading newline to every trace line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using System.Xml.Serialization;
using Lanlavik.ServiceModel.Bindings;
using Lanlavik.ServiceModel.Configuration;
using Lanlavik.ServiceModel.Runtime;
using Lanlavik.ServiceModel.Runtime.Proxies;
using Lanlavik.ServiceModel.Security;
using Lanlavik.ServiceModel.Serialization;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Lanlavik.ServiceModel.SingleChannel
{
	/// <summary>
	/// This class implements the logic of syncrhonous call from a request to a response through a JSON API call.
	/// </summary>
	internal static class SingleChannelCallResolver
	{
		internal static string Resolve(string serializedRequest,
									   ISingleChannelSerializer serializer, IServiceResolver resolver, ILogger logger, IConfiguration configuration,
									   string accessToken)
		{
			// These checks run before the try block, so they are outside the handlers that build
			// error responses.
			Requires.NotNull(serializer, "serializer");
			Requires.NotNull(resolver, "resolver");

			try
			{
				// In each "Avant"/"Après" pair around a step, the first line starts with a newline
				// (withReturn true), so each step shows as its own block in the log.
				Log(logger, LogLevel.Information, $"Appel effectué sur le Controller Mono-Canal HTTP", true, true);

				Log(logger, LogLevel.Debug, "\tAvant désérialisation de la requête", true, true);
				var request = serializer.DeserializeRequest(serializedRequest);
				Log(logger, LogLevel.Debug, "\tAprès désérialisation de la requête", true, false);

				// A null request skips all processing and ends with the failure log and an empty
				// string.
				if (request != null)
				{
					Log(logger, LogLevel.Information, String.Format(CultureInfo.InvariantCulture, "\tRequête : Contrat=\"{0}\" - Méthode=\"{1}\"", request.ContractTypeName, request.MethodName), false, false);
					Log(logger, LogLevel.Debug, "\tAvant extraction du ServiceContext de la requête", true, true);
					// Runs before the service is resolved and called, so the context is already in
					// place when the method executes.
					ExtractServiceContextFromRequest(request, serializer, logger);
					Log(logger, LogLevel.Debug, "\tAprès extraction du ServiceContext de la requête", true, false);
				

					// Gets the service implementation by contract type name.
					Log(logger, LogLevel.Debug, "\tAvant résolution de l'implémentation du service", true, true);
					var serviceImplementationInstance = resolver.Resolve(request.ContractTypeName);
					Log(logger, LogLevel.Debug, "\tAprès résolution de l'implémentation du service", true, false);

					// A null or string result counts as "service not found": nothing is thrown,
					// and control falls through to the empty-string return.
					if (serviceImplementationInstance == null || serviceImplementationInstance is string)
					{
						//____________________________________________________________________________________________________________________
						// Service non trouvé : on quitte et on ne gère pas l'exception qui serait transmise dans un SingleChannelCallResponse
						//____________________________________________________________________________________________________________________
					}
					else
					{
						//__________________________________________________________________________________________________________________
						// Service trouvé: on continue le traitement de la requête en récupérant la méthode et en l'appelant par réflexivité
						//__________________________________________________________________________________________________________________
						var serviceCaller = new ServiceImplementationCaller(logger, TokensContextAccessor.Instance);

						Log(logger, LogLevel.Debug, "\tAvant résolution du contrat", true, true);
						// Contracts registered for SingleChannel are searched first, then WCF
						// ones; FullName must match exactly and case-sensitively.
						var contractType = ContractsAndServicesExplorer.Instance[Configuration.Internal.ProtocolType.SingleChannel].ContractTypes.FirstOrDefault(contract => string.Equals(contract.FullName, request.ContractTypeName, StringComparison.Ordinal));
						if (contractType == null)
						{
							contractType = ContractsAndServicesExplorer.Instance[Configuration.Internal.ProtocolType.WCF].ContractTypes.FirstOrDefault(contract => string.Equals(contract.FullName, request.ContractTypeName, StringComparison.Ordinal));
						}
						
						if (contractType == null)
						{
							throw new InvalidOperationException("The contract ContractTypeName cannot be resolved by reflection.");
						}
						// The type used for the call is fetched again from the assembly loaded by
						// the contract's assembly name, replacing the type found by the explorer.
						var assemblyContractType = System.Reflection.Assembly.Load(contractType.Assembly.GetName());
						if (assemblyContractType != null)
						{
							contractType = assemblyContractType.GetType(contractType.FullName);
						}
						Log(logger, LogLevel.Debug, "\tAprès résolution du contrat", true, false);
						// Arguments keep the request's parameter order; the out/ref loop below
						// reads this same array back by index after the call.
						var serviceCallerArguments = request.Parameters.Select(item => item.Value).ToArray();

						Log(logger, LogLevel.Debug, "\tAvant appel réflexif de la méthode sur l'implémentation de service", true, true);
						var serviceCallerResponse = serviceCaller.CallWithOperationContract(serviceImplementationInstance, contractType, request.MethodName, serviceCallerArguments,
																							accessToken);
						Log(logger, LogLevel.Debug, "\tAprès appel réflexif de la méthode sur l'implémentation de service");

						Log(logger, LogLevel.Debug, "\tAvant construction des paramètres de retour en out ou en ref", true, true);
						var outOrRefValues = new List<object>();
						var outOrRefTypes = new List<Type>();
						// Example: parameters (Normal, Ref, Out) at indexes 0, 1, 2 give values
						// [args[1], args[2]] and their two declared types, in that order.
						for (var i = 0; i < request.Parameters.Count(); i++)
						{
							if (request.Parameters.ElementAt(i).Modifier != SingleChannelCallParameterModifier.Normal)
							{
								outOrRefValues.Add(serviceCallerArguments[i]);
								outOrRefTypes.Add(request.Parameters.ElementAt(i).ParameterType);
							}
						}
						Log(logger, LogLevel.Debug, "\tAprès construction des paramètres de retour en out ou en ref");

						Log(logger, LogLevel.Debug, "\tAvant création et sérialisation de la réponse", true, true);
						SingleChannelCallResponse response = SingleChannelCallerFactory.CreateResponse(
							serviceCallerResponse, outOrRefValues,
							outOrRefTypes);

						// A null response falls through to the failure log and the empty-string
						// return.
						if (response != null)
						{
							var serializedResponse = serializer.SerializeResponse(response);
							Log(logger, LogLevel.Debug, "\tAprès création et sérialisation de la réponse", true, false);

							Log(logger, LogLevel.Information, $"Appel terminé avec succès sur le Controller Mono-Canal HTTP");

							return serializedResponse;
						}
					}
				}

				Log(logger, LogLevel.Information, $"Appel terminé en échec sur le Controller Mono-Canal HTTP");
				// Empty string is the failure result for a null request, an unresolved service or
				// a null response.
				return "";
			}
			catch (LanlavikAuthenticationException exception)
			{
				// Authentication failures always send the full ExceptionDetail and no Error text,
				// without the IncludeExceptionDetailInFaults check used for other exceptions.
				var exceptionDetail = new ExceptionDetail(exception);
				logger?.LogError(exception, "{ExceptionMessage}", exception.Message);

				SingleChannelCallResponse response = new SingleChannelCallResponse(null, null)
				{
					Exception = exceptionDetail
				};
				var serializedResponse = serializer.SerializeResponse(response);

				return serializedResponse;
			}
			catch (Exception exception)
			{
				var exceptionDetail = new ExceptionDetail(exception);
				
				// Stays false when configuration is null, the key is missing or its text does not
				// parse; bool.TryParse ignores case, so "True" enables it.
				bool includeExceptionDetailInFaults = false;

				if (configuration != null)
				{
					var includeExceptionDetailInFaultsString = configuration["IncludeExceptionDetailInFaults"];
					bool.TryParse(includeExceptionDetailInFaultsString, out includeExceptionDetailInFaults);
				}

				string message = "An error happened on the server. For more information, please consult the log on the server or activate the IncludeExceptionDetailInFaults option on the server to send the exception details to the client.";

				// The full detail text is always logged on the server, whatever the setting.
				string detailMessage = GetMessageFromExceptionDetail(exceptionDetail);
				logger?.LogError(exception, "{DetailMessage} {InnerException}", detailMessage, exception.InnerException);

				// With the option on, Error is empty and Exception holds the detail; with it off,
				// only the generic message is sent and Exception is null.
				SingleChannelCallResponse response = new SingleChannelCallResponse(null, null)
				{
					Error = includeExceptionDetailInFaults ? "" : message,
					Exception = includeExceptionDetailInFaults? exceptionDetail: null
				};
				var serializedResponse = serializer.SerializeResponse(response);

				return serializedResponse;
			}
		}

		/// <summary>
		/// Builds a multi-line description, skipping empty fields and recursing into inner
		/// exceptions with one more tab each level. Example: an outer exception with one inner
		/// gives the outer lines unindented, an "Inner Exception :" line, then the inner lines
		/// prefixed by one tab.
		/// </summary>
		private static string GetMessageFromExceptionDetail(ExceptionDetail detail, int tabCount = 0)
		{
			if (detail == null)
			{
				throw new ArgumentNullException("detail");
			}

			string msg = "";
			string tabs = "";
			for (int i = 0; i < tabCount; i++)
			{
				tabs += "\t";
			}
			if (!string.IsNullOrEmpty(detail.Type))
			{
				msg += tabs + "Exception Type : " + detail.Type + Environment.NewLine;
			}
			if (!string.IsNullOrEmpty(detail.Message))
			{
				msg += tabs + "Exception Message : " + detail.Message + Environment.NewLine;
			}
			if (!string.IsNullOrEmpty(detail.HelpLink))
			{
				msg += tabs + "Exception HelpLink : " + detail.HelpLink + Environment.NewLine;
			}
			if (!string.IsNullOrEmpty(detail.StackTrace))
			{
				// The stack trace starts on its own line after the label, since it usually spans
				// several lines.
				msg += tabs + "Exception StackTrace : " + Environment.NewLine + detail.StackTrace + Environment.NewLine;
			}

			if (detail.InnerException != null)
			{
				msg += tabs + "Inner Exception : " + Environment.NewLine;
				msg += GetMessageFromExceptionDetail(detail.InnerException, tabCount + 1);
			}
			return msg;
		}


		private static void ExtractServiceContextFromRequest(SingleChannelCallRequest request, ISingleChannelSerializer serializer, ILogger logger)
		{
			Log(logger, LogLevel.Debug, "création du context non Wcf");
			// A new context is created on every call, so properties from an earlier request do not
			// remain in it.
			ServiceContextBase.NonWcfContext = new ServiceContextBase("https");

			// With no context string, the new context is left with no added properties.
			if (!string.IsNullOrEmpty(request.ContextProperties))
			{
				Log(logger, LogLevel.Debug, "Avant désérialisation du contexte");
				var properties = serializer.DeserializeContextProperties(request.ContextProperties);
				Log(logger, LogLevel.Debug, "Apres désérialisation");

				foreach (var keyValue in properties)
				{
					ServiceContextBase.NonWcfContext.Properties.Add(keyValue.Key, keyValue.Value);
				}
			}
			else
			{
				Log(logger, LogLevel.Debug, "Pas de chaine de context à désérialiser.");
			}

			Log(logger, LogLevel.Debug, $"Fin de la récupération du ServiceContext");
		}

		/// <summary>
		/// Does nothing when logger is null. With withLogTime the output reads "[date - time.mmm]
		/// message": the milliseconds are zero-padded to three digits (7 gives "007"), and the date
		/// and time text come from the current culture's short and long formats. withReturn puts a
		/// newline in front of the result.
		/// </summary>
		internal static void Log(ILogger logger, LogLevel logLevel, string message, bool withLogTime = true, bool withReturn = false)
		{
			if (logger != null)
			{
				string messageFormatted = "";
				if (withLogTime)
				{
					DateTime currentTime = DateTime.Now;
					messageFormatted = string.Format(CultureInfo.InvariantCulture, "[{0} - {1}.{2:000}] {3}", currentTime.ToShortDateString(), currentTime.ToLongTimeString(), currentTime.Millisecond,
																	   message);
				}
				else
				{
					messageFormatted = string.Format(CultureInfo.InvariantCulture, "{0}", message);
				}

				if (withReturn)
				{
					messageFormatted = Environment.NewLine + messageFormatted;
				}

				logger.Log(logLevel, messageFormatted);
			}
		}
	}
}
