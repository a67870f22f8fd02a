/*
 * Sends one message to a list of receivers through a SOAP mailing service, using a fixed chain of
 * remote calls. Send checks the message and channel first. TestConnect then obtains the service
 * proxy and checks the account, and CreateGrpDest gets a group by name, empties it and adds each
 * receiver. InitAndSend creates the mailing for that group, uploads attachments, sets the content
 * and launches it. Each step merges its BusinessResult into the caller's, and the chain stops
 * after the first step that leaves errors.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Lanlavik.Data;
using Lanlavik.Data.Internal;
using Lanlavik.Data.Messaging;
using Lanlavik.ServiceModel;
using Lanlavik.ServiceModel.Configuration;
using Lanlavik.IO;

namespace Lanlavik.Messaging
{
    public static class BulkMessenger
    {
        #region Constantes localisées

        /// <summary>
        /// Base name of the receiver group; CreateGrpDest appends "_" and the context suffix when
        /// one is set, so every call with the same suffix sends the same group name.
        /// </summary>
        private const string ConstGrpName = "Grp_Mailing_Mgr";

		#endregion

		#region Constantes générales

		/// <summary>
		/// TestFonctionnement must return exactly this code; any other value is reported with the
		/// code as the error argument.
		/// </summary>
		private const Int32 ReturnOKTestFct = 50;
		/// <summary>
		/// CreeGroupe, StockeDoc and InitEnvoiMonoWithExp signal success with codes at or above
		/// 100, and the id is the code minus 100: a CreeGroupe result of 142 gives group id 42,
		/// while 99 is reported as an error.
		/// </summary>
		private const Int32 ReturnOKCreateGrp = 100;
		private const Int32 ReturnOKAddPj = 100;
		private const Int32 ReturnOKCreateMsg = 100;
		/// <summary>
		/// VideGroupe, CreeDesti, setDocs, setDocsNotRemove and LanceEnvoi succeed only when they
		/// return exactly 0.
		/// </summary>
		private const Int32 ResultOkAction = 0;
		/// <summary>
		/// Flag values for the LanceEnvoi channel arguments; both channels start at
		/// ConstChannelDisabled, and SetChannelsToUse switches the chosen ones to
		/// ConstChannelEnabled.
		/// </summary>
		private const String ConstChannelDisabled = "O";
		private const String ConstChannelEnabled = "N";

		#endregion

		#region Méthodes membres

		/// <summary>
		/// Runs only the connection test and sends nothing, so a caller learns whether a proxy can
		/// be built and whether the account answers with the expected code.
		/// </summary>
		public static BusinessResult CanSend(MailingContext messageContext)
		{
			BusinessResult<IsafilNet_V2Soap> serviceMessagingResult = TestConnect(messageContext);
			return serviceMessagingResult;
		}

		/// <summary>
		/// Returns the errors of the first stage that fails. The message is changed in place: for
		/// Email, the text body is moved into ContentHtml and ContentText is blanked.
		/// </summary>
		public static BusinessResult Send(Message message,MailingContext messageContext)
		{
			BusinessResult result = new BusinessResult();
			if (message == null)
			{
				result.AddError(BusinessErrorKinds.Message.MessageVoid, ResourceTypes.Error, "Messaging.Common.NoSendWithoutMessage");
				return result;
			}
			if (messageContext == null)
			{
				result.AddError(BusinessErrorKinds.Message.MessageContextVoid, ResourceTypes.Error, "Messaging.Common.NoSendWithoutContext");
				return result;
			}
			switch (messageContext.ChannelToUse)
			{
				// An empty HTML body takes the text body, and the text is then emptied, so setDocs
				// later receives only the HTML.
				case MailingChannels.Email:
					if (String.IsNullOrEmpty(message.ContentHtml))
					{
						message.ContentHtml = message.ContentText;
					}
					if (String.IsNullOrEmpty(message.ContentHtml))
					{
						result.AddError(BusinessErrorKinds.Message.SendMessageVoidContentError, ResourceTypes.Error, "Messaging.Common.NoMsgToSend");
					}
					message.ContentText = String.Empty;
					break;
				case MailingChannels.Sms:
					if (String.IsNullOrEmpty(message.ContentText))
					{
						result.AddError(BusinessErrorKinds.Message.SendMessageVoidContentError, ResourceTypes.Error, "Messaging.Common.NoMsgToSendSms");
					}
					break;
				// When both channels are set, the HTML body falls back to the text as it does for
				// Email, but ContentText is kept for setDocs.
				case MailingChannels.Email | MailingChannels.Sms:
					if (String.IsNullOrEmpty(message.ContentHtml))
					{
						message.ContentHtml = message.ContentText;
					}
					if (String.IsNullOrEmpty(message.ContentHtml))
					{
						result.AddError(BusinessErrorKinds.Message.SendMessageVoidContentError, ResourceTypes.Error, "Messaging.Common.NoMsgToSend");
					}
					break;
				// Any other flag combination, including none, is rejected before any service call
				// is made.
				default:
					result.AddError(BusinessErrorKinds.Message.SendMessageChannelError, ResourceTypes.Error, "Messaging.Common.NoChannelWhereSend");
					break;
			}
			// MessageHelper.Validate runs only once the channel content is present, and the
			// service is not contacted until both checks pass.
			if (!result.IsSuccess) return result;
			result.Merge(MessageHelper.Validate(message));
			if (!result.IsSuccess) return result;

			BusinessResult<IsafilNet_V2Soap> serviceMessagingResult = TestConnect(messageContext);
			result.Merge(serviceMessagingResult);
			if (result.IsSuccess)
			{
				// The group id from CreateGrpDest feeds InitAndSend; when group creation fails,
				// the send step is skipped.
				BusinessResult<Int32> createGpResult = CreateGrpDest(serviceMessagingResult.Value, message.To, messageContext);
				result.Merge(createGpResult);
				if (result.IsSuccess)
				{
					BusinessResult<Int32> initializeMsgResult = InitAndSend(serviceMessagingResult.Value,createGpResult.Value, message, messageContext);
					result.Merge(initializeMsgResult);
				}
			}
			return result;
		}

		/// <summary>
		/// Without a current service context, the shared ServiceProviderHelper instance is used;
		/// otherwise a new ServiceProvider is built from the "ConfigToolsMessaging" global
		/// configuration on each call. The proxy stays in Value even when the test fails.
		/// </summary>
		private static BusinessResult<IsafilNet_V2Soap> TestConnect(MailingContext messageContext)
		{
			Boolean isContextCurrentNull = ServiceContextBase.Current == null;
			BusinessResult<IsafilNet_V2Soap> serviceMessagingResult = new BusinessResult<IsafilNet_V2Soap>
			{
				Value = null
			};
			if (isContextCurrentNull)
			{
				serviceMessagingResult.Value = ServiceProviderHelper<IsafilNet_V2Soap>.Instance;
			} 
			else
			{
				ServiceProvider Sp = new ServiceProvider("ConfigToolsMessaging", ConfigurationType.GlobalConfigurationNamespace, new ClientContextBase());
				serviceMessagingResult.Value = Sp.GetService<IsafilNet_V2Soap>();
			}
			// A null proxy is reported as an initialization error, distinct from errors raised by
			// calls to the service.
			if (serviceMessagingResult.Value != null)
			{
				TestFonctionnementRequest testFonctionnementRequest = new TestFonctionnementRequest
				{
					Body = new TestFonctionnementRequestBody(messageContext.UserWebService, messageContext.PwdWebService)
				};
				TestFonctionnementResponse testFonctionnement = serviceMessagingResult.Value.TestFonctionnement(testFonctionnementRequest);
				// A reply without a body and a reply with a non-matching code use different
				// resource keys, so callers can tell a silent service from one that refuses.
				if (testFonctionnement == null || testFonctionnement.Body == null)
				{
					serviceMessagingResult.AddError(BusinessErrorKinds.Message.SendMessageIIError, 
						ResourceTypes.Error, "Messaging.WebServiceIIError.TestConnectNoReturnError");
				}
				else if (testFonctionnement.Body.TestFonctionnementResult != ReturnOKTestFct)
				{
					serviceMessagingResult.AddError(BusinessErrorKinds.Message.SendMessageIIError, 
						ResourceTypes.Error, "Messaging.WebServiceIIError.TestConnectError", testFonctionnement.Body.TestFonctionnementResult);
				}
			} 
			else
			{
				serviceMessagingResult.AddError(BusinessErrorKinds.Message.SendMessageWSError, 
					ResourceTypes.Error, "Messaging.WebServiceIIError.InitializationError");
			}
			return serviceMessagingResult;
		}

		/// <summary>
		/// Value starts at -1 and becomes the group id only after CreeGroupe succeeds.
		/// </summary>
		private static BusinessResult<Int32> CreateGrpDest(IsafilNet_V2Soap serviceMessaging, ReceiverCollection receivers, MailingContext messageContext)
		{
			BusinessResult<int> result = new BusinessResult<Int32>
			{
				Value = -1
			};
			if (serviceMessaging == null)
			{
				return result;
			}
			// A suffix of "7" gives "Grp_Mailing_Mgr_7"; a null or empty suffix gives the bare
			// base name.
			String groupName = String.IsNullOrEmpty(messageContext.IdGroupDestSuffix) ? ConstGrpName
				: String.Format(CultureInfo.CurrentCulture, "{0}_{1}", ConstGrpName, messageContext.IdGroupDestSuffix);
			
			CreeGroupeRequest creeGpRequest = new CreeGroupeRequest
			{
				Body = new CreeGroupeRequestBody(messageContext.UserWebService, messageContext.PwdWebService, groupName, 0, true)
			};
			CreeGroupeResponse creeGroupe = serviceMessaging.CreeGroupe(creeGpRequest);
			if (creeGroupe == null || creeGroupe.Body == null)
			{
				result.AddError(BusinessErrorKinds.Message.SendMessageIIError, ResourceTypes.Error, "Messaging.WebServiceIIError.LoadGrpDestNoReturnError");
			}
			else if (creeGroupe.Body.CreeGroupeResult < ReturnOKCreateGrp)
			{
				result.AddError(BusinessErrorKinds.Message.SendMessageIIError, ResourceTypes.Error, "Messaging.WebServiceIIError.LoadGrpDestError", 
					creeGroupe.Body.CreeGroupeResult);
			}
			if (!result.IsSuccess) return result;
			// Converts the CreeGroupe code to the group id used by VideGroupe, CreeDesti and the
			// caller; a code of 105 gives group id 5.
			result.Value = creeGroupe.Body.CreeGroupeResult - ReturnOKCreateGrp;

			VideGroupeRequest viderGpRequest = new VideGroupeRequest
			{
				Body = new VideGroupeRequestBody(messageContext.UserWebService, messageContext.PwdWebService, result.Value, false)
			};
			// Old receivers are cleared so that only this message's recipients get it. A failed
			// clear stops the chain.
			VideGroupeResponse videGroupe = serviceMessaging.VideGroupe(viderGpRequest);
			if (videGroupe == null || videGroupe.Body == null)
			{
				result.AddError(BusinessErrorKinds.Message.SendMessageIIError, ResourceTypes.Error, "Messaging.WebServiceIIError.LoadGrpDestNoReturnError");
			}
			else if (videGroupe.Body.VideGroupeResult != ResultOkAction)
			{
				result.AddError(BusinessErrorKinds.Message.SendMessageIIError, ResourceTypes.Error, "Messaging.WebServiceIIError.LoadGrpDestError", 
					videGroupe.Body.VideGroupeResult);
			}
			if (!result.IsSuccess) return result;

			CreeDestiRequest addDestRequest = new CreeDestiRequest();
			// Every receiver is attempted: a failing CreeDesti adds an error naming that receiver,
			// but the loop goes on, so the result can list several failures. One request object is
			// reused, with a new body on each pass.
			foreach (Receiver receiver in receivers)
			{
				InitReceiver(receiver);

				addDestRequest.Body = new CreeDestiRequestBody(messageContext.UserWebService, messageContext.PwdWebService,
					result.Value, receiver.LastName, receiver.FirstName, 
					String.Empty, receiver.Mail, 
					String.Empty, String.Empty, receiver.CityCode, receiver.CityName, 
					receiver.Country, receiver.CallFax, receiver.MobileNumber, receiver.EMail,
                    String.Empty);
				CreeDestiResponse addDestResult = serviceMessaging.CreeDesti(addDestRequest);
				if (addDestResult == null || addDestResult.Body == null)
				{
					result.AddError(BusinessErrorKinds.Message.SendMessageIIError, 
						ResourceTypes.Error, "Messaging.WebServiceIIError.AddDestNoReturnError",
						receiver.FirstName, receiver.LastName);
				}
				else if (addDestResult.Body.CreeDestiResult != ResultOkAction)
				{
					result.AddError(BusinessErrorKinds.Message.SendMessageIIError, ResourceTypes.Error, "Messaging.WebServiceIIError.AddDestError",
						receiver.FirstName, receiver.LastName, addDestResult.Body.CreeDestiResult);
				}				
			}
			return result;
		}

        /// <summary>
        /// Value holds the mailing id taken from InitEnvoiMonoWithExp, and every later call targets
        /// it. With no proxy, Value stays -1 and no error is added.
        /// </summary>
        private static BusinessResult<Int32> InitAndSend(IsafilNet_V2Soap serviceMessaging, Int32 idGrpDest, Message message, MailingContext messageContext)
		{			
			BusinessResult<Int32> result = new BusinessResult<Int32>
			{
				Value = -1
			};
			if (serviceMessaging == null) return result;
			// InitializeMessage records its errors in result, so the check right after it must
			// come before the response body is read.
			InitEnvoiMonoWithExpResponse initEnvoi = InitializeMessage(serviceMessaging, idGrpDest, message, messageContext, result);
			if (!result.IsSuccess) return result;
			result.Value = initEnvoi.Body.InitEnvoiMonoWithExpResult - ReturnOKCreateMsg;

			Int32 idDoc = 0;
			Boolean isFirstAttachement = true;
			// Each attachment file is read whole into a buffer the size of the stream, then
			// uploaded with StockeDoc; the document id is the returned code minus 100.
			foreach (MessageAttachment attachment in message.Attachment)
			{
				StockeDocRequest addAttachmentRequest = new StockeDocRequest
				{
					Body = new StockeDocRequestBody(messageContext.UserWebService, messageContext.PwdWebService, 
						attachment.Label, String.Empty, null, true)
				};

				Byte[] attachmentContent = null;
				// FileMode.Open throws when the file does not exist; nothing here catches the
				// exception, so it leaves Send.
				using (FileStream stream = new FileStream(attachment.Path, FileMode.Open, FileAccess.Read))
				{
					attachmentContent = new Byte[stream.Length];
					StreamHelper.CopyTo(stream, attachmentContent, 0, stream.Length);
				}

				addAttachmentRequest.Body.varContenu = attachmentContent;
				
				StockeDocResponse addAttachmentResult = serviceMessaging.StockeDoc(addAttachmentRequest);
				if (addAttachmentResult == null || addAttachmentResult.Body == null)
				{
					result.AddError(BusinessErrorKinds.Message.SendMessageIIError, ResourceTypes.Error, "Messaging.WebServiceIIError.AddAttachmentNoReturnError");
				}
				else if (addAttachmentResult.Body.StockeDocResult < ReturnOKAddPj)
				{
					result.AddError(BusinessErrorKinds.Message.SendMessageIIError, 
						ResourceTypes.Error, "Messaging.WebServiceIIError.InitSendError", 
						addAttachmentResult.Body.StockeDocResult);
				}
				// A storage failure stops the loop before the missing id can be used.
				if (!result.IsSuccess) break;
				idDoc = addAttachmentResult.Body.StockeDocResult - ReturnOKAddPj;

				// The first stored document is linked with setDocs and later ones with
				// setDocsNotRemove; each of these calls also resends the title and both bodies.
				if (isFirstAttachement)
				{
					setDocsRequest addContentRequest = new setDocsRequest
					{
						Body = new setDocsRequestBody(messageContext.UserWebService, messageContext.PwdWebService, result.Value, 
							0, idDoc, 0, message.Title, message.ContentHtml, message.ContentText)
					};
					setDocsResponse addContentResult = serviceMessaging.setDocs(addContentRequest);
					if (addContentResult == null || addContentResult.Body == null)
					{
						result.AddError(BusinessErrorKinds.Message.SendMessageIIError, ResourceTypes.Error, "Messaging.WebServiceIIError.AddContentToSendNoReturnError");
					}
					else if (addContentResult.Body.setDocsResult != ResultOkAction)
					{
						result.AddError(BusinessErrorKinds.Message.SendMessageIIError, 
							ResourceTypes.Error, "Messaging.WebServiceIIError.AddContentToSendError", 
							addContentResult.Body.setDocsResult);
					}
				}
				else
				{
					setDocsNotRemoveRequest addContentRequest = new setDocsNotRemoveRequest
					{
						Body = new setDocsNotRemoveRequestBody(messageContext.UserWebService, messageContext.PwdWebService, result.Value,
							0, idDoc, 0, message.Title, message.ContentHtml, message.ContentText)
					};
					setDocsNotRemoveResponse addContentResult = serviceMessaging.setDocsNotRemove(addContentRequest);
					if (addContentResult == null || addContentResult.Body == null)
					{
						result.AddError(BusinessErrorKinds.Message.SendMessageIIError, ResourceTypes.Error, "Messaging.WebServiceIIError.AddContentToSendNoReturnError");
					}
					else if (addContentResult.Body.setDocsNotRemoveResult != ResultOkAction)
					{
						result.AddError(BusinessErrorKinds.Message.SendMessageIIError, 
							ResourceTypes.Error, "Messaging.WebServiceIIError.AddContentToSendError", 
							addContentResult.Body.setDocsNotRemoveResult);
					}
				}
				isFirstAttachement = false;
			}

			// A message without attachments still needs its title and bodies set, so setDocs is
			// sent with document id 0.
			if (isFirstAttachement)
			{
				setDocsRequest addContentRequest = new setDocsRequest
				{
					Body = new setDocsRequestBody(messageContext.UserWebService, messageContext.PwdWebService, result.Value, 
						0, 0, 0, message.Title, message.ContentHtml, message.ContentText)
				};
				setDocsResponse addContentResult = serviceMessaging.setDocs(addContentRequest);
				if (addContentResult == null || addContentResult.Body == null)
				{
					result.AddError(BusinessErrorKinds.Message.SendMessageIIError, ResourceTypes.Error, 
						"Messaging.WebServiceIIError.AddContentToSendNoReturnError");
				}
				else if (addContentResult.Body.setDocsResult != ResultOkAction)
				{
					result.AddError(BusinessErrorKinds.Message.SendMessageIIError, 
						ResourceTypes.Error, "Messaging.WebServiceIIError.AddContentToSendError", 
						addContentResult.Body.setDocsResult);
				}
			}

			String tagEMailEnable = ConstChannelDisabled;
			String tagSmsEnable = ConstChannelDisabled;
			SetChannelsToUse(messageContext, ref tagEMailEnable, ref tagSmsEnable);
			// LanceEnvoi is called only when no earlier step left an error; Value keeps the
			// mailing id in either case.
			if (!result.IsSuccess) return result;
			LanceEnvoiRequest sendRequest = new LanceEnvoiRequest
			{
				Body = new LanceEnvoiRequestBody(messageContext.UserWebService, messageContext.PwdWebService, result.Value, 
					ConstChannelDisabled, tagEMailEnable, ConstChannelDisabled, tagSmsEnable)
			};
			LanceEnvoiResponse sendResult = serviceMessaging.LanceEnvoi(sendRequest);
			if (sendResult == null || sendResult.Body == null)
			{
				result.AddError(BusinessErrorKinds.Message.SendMessageIIError, ResourceTypes.Error, "Messaging.WebServiceIIError.SendNoReturnError");
			}
			else if (sendResult.Body.LanceEnvoiResult != ResultOkAction)
			{
				result.AddError(BusinessErrorKinds.Message.SendMessageIIError, ResourceTypes.Error, "Messaging.WebServiceIIError.SendError", sendResult.Body.LanceEnvoiResult);
			}
			return result;
		}

		/// <summary>
		/// Creates the mailing for the group, using the sender label and address. It returns the
		/// raw response, which may be null, and reports problems only through brIdMsg. The numeric
		/// arguments are passed as given.
		/// </summary>
		private static InitEnvoiMonoWithExpResponse InitializeMessage(IsafilNet_V2Soap serviceMessaging, Int32 idGrpDest, Message message, MailingContext messageContext,
			BusinessResult<Int32> brIdMsg)
		{
			InitEnvoiMonoWithExpRequest InitEnvoi = new InitEnvoiMonoWithExpRequest
			{
				Body = new InitEnvoiMonoWithExpRequestBody(messageContext.UserWebService, messageContext.PwdWebService, 
					idGrpDest, 4, 1, 3, 2, message.Sender.Label, message.Sender.EMail)
			};
			InitEnvoiMonoWithExpResponse initEnvoi = serviceMessaging.InitEnvoiMonoWithExp(InitEnvoi);
			if (initEnvoi == null || initEnvoi.Body == null)
			{
				brIdMsg.AddError(BusinessErrorKinds.Message.SendMessageIIError, ResourceTypes.Error, "Messaging.WebServiceIIError.InitSendNoReturnError");
			}
			else if (initEnvoi.Body.InitEnvoiMonoWithExpResult < ReturnOKCreateMsg)
			{
				brIdMsg.AddError(BusinessErrorKinds.Message.SendMessageIIError, ResourceTypes.Error, "Messaging.WebServiceIIError.InitSendError", 
					initEnvoi.Body.InitEnvoiMonoWithExpResult);
			}
			return initEnvoi;
		}
 
		/// <summary>
		/// An unmatched channel value leaves both flags disabled, though Send has already rejected
		/// such values before reaching this point.
		/// </summary>
		private static void SetChannelsToUse(MailingContext messageContext, ref String tagEMailEnable, ref String tagSmsEnable)
		{
			switch (messageContext.ChannelToUse)
			{
				case MailingChannels.Email:
					tagEMailEnable = ConstChannelEnabled;
					break;
				case MailingChannels.Sms:
					tagSmsEnable = ConstChannelEnabled;
					break;
				case MailingChannels.Email | MailingChannels.Sms:
					tagEMailEnable = ConstChannelEnabled;
					tagSmsEnable = ConstChannelEnabled;
					break;
			}
		}
		
		/// <summary>
		/// Replaces each null string field with String.Empty in place, so the Receiver objects in
		/// the caller's collection are altered. This is done before their fields are copied into
		/// the CreeDesti body.
		/// </summary>
		private static void InitReceiver(Receiver receiver)
		{
			if (receiver == null) return;
			if (receiver.CallFax == null) receiver.CallFax = String.Empty;
			if (receiver.CityCode == null) receiver.CityCode = String.Empty;
			if (receiver.CityName == null) receiver.CityName = String.Empty;
			if (receiver.Country == null) receiver.Country = String.Empty;
			if (receiver.EMail == null) receiver.EMail = String.Empty;
			if (receiver.FirstName == null) receiver.FirstName = String.Empty;
			if (receiver.LastName == null) receiver.LastName = String.Empty;
			if (receiver.Mail == null) receiver.Mail = String.Empty;
			if (receiver.MobileNumber == null) receiver.MobileNumber = String.Empty;
		}

		#endregion
	}
}
