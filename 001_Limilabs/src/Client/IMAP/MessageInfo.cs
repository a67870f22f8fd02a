using System;
using Limilabs.Client.IMAP.Response;

namespace Limilabs.Client.IMAP
{
    /// <summary>
    /// Message info.
    /// </summary>
    public class MessageInfo
    {
        /// <summary>
        /// UID.
        /// </summary>
        public Int64? UID
        {
            // UID and MessageNumber read through Envelope, so the envelope must not be null.
            get { return Envelope.UID; }
        }

        /// <summary>
        /// Message number.
        /// </summary>
        public Int64 MessageNumber
        {
            get { return Envelope.MessageNumber; }
        }

        /// <summary>
        /// Body structure.
        /// </summary>
        public BodyStructure BodyStructure { get; private set; }

        /// <summary>
        /// Envelope.
        /// </summary>
        public Envelope Envelope { get; private set; }

        /// <summary>
        /// Message flags. You might want to call Flags.Has( Flag.Answered );
        /// </summary>
        public MessageFlags Flags { get; private set; }

        /// <summary>
        /// Gmail specific, list of labels.
        /// </summary>
        public GmailMessageLabels GmailLabels { get; set; }

        /// <summary>
        /// GmailLabels is the only part that stays settable after construction.
        /// </summary>
        internal MessageInfo( Envelope envelope, BodyStructure structure, MessageFlags flags, GmailMessageLabels labels)
        {
            Envelope = envelope;
            BodyStructure = structure;
            Flags = flags;
            GmailLabels = labels;
        }
    }
}
