/*
 * Wraps a parsed MimeDocument as an e-mail message, exposing its headers as typed properties, its
 * text and HTML bodies, and its attachments sorted into visual and non-visual parts. Typed header
 * access goes through header objects that the constructor creates and registers on the document,
 * so each property reads or writes one header object's Value. Signing, encryption and DKIM calls
 * are handed to the document, and builders are returned for replies, forwards and attachment
 * removal. Attachment, appointment and vCard lists are filled by the Add methods and exposed
 * read-only.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Limilabs.Infrastructure;
using Limilabs.Mail.Appointments;
using Limilabs.Mail.BusinessCard;
using Limilabs.Mail.DKIM;
using Limilabs.Mail.Headers;
using Limilabs.Mail.Headers.Listeners;
using Limilabs.Mail.Headers.Listeners.Address;
using Limilabs.Mail.Headers.Listeners.BrackedId;
using Limilabs.Mail.Headers.Listeners.Date;
using Limilabs.Mail.Headers.Listeners.Url;
using Limilabs.Mail.Html2Text;
using Limilabs.Mail.MIME;
using System.Diagnostics;

namespace Limilabs.Mail {
    /// <summary>
    /// Represents e-mail message.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("Subject = {Subject}; Attachments = {Attachments.Count};")]
    internal class MailMessage : IMail {
        /// <summary>
        /// Every part passed to AddAttachment or AddVisual goes into _attachments and into one of
        /// the two lists below, so Attachments is always the union of NonVisuals and Visuals.
        /// </summary>
        readonly MimeDataList _attachments = new MimeDataList();
        readonly MimeDataList _nonVisuals = new MimeDataList();
        readonly MimeDataList _visuals = new MimeDataList();

        /// <summary>
        /// Filled only by AddAppointment and AddVCard, which also file the same part into the
        /// attachment lists, so a calendar or vCard part shows up both here and in Attachments.
        /// </summary>
        readonly List<Appointment> _appointments = new List<Appointment>();
        readonly List<VCard> _vcards = new List<VCard>();

        #region Listeners

        /// <summary>
        /// Each header object is bound to one header name in CreateListners and registered on
        /// Document; the properties below only read or write these objects' Value.
        /// </summary>
        StringHeader _subjectListener;
        MailBoxHeader _senderListener;

        MailBoxListHeader _fromListener;
        AddressListHeader _replyToListener;
        AddressListHeader _toListener;
        AddressListHeader _ccListener;
        AddressListHeader _bccListener;

        MailBoxListHeader _notificationToListener;
        MailBoxListHeader _returnReceiptToListener;
        MailBoxListHeader _xConfirmReadingToListener;

        BracketIdHeader _messageIDListener;
        BracketIdHeader _inReplyToListener;
        BracketIdListHeader _referencesToListener;

        PriorityHeader _priorityListener;
        IntHeader _xPriorityListener;
        SensitivityHeader _sensitivityListener;
        ImportanceHeader _importanceListener;

        UrlListHeader _listArchiveListener;
        UrlListHeader _listHelpListener;
        BracketIdHeader _listIdListener;
        UrlListHeader _listOwnerListener;
        UrlListHeader _listPostListener;
        UrlListHeader _listSubscribeListener;
        UrlListHeader _listUnsubscribeListener;

        DateTimeHeader _dateTimeListener;
        ReceivedHeader _receivedListener;

        #endregion

        public MimeDocument Document { get; private set; }

        #region Constructors

        /// <summary>
        /// The document is required because every header object is registered on it, and the
        /// properties read through those objects right after construction.
        /// </summary>
        public MailMessage(MimeDocument mimeDocument) {
            Argument.IsNotNull(mimeDocument, "mimeDocument");
            Document = mimeDocument;
            CreateListners();
        }

        /// <summary>
        /// Every header field is assigned here, so any property that touches a header object
        /// depends on this having run. The priority, importance, sensitivity and received objects
        /// take no header name here.
        /// </summary>
        void CreateListners() {
            _subjectListener = new StringHeader("Subject");
            _senderListener = new MailBoxHeader("Sender");
            _messageIDListener = new BracketIdHeader("Message-ID");
            _inReplyToListener = new BracketIdHeader("In-Reply-To");
            _referencesToListener = new BracketIdListHeader("References");
            _importanceListener = new ImportanceHeader();
            _priorityListener = new PriorityHeader();
            _xPriorityListener = new IntHeader("X-Priority");
            _sensitivityListener = new SensitivityHeader();
            _listArchiveListener = new UrlListHeader("List-Archive");
            _listHelpListener = new UrlListHeader("List-Help");
            _listIdListener = new BracketIdHeader("List-ID");
            _listOwnerListener = new UrlListHeader("List-Owner");
            _listPostListener = new UrlListHeader("List-Post");
            _listSubscribeListener = new UrlListHeader("List-Subscribe");
            _listUnsubscribeListener = new UrlListHeader("List-Unsubscribe");
            _dateTimeListener = new DateTimeHeader("Date");

            _fromListener = new MailBoxListHeader("From");
            _replyToListener = new AddressListHeader("Reply-To");
            _toListener = new AddressListHeader("To");
            _ccListener = new AddressListHeader("Cc");
            _bccListener = new AddressListHeader("Bcc");

            _notificationToListener = new MailBoxListHeader("Disposition-Notification-To");
            _returnReceiptToListener = new MailBoxListHeader("Return-Receipt-To");
            _xConfirmReadingToListener = new MailBoxListHeader("X-Confirm-Reading-To");

            _receivedListener = new ReceivedHeader();

            // Registration follows creation so that every field is non-null by the time Document
            // holds it; adding a header property means both creating and registering its object
            // here.
            Document.AddListener(_subjectListener);
            Document.AddListener(_senderListener);
            Document.AddListener(_messageIDListener);
            Document.AddListener(_inReplyToListener);
            Document.AddListener(_referencesToListener);
            Document.AddListener(_importanceListener);
            Document.AddListener(_priorityListener);
            Document.AddListener(_xPriorityListener);
            Document.AddListener(_sensitivityListener);
            Document.AddListener(_listArchiveListener);
            Document.AddListener(_listHelpListener);
            Document.AddListener(_listIdListener);
            Document.AddListener(_listOwnerListener);
            Document.AddListener(_listPostListener);
            Document.AddListener(_listSubscribeListener);
            Document.AddListener(_listUnsubscribeListener);
            Document.AddListener(_dateTimeListener);
            Document.AddListener(_fromListener);
            Document.AddListener(_replyToListener);
            Document.AddListener(_toListener);
            Document.AddListener(_ccListener);
            Document.AddListener(_bccListener);
            Document.AddListener(_notificationToListener);
            Document.AddListener(_returnReceiptToListener);
            Document.AddListener(_xConfirmReadingToListener);
            Document.AddListener(_receivedListener);
        }
        #endregion

        #region Properties

        public string Subject {
            get { return _subjectListener.Value; }
            set { _subjectListener.Value = value; }
        }

        public string MimeVersion {
            get { return Document.MimeVersion; }
            set { Document.MimeVersion = value; }
        }

        public string MessageID {
            get { return _messageIDListener.Value; }
            set { _messageIDListener.Value = value; }
        }

        public string InReplyTo {
            get { return _inReplyToListener.Value; }
            set { _inReplyToListener.Value = value; }
        }

        /// <summary>
        /// None of the list-valued headers has a setter; callers change them through the returned
        /// list, as RequestReadReceipt does with Clear and AddRange.
        /// </summary>
        public IList<MailBox> From {
            get {
                return _fromListener.Value;
            }
        }

        /// <summary>
        /// Falls back to the first From mailbox when no Sender value is present. For example, with
        /// From "a@x, b@y" and no Sender, this returns a@x. With both empty it returns null.
        /// </summary>
        public MailBox Sender {
            get {
                var sender = _senderListener.Value;
                if (sender == null && From.Count > 0)
                    sender = From[0];
                return sender;
            }
            // Writes only the Sender header; setting null brings back the From fallback in the
            // getter.
            set {
                _senderListener.Value = value;
            }
        }

        public IList<MailAddress> ReplyTo {
            get {
                return _replyToListener.Value;
            }
        }

        public IList<MailAddress> To {
            get {
                return _toListener.Value;
            }
        }

        public IList<MailAddress> Cc {
            get {
                return _ccListener.Value;
            }
        }

        public IList<MailAddress> Bcc {
            get {
                return _bccListener.Value;
            }
        }

        public IList<MailBox> NotificationTo {
            get {
                return _notificationToListener.Value;
            }
        }

        public IList<MailBox> ReturnReceiptTo {
            get {
                return _returnReceiptToListener.Value;
            }
        }

        public IList<MailBox> XConfirmReadingTo {
            get {
                return _xConfirmReadingToListener.Value;
            }
        }

        public DateTime? Date {
            get {
                return _dateTimeListener.Value;
            }
            set {
                _dateTimeListener.Value = value;
            }
        }

        public IList<string> ListArchive {
            get {
                return _listArchiveListener.Value;
            }
        }

        public IList<string> ListHelp {
            get {
                return _listHelpListener.Value;
            }
        }

        public string ListId {
            get { return _listIdListener.Value; }
            set { _listIdListener.Value = value; }
        }

        public IList<string> ListOwner {
            get {
                return _listOwnerListener.Value;
            }
        }

        public IList<string> ListPost {
            get {
                return _listPostListener.Value;
            }
        }

        public IList<string> ListSubscribe {
            get {
                return _listSubscribeListener.Value;
            }
        }

        public IList<string> ListUnsubscribe {
            get {
                return _listUnsubscribeListener.Value;
            }
        }

        public MimeImportance Importance {
            get { return _importanceListener.Value; }
            set { _importanceListener.Value = value; }
        }

        public MimePriority Priority {
            get { return _priorityListener.Value; }
            set { _priorityListener.Value = value; }
        }

        public int? XPriority {
            get { return _xPriorityListener.Value; }
            set { _xPriorityListener.Value = value; }
        }

        public MimeSensitivity Sensitivity {
            get { return _sensitivityListener.Value; }
            set { _sensitivityListener.Value = value; }
        }

        public IList<ReceivedEntry> Received {
            get {
                return _receivedListener.Value;
            }
        }

        /// <summary>
        /// TextData and HtmlData may be null, which IsText and IsHtml test; Text and Html turn null
        /// into an empty string, so use the Is flags to tell a missing body from an empty one.
        /// </summary>
        public MimeText TextData { get; set; }

        public MimeText HtmlData { get; set; }

        [Obsolete]
        public string TextDataString {
            get {
                return Text;
            }
        }

        [Obsolete]
        public string HtmlDataString {
            get {
                return Html;
            }
        }

        public string Text {
            get {
                if (TextData != null)
                    return TextData.Text;
                return string.Empty;
            }
        }

        public string Html {
            get {
                if (HtmlData != null)
                    return HtmlData.Text;
                return string.Empty;
            }
        }

        /// <summary>
        /// IsRtf tests only for non-null, so an empty Rtf string still counts as RTF.
        /// </summary>
        public string Rtf { get; set; }

        public bool IsRtf {
            get { return Rtf != null; }
        }

        public bool IsHtml {
            get { return HtmlData != null; }
        }

        public bool IsText {
            get { return TextData != null; }
        }

        /// <summary>
        /// These return the internal lists themselves behind a read-only interface, so later Add
        /// calls show up in collections a caller already holds.
        /// </summary>
        public IMimeDataReadOnlyCollection Attachments {
            get { return _attachments; }
        }

        public IMimeDataReadOnlyCollection Visuals {
            get { return _visuals; }
        }

        public IMimeDataReadOnlyCollection NonVisuals {
            get { return _nonVisuals; }
        }

        /// <summary>
        /// AsReadOnly builds a new wrapper on each call, but it still reflects the live list
        /// underneath.
        /// </summary>
        public ReadOnlyCollection<Appointment> Appointments {
            get { return _appointments.AsReadOnly(); }
        }

        public ReadOnlyCollection<VCard> VCards {
            get { return _vcards.AsReadOnly(); }
        }

        public bool IsSigned {
            get {
                return Document.IsSigned;
            }
        }

        public bool IsEncrypted {
            get {
                return Document.IsEncrypted;
            }
        }

        public bool NeedsDecryption {
            get {
                return Document.NeedsDecryption;
            }
        }

        /// <summary>
        /// The document's signature check runs first, then each From address is checked as a
        /// signer. With an empty From list, only the signature itself is checked.
        /// </summary>
        public void CheckSignature(bool verifySignatureOnly) {
            Document.CheckSignature(verifySignatureOnly);

            foreach (var mailer in From) {
                Document.CheckSigner(mailer.Address);
            }
        }

        public HeaderCollection Headers {
            get {
                return Document.Root.Headers;
            }
        }

        public SignedCms GetSignedCms() {
            return Document.GetSignedCms();
        }

        public EnvelopedCms GetEnvelopedCms() {
            return Document.GetEnvelopedCms();
        }

        public void ReSignWith(X509Certificate2 certificate) {
            Document.ReSignWith(certificate);
        }

        public bool IsDKIMSigned {
            get {
                return Document.IsDKIMSigned;
            }
        }

        public DKIMSignatureInfo DKIMSignatureInfo {
            get {
                return Document.DKIMSignatureInfo;
            }
        }

        public IList<string> References {
            get {
                return _referencesToListener.Value;
            }
        }
        #endregion

        /// <summary>
        /// Only the Attachment disposition counts as an attachment; any other disposition value
        /// files the part as a visual.
        /// </summary>
        public void AddAttachmentOrVisual(MimeData mime) {
            if (mime.ContentDisposition.Value == MimeDisposition.Attachment)
                AddAttachment(mime);
            else
                AddVisual(mime);
        }

        /// <summary>
        /// Goes into both the full list and the non-visual list; adding the same part twice puts it
        /// in each list twice.
        /// </summary>
        public void AddAttachment(MimeData mime) {
            _attachments.Add(mime);
            _nonVisuals.Add(mime);
        }

        public void AddVisual(MimeData mime) {
            _attachments.Add(mime);
            _visuals.Add(mime);
        }

        /// <summary>
        /// The appointment is taken from the part before the part is filed, and filing follows the
        /// part's disposition like any other part.
        /// </summary>
        public void AddAppointment(MimeCalendar mime) {
            _appointments.Add(mime.GetAppointment());
            AddAttachmentOrVisual(mime);
        }

        public void AddVCard(MimeVCard mime) {
            _vcards.Add(mime.GetVCard());
            AddAttachmentOrVisual(mime);
        }

        /// <summary>
        /// Bcc is turned off only for this render and turned back on afterwards, so the returned
        /// EML text has no Bcc header while the message keeps its Bcc list.
        /// </summary>
        public string RenderEml() {
            var sb = new StringBuilder();
            _bccListener.ShouldRender = false;
            Document.Render(sb);
            _bccListener.ShouldRender = true;
            return sb.ToString();
        }

        /// <summary>
        /// Unlike RenderEml, Bcc is not switched off here, so the saved file includes it. The text
        /// is written in Windows-1252.
        /// </summary>
        public void Save(string path) {
            var sb = new StringBuilder();
            Document.Render(sb);
            File.WriteAllText(path,
                sb.ToString(), CommonEncodings.Windows1252);
        }

        public string GetBodyAsHtml() {
            var provider = new HtmlProvider(this);
            return provider.GetBodyAsHtml();
        }

        /// <summary>
        /// Prefers the plain-text body; otherwise converts Html, which is an empty string when
        /// there is no HTML body, so the result is never null from that branch.
        /// </summary>
        public string GetBodyAsText() {
            if (IsText)
                return Text;

            return GetTextFromHtml();
        }

        /// <summary>
        /// Always converts the HTML body, even when a text body exists; an absent HTML body
        /// converts from an empty string.
        /// </summary>
        public string GetTextFromHtml() {
            var converter = new Html2TextConverter(Html);
            return converter.GetPlainText();
        }

        public void SaveHtmlAs(string path) {
            var saver = new HtmlSaver(this);
            saver.SaveHtmlAs(path);
        }

        /// <summary>
        /// Sets all three priority headers together so that clients reading any one of them agree:
        /// X-Priority 1, Priority Urgent, Importance High. PriorityLow mirrors this with 5,
        /// NonUrgent and Low.
        /// </summary>
        public void PriorityHigh() {
            XPriority = 1;
            Priority = MimePriority.Urgent;
            Importance = MimeImportance.High;
        }

        public void PriorityLow() {
            XPriority = 5;
            Priority = MimePriority.NonUrgent;
            Importance = MimeImportance.Low;
        }

        /// <summary>
        /// All three receipt lists are cleared and then refilled from From, so calling this again
        /// does not add duplicates. With an empty From, all three end up empty.
        /// </summary>
        public void RequestReadReceipt() {
            NotificationTo.Clear();
            ReturnReceiptTo.Clear();
            XConfirmReadingTo.Clear();

            NotificationTo.AddRange(From);
            ReturnReceiptTo.AddRange(From);
            XConfirmReadingTo.AddRange(From);
        }

        public GenericPriority GetGenericPriority() {
            var handler = new GenericPriorityHandler(this);
            return handler.GetGenericPriority();
        }

        /// <summary>
        /// Passes an empty certificate list; the overloads differ only in how many certificates go
        /// to Document.Decrypt.
        /// </summary>
        public IMail Decrypt() {
            var certificates = new List<X509Certificate2>();
            return Decrypt(certificates);
        }

        public IMail Decrypt(X509Certificate2 certificate) {
            var certificates = new List<X509Certificate2> { certificate };
            return Decrypt(certificates);
        }

        /// <summary>
        /// The decrypted document is turned into a separate IMail through MailBuilder, and that new
        /// message is what is returned.
        /// </summary>
        public IMail Decrypt(List<X509Certificate2> certificates) {
            var decryptedDoc = Document.Decrypt(certificates);
            return (IMail)new MailBuilder().CreateFromDocument(decryptedDoc);
        }

        public ReplyBuilder Reply() {
            return new ReplyBuilder(this);
        }

        public ForwardBuilder Forward() {
            return new ForwardBuilder(this);
        }

        /// <summary>
        /// With no arguments, both visual and non-visual parts are removed. The result is a
        /// builder, not a changed message.
        /// </summary>
        public MailBuilder RemoveAttachments() {
            return RemoveAttachments(true, true);
        }

        public MailBuilder RemoveAttachments(bool removeVisuals, bool removeNonVisuals) {
            return new NoAttachmentsBuilder(this)
                .RemoveAttachments(removeVisuals, removeNonVisuals);
        }

        /// <summary>
        /// Attachments of type message/rfc822 are parsed as nested e-mails and searched recursively
        /// instead of being returned themselves. For example, attachments [a.pdf, fwd.eml] where
        /// fwd.eml holds b.png give [a.pdf, b.png]. Nesting depth is bounded only by the messages
        /// themselves.
        /// </summary>
        public ReadOnlyCollection<MimeData> ExtractAttachmentsFromInnerMessages() {
            var result = new List<MimeData>();

            foreach (MimeData mime in Attachments) {
                if (mime.ContentType == ContentType.MessageRfc822) {
                    // Relies on message/rfc822 parts being MimeText so that their raw EML can be
                    // read and parsed again.
                    var eml = ((MimeText)mime).Text;
                    var innerMail = (IMail)new MailBuilder().CreateFromEml(eml);
                    result.AddRange(innerMail.ExtractAttachmentsFromInnerMessages());
                }
                else {
                    result.Add(mime);
                }
            }

            return new ReadOnlyCollection<MimeData>(result);
        }

        /// <summary>
        /// Signing is done entirely by the document with the given key and signature settings.
        /// </summary>
        public void DKIMSign(RSACryptoServiceProvider rsa, DKIMSignatureInfo signatureInfo) {
            Document.DKIMSign(rsa, signatureInfo);
        }

        /// <summary>
        /// Builds signature settings that carry only the selector and domain, leaving all other
        /// DKIMSignatureInfo members at their defaults.
        /// </summary>
        public void DKIMSign(RSACryptoServiceProvider rsa, string publicKeyDnsSelector, string publicKeyDnsDomain) {
            var signatureInfo = new DKIMSignatureInfo {
                Selector = publicKeyDnsSelector,
                Domain = publicKeyDnsDomain
            };
            DKIMSign(rsa, signatureInfo);
        }

        public bool CheckDKIMSignature(RSACryptoServiceProvider rsa) {
            return Document.CheckDKIMSignature(rsa);
        }

        /// <summary>
        /// Unlike the overload above, no key is passed in.
        /// </summary>
        public bool CheckDKIMSignature() {
            return Document.CheckDKIMSignature();
        }

        /// <summary>
        /// Returns the Subject, which is null when there is no Subject value.
        /// </summary>
        public override string ToString() {
            return Subject;
        }
    }
}
