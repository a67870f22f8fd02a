/*
 * Throttles a thread by message size against the configured upload and download limits, and
 * measures a WCF message's encoded size. The measurement uses reflection into non-public
 * System.ServiceModel message types. Those lookups run once and are then cached in static fields
 * shared by all calls.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using System.Threading;
namespace Lanlavik.ServiceModel.Dispatcher
{
    internal static class MessageUtils
    {
        #region Fields

        /// <summary>
        /// These stay unset until the first GetSizeMessage call fills them all; the flag is set
        /// last, so a failed lookup is retried on the next call.
        /// </summary>
        private static bool _getSizeInitialized = false;
        private static Type _getSize_TypeOfBufferedMessage;
        private static Type _getSize_TypeOfPatternMessage;
        private static System.Reflection.FieldInfo _getSize_miMessageInfo_BufferedMessage;
        private static System.Reflection.FieldInfo _getSize_miMessageInfo_PatternMessage;
        private static System.Reflection.PropertyInfo _getSize_miMessageInfo_Buffer;
        private static Type _getSize_TypeOfStreamedMessage;
        private static System.Reflection.FieldInfo _getSize_miMessageInfo_StreamedMessage;

        #endregion

        #region Methods
        /// <summary>
        /// Met en attente le thread courant selon les limites de débit montant et descendant.
        /// </summary>
        /// <param name="sizeRequest"></param>
        /// <param name="sizeResponse"></param>
        public static void WaitForLimiter(long sizeRequest, long sizeResponse)
        {
            // The size is divided by limiter×1024/8 and scaled to milliseconds. For example, with
            // UploadLimiter 1024 the divisor is 131072, so a 262144-byte request sleeps 2000 ms.
            // Convert.ToInt32 rounds to the nearest integer.
            Thread.Sleep(Convert.ToInt32(sizeRequest / (ServiceProvider.UploadLimiter * 1024.00 / 8.00) * 1000.00));
            Thread.Sleep(Convert.ToInt32(sizeResponse / (ServiceProvider.DownloadLimiter * 1024.00 / 8.00) * 1000.00));
        }

        public static int GetSizeMessage(Message reply)
        {
            if (_getSizeInitialized == false)
            {
                // Types are looked up in the assembly of the first reply passed in, by full name,
                // including the nested PatternMessage type written with '+'.
                _getSize_TypeOfBufferedMessage = reply.GetType().Assembly.GetType("System.ServiceModel.Channels.BufferedMessage");
                _getSize_miMessageInfo_BufferedMessage = _getSize_TypeOfBufferedMessage.GetField("messageData", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                _getSize_TypeOfPatternMessage = reply.GetType().Assembly.GetType("System.ServiceModel.Channels.MessagePatterns+PatternMessage");
                _getSize_miMessageInfo_PatternMessage = _getSize_TypeOfPatternMessage.GetField("messageData", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                _getSize_TypeOfStreamedMessage = reply.GetType().Assembly.GetType("System.ServiceModel.Channels.StreamedMessage");
                _getSize_miMessageInfo_StreamedMessage = _getSize_TypeOfStreamedMessage.GetField("messageData", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

                // All three message kinds hold their data in a messageData field, and its Buffer
                // property exposes the encoded bytes as an ArraySegment.
                Type TypeOfMessageData = reply.GetType().Assembly.GetType("System.ServiceModel.Channels.IBufferedMessageData");
                _getSize_miMessageInfo_Buffer = TypeOfMessageData.GetProperty("Buffer", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
                _getSizeInitialized = true;
            }

            System.Reflection.FieldInfo miMessageInfo = null;
            string currentMessageName = reply.GetType().Name;
            // Matching is by simple type name only, so any other message class throws below.
            if (currentMessageName == _getSize_TypeOfBufferedMessage.Name)
            {
                miMessageInfo = _getSize_miMessageInfo_BufferedMessage;
            }
            else if (currentMessageName == _getSize_TypeOfPatternMessage.Name)
            {
                miMessageInfo = _getSize_miMessageInfo_PatternMessage;
            }
            else if (currentMessageName == _getSize_TypeOfStreamedMessage.Name)
            {
                miMessageInfo = _getSize_miMessageInfo_StreamedMessage;
            }
            else
            {
                throw new System.SystemException("reply.GetType().Name unknown : " + currentMessageName);
            }

            var messageData = miMessageInfo.GetValue(reply);
            ArraySegment<byte> buffer = (ArraySegment<byte>)_getSize_miMessageInfo_Buffer.GetValue(messageData, null);
            // Count is the length of the segment, not of the underlying array, so it gives the
            // encoded message size in bytes.
            return buffer.Count;
        }
        #endregion
    }
}
