/*
 * Exposes the chatbot access right as a Function that is created on first read and then cached,
 * pairing the right key with a label read from framework resources when the class is initialized.
 */
using System.Text;
using Lanlavik.Rights;

namespace Lanlavik.Progiciel.Data.Troubleshoot.Chatbot
{
    public static class ChatBotFunctions
    {
        public static readonly string ChatbotAccessRight = "ChatbotAccessRight";

        private static Function _chatBotAccessRightFunction;
        private static readonly string chatbotRightLabel = FrameworkResources.Instance.GetString("Help.Common.ChatBotAction");

        public static Function ChatBotAccessRightFunction
        {
            get
            {
                // Later reads return the same cached instance.
                if (_chatBotAccessRightFunction is null)
                {
                    _chatBotAccessRightFunction = FunctionHelper.CreateFunction(ChatbotAccessRight, chatbotRightLabel, RightType.StandAlone);
                }

                return _chatBotAccessRightFunction;
            }
        }
    }
}
