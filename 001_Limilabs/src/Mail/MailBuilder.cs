using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Limilabs.Infrastructure;
using Limilabs.Mail.DKIM;
using Limilabs.Mail.Headers;
using Limilabs.Mail.Headers.Infrastructure;
using Limilabs.Mail.Html2Text;
using Limilabs.Mail.MIME;

namespace Limilabs.Mail
{
    /// <summary>
    /// Email builder. It allows to easily create MIME based eMails.
    /// </summary>
    public class MailBuilder
    {
        #region Fields (9) 

        /// <summary>
        /// Every certificate passed to EncryptWith is kept, and the message is enveloped once for
        /// all of them, so each listed recipient can decrypt the same message.
        /// </summary>
        readonly List<X509Certificate2> _encryptionCertificates = new List<X509Certificate2>();
        readonly List<Header> _additionalHeaders = new List<Header>();

        bool _shouldBeEncrypted;
        bool _shouldBeSigned;
        private bool _shouldBeDKIMSigned;

        X509Certificate2 _signCertificate;
        RSACryptoServiceProvider _rsa;
        DKIMSignatureInfo _signatureInfo;
        private bool _requestReadReceipt;
        string _html;

        #endregion Fields 

        #region Properties (22) 

        /// <summary>
        /// List of alternative MIME elements you can set. The best alternative is selected and displayed by the mail client.
        /// </summary>
        /// <value>The alternative attachments.</value>
        public List<MimeBase> NonVisuals { get; private set; }

        /// <summary>
        /// Gets the visuals, these are attachments you want to include on the mail body.
        /// </summary>
        /// <value>The visuals.</value>
        public List<MimeBase> Visuals { get; private set; }

        /// <summary>
        /// Gets the MIME alternatives.
        /// </summary>
        /// <value>The alternatives.</value>
        public List<MimeBase> Alternatives { get; private set; }

        /// <summary>
        /// Gets or sets the text content of the email in plain text format.
        /// </summary>
        /// <value>The text.</value>
        public string Text { get; set; }

        /// <summary>
        /// Gets or sets the HTML of the email in plain text format.
        /// </summary>
        /// <value>The html.</value>
        public string Html
        {
            get { return _html; }
            // Setting Html replaces Text with a plain-text rendering of the HTML. To use a custom
            // plain part, assign Text after Html. A null or empty Html leaves Text as it was.
            set
            {
                _html = value;

                if (!String.IsNullOrEmpty(_html))
                    Text = new Html2TextConverter(_html).GetPlainText();
            }
        }

        /// <summary>
        /// Gets or sets the settings if any default values should be set. Default is true.
        /// </summary>
        /// <value>The set defaults.</value>
        public bool SetDefaults { get; set; }

        /// <summary>
        /// Gets or sets message subject.
        /// </summary>
        /// <value>The subject.</value>
        public string Subject { get; set; }

        /// <summary>
        /// Unique message identification automatically generated on Create().
        /// </summary>
        public string MessageID { get; set; }

        /// <summary>
        /// Gets the references.
        /// </summary>
        public List<string> References { get; set; }

        /// <summary>
        /// Gets or sets the In-Reply-To.
        /// </summary>
        public string InReplyTo { get; set; }

        /// <summary>
        /// Gets or sets the mail from.
        /// </summary>
        /// <value>The mail from.</value>
        public IList<MailBox> From { get; private set; }

        /// <summary>
        /// Gets or sets the sender.
        /// </summary>
        /// <value>The sender.</value>
        public MailBox Sender { get; set; }

        /// <summary>
        /// Gets the email destination containing the reply email address.
        /// </summary>
        /// <value>The reply-to destination.</value>
        public IList<MailAddress> ReplyTo { get; private set; }

        /// <summary>
        /// Gets the destination to send the email.
        /// </summary>
        /// <value>The destination to send the email.</value>
        public IList<MailAddress> To { get; private set; }

        /// <summary>
        /// Gets the carbon copies destination.
        /// </summary>
        /// <value>The carbon copies destination.</value>
        public IList<MailAddress> Cc { get; private set; }

        /// <summary>
        /// Gets the blind carbon copies destination.
        /// </summary>
        /// <value>The blind carbon copies destination.</value>
        public IList<MailAddress> Bcc { get; private set; }

        /// <summary>
        /// Allows to set if there is a specific destination to receive delivery notifications for this email.
        /// The format is name@host.com.
        /// The destination or destinations in this field should be the same of the email destination in the
        /// server sender.
        /// </summary>
        public IList<MailBox> NotificationTo { get; private set; }

        /// <summary>
        /// Email adresses that want recieve a acknowlegment when mail is read;
        /// </summary>
        public IList<MailBox> ReturnReceiptTo { get; private set; }


        /// <summary>
        /// Email adresses that want recieve a acknowlegment when mail is read;
        /// </summary>
        public IList<MailBox> XConfirmReadingTo { get; private set; }

        /// <summary>
        /// Gets or sets the date.
        /// </summary>
        /// <value>The date.</value>
        public DateTime? Date { get; set; }

        /// <summary>
        /// Gets or sets the importance of the message.
        /// </summary>
        /// <value></value>
        public MimeImportance Importance { get; set; }

        /// <summary>
        /// Gets or sets the priority of delivery.
        /// </summary>
        /// <value></value>
        public MimePriority Priority { get; set; }

        /// <summary>
        /// Gets or sets the microsoft outlook/mapi priority.
        /// </summary>
        /// <value>
        /// 1 - High
        /// 5 - Low
        /// </value>
        public int? XPriority { get; set; }

        /// <summary>
        /// Gets or sets the privacy level of the message.
        /// </summary>
        /// <value></value>
        public MimeSensitivity Sensitivity { get; set; }

        /// <summary>
        /// Gets SMIME configuarion used in CreateFromEml() method.
        /// </summary>
        /// <value></value>
        public SMIMEConfiguration SMIMEConfiguration { get; private set; }

        #endregion Properties 

        #region Constructors (1) 

        /// <summary>
        /// Initializes a new instance of the MailBuilder class.
        /// </summary>
        public MailBuilder()
        {
            Alternatives = new List<MimeBase>();
            Visuals = new List<MimeBase>();
            NonVisuals = new List<MimeBase>();
            From = new List<MailBox>();
            ReplyTo = new List<MailAddress>();
            To = new List<MailAddress>();
            Cc = new List<MailAddress>();
            Bcc = new List<MailAddress>();
            NotificationTo = new List<MailBox>();
            XConfirmReadingTo = new List<MailBox>();
            ReturnReceiptTo = new List<MailBox>();
            References = new List<string>();
            SMIMEConfiguration = new SMIMEConfiguration();
            // With SetDefaults on, Create fills in Date, Message-ID and, for several From
            // addresses, Sender when the caller left them unset.
            SetDefaults = true;
        }

        #endregion Constructors 

        #region Methods (24) 

        /// <summary>
        /// Adds a custom header to the message. For example x-custom-header.
        /// </summary>
        public void AddCustomHeader(string header, string value)
        {
            Argument.IsNotNullNorEmpty(header, "header");
            Argument.IsNotNull(value, "value");
            _additionalHeaders.Add(new Header(header, value));
        }

        internal void AddCustomHeader(Header header)
        {
            _additionalHeaders.Add(header);
        }

        /// <summary>
        /// Add a multipart signature with the specified certificate.
        /// </summary>
        public void SignWith(X509Certificate2 certificate)
        {
            // Only recorded here; the signature is built in CreateMimeTree around the whole body,
            // attachments included. A later call replaces the certificate.
            _signCertificate = certificate;
            _shouldBeSigned = true;
        }

        /// <summary>
        /// Encrypt data with the specified certificate.
        /// </summary>
        public void EncryptWith(X509Certificate2 certificate)
        {
            // Encryption runs in Create after the tree, including any signature, is built, so a
            // message that is both signed and encrypted is signed first and enveloped second.
            _encryptionCertificates.Add(certificate);
            _shouldBeEncrypted = true;
        }

        /// <summary>
        /// Adds DKIM-Signature header.
        /// </summary>
        /// <param name="rsa">RSA certificate.</param>
        /// <param name="publicKeyDnsSelector">Selector for DNS-based public key</param>
        /// <param name="publicKeyDnsDomain">Domain to publish DNS-based public key</param>
        public void DKIMSign(
            RSACryptoServiceProvider rsa,
            string publicKeyDnsSelector,
            string publicKeyDnsDomain)
        {
            // The DKIM hash algorithm is SHA-256, as in MailMessage.DKIMSign.
            var signatureInfo = new DKIMSignatureInfo
                {
                    HashAlgorithmName = DKIMHashAlgorithm.SHA256,
                    Selector = publicKeyDnsSelector,
                    Domain = publicKeyDnsDomain
                };

            DKIMSign(rsa, signatureInfo);
        }

        /// <param name="signatureInfo">All additional singature setting can be defined here.
        /// See DKIMSignatureInfo class.
        /// </param>
        /// <param name="rsa">RSA certificate.</param>
        public void DKIMSign(RSACryptoServiceProvider rsa, DKIMSignatureInfo signatureInfo)
        {
            // Only stored; Create applies DKIM last, so the signature covers the final headers and
            // body, after any encryption.
            _rsa = rsa;
            _shouldBeDKIMSigned = true;
            _signatureInfo = signatureInfo;
        }

        /// <summary>
        /// Sets message priority o high.
        /// </summary>
        /// <returns></returns>
        public MailBuilder PriorityHigh()
        {
            // All three priority headers are set together so clients that read any one of them
            // show the same priority.
            XPriority = 1;
            Priority = MimePriority.Urgent;
            Importance = MimeImportance.High;
            return this;
        }

        /// <summary>
        /// Sets message priority o low.
        /// </summary>
        /// <returns></returns>
        public MailBuilder PriorityLow()
        {
            XPriority = 5;
            Priority = MimePriority.NonUrgent;
            Importance = MimeImportance.Low;
            return this;
        }

        /// <summary>
        /// If recepient's mail client is MDN (RFC 3798) compliant, it will
        /// prompt him with a request to send a read receipt.
        /// </summary>
        public MailBuilder RequestReadReceipt()
        {
            _requestReadReceipt = true;
            return this;
        }

        /// <summary>
        /// It sets text content of the email in plain text format.
        /// </summary>
        [Obsolete("Please use Text property instead.")]
        public void SetTextData(string text)
        {
            Text = text;
        }

        /// <summary>
        /// It sets HTML content of the email in plain text format.
        /// </summary>
        [Obsolete("Please use Html property instead.")]
        public void SetHtmlData(string html)
        {
            Html = html;
        }

        /// <summary>
        /// Checks if any text content of the email body in plain text format
        /// was defined in the email.
        /// Defined content is when the value is not empty.
        /// </summary>
        /// <returns>
        /// Returns true if the text content was defined.
        /// Otherwise it returns false.
        /// </returns>
        bool IsTextDefined()
        {
            return !String.IsNullOrEmpty(Text);
        }

        /// <summary>
        /// Checks if any HTML content of the email body in plain text format
        /// was defined in the email. Defined content is when the
        /// value is not empty. Undefined content is when the value is empty or null.
        /// </summary>
        /// <returns>
        /// Returns true if the HTML content was defined. Otherwise it returns false.
        /// </returns>
        bool IsHtmlDefined()
        {
            return !String.IsNullOrEmpty(Html);
        }

        /// <summary>
        /// Adds attachment to the email.
        /// </summary>
        public void AddAttachment(MimeData attachment)
        {
            // The disposition is forced to attachment even if the caller set it to inline.
            attachment.ContentDisposition.Value = MimeDisposition.Attachment;
            NonVisuals.Add(attachment);
        }

        /// <summary>
        /// Adds attachment by file name to the email.
        /// </summary>
        public MimeData AddAttachment(string fileName)
        {
            var attachment
                = new MimeFactory().CreateMimeData();

            attachment.LoadFromFile(fileName);

            AddAttachment(attachment);

            return attachment;
        }

        /// <summary>
        /// Adds attachment from byte[] array.
        /// </summary>
        public MimeData AddAttachment(byte[] data)
        {
            var attachment
                = new MimeFactory().CreateMimeData();

            attachment.Data = data;

            AddAttachment(attachment);

            return attachment;
        }

        /// <summary>
        /// Adds visual to the email.
        /// </summary>
        public void AddVisual(MimeData visual)
        {
            // The disposition is forced to inline so the part can be referenced from the HTML
            // body.
            visual.ContentDisposition.Value = MimeDisposition.Inline;
            Visuals.Add(visual);
        }

        /// <summary>
        /// Adds an inline file by file name.
        /// </summary>
        public MimeData AddVisual(string fileName)
        {
            var visual
                = new MimeFactory().CreateMimeData();

            visual.LoadFromFile(fileName);

            AddVisual(visual);

            return visual;
        }

        /// <summary>
        /// It adds inline content of the email from byte[] array.
        /// </summary>
        public MimeData AddVisual(byte[] data)
        {
            var visual
                = new MimeFactory().CreateMimeData();

            visual.Data = data;

            AddVisual(visual);

            return visual;
        }

        /// <summary>
        /// Adds an alternative MIME representation for this content. For example, 
        /// an HTML sender could exist as an alternative of text to the email.
        /// </summary>
        public void AddAlternative(MimeBase alternativeView)
        {
            Alternatives.Add(alternativeView);
        }

        /// <summary>
        /// Adds appointment.
        /// </summary>
        public MimeCalendar AddAppointment(Appointments.Appointment appointment)
        {
            // A calendar goes into Alternatives, not attachments, so it becomes a sibling of the
            // text and HTML bodies.
            var calendar = new MimeFactory().CreateMimeCalendar(appointment);
            AddAlternative(calendar);
            return calendar;
        }

        /// <summary>
        /// Adds a vcard as an attachment.
        /// </summary>
        public MimeVCard AddVCard(BusinessCard.VCard vCard)
        {
            var mimeCard = new MimeFactory().CreateMimeVCard(vCard);
            // Unlike an appointment, a vCard is added as a regular attachment.
            AddAttachment(mimeCard);
            return mimeCard;
        }

        /// <summary>
        /// Removes a visual, non-visual or alternative element.
        /// </summary>
        [Obsolete("Please use Visuals, NonVisuals and Alternative collections instead.")]
        public void Remove(MimeBase mime)
        {
            Visuals.Remove(mime);
            NonVisuals.Remove(mime);
            Alternatives.Remove(mime);
        }

        /// <summary>
        /// Removes all the visuals, non-visuals and alternatives elements.
        /// </summary>
        [Obsolete("Please use Visuals, NonVisuals and Alternative collections instead.")]
        public void ClearAttachments()
        {
            Visuals.Clear();
            NonVisuals.Clear();
            Alternatives.Clear();
        }

        /// <summary>
        /// Gets the eMail content in a SMTPMail compatible format.
        /// </summary>
        /// <returns>Message content in a text format to send by SMTP.</returns>
        public IMail Create()
        {
            MimeDocument document = new MimeDocumentFactory { SetDefaults = SetDefaults }
                .CreateMimeDocument(CreateMimeTree());

            // The steps run in a fixed order: build and process the body, then apply headers, then
            // encrypt, then DKIM-sign.
            var email = new MimeDocumentProcessor(document).Process();
            ApplyBuilderProperties(email);
            RequestReadReceiptFor(email);

            if (_shouldBeEncrypted)
            {
                // The enveloped result is a new message without the headers of the inner one, so
                // builder properties and the receipt request are applied to it again.
                email = Encrypt(email.Document.Root);
                ApplyBuilderProperties(email);
                RequestReadReceiptFor(email);
            }

            // DKIM signing must stay last, because any later change to headers or body would
            // invalidate the signature.
            if (_shouldBeDKIMSigned)
                email.DKIMSign(_rsa, _signatureInfo);

            return email;
        }

        IMail Encrypt(MimeBase root)
        {
            var mimeEnveloped = new MimeFactory()
                    .CreateMimePkcs7Enveloped(root, _encryptionCertificates);

            MimeDocument document = new MimeDocumentFactory { SetDefaults = SetDefaults }
                        .CreateMimeDocument(mimeEnveloped);

            return new MimeDocumentProcessor(document).Process();
        }

        void RequestReadReceiptFor(IMail email)
        {
            if (_requestReadReceipt)
                email.RequestReadReceipt();
        }

        void ApplyBuilderProperties(IMail email)
        {
            email.Subject = Subject;
            ApplySender(email);
            ApplyFrom(email);
            email.To.AddRange(To);
            email.Cc.AddRange(Cc);
            email.Bcc.AddRange(Bcc);
            email.NotificationTo.AddRange(NotificationTo);
            email.XConfirmReadingTo.AddRange(XConfirmReadingTo);
            email.ReturnReceiptTo.AddRange(ReturnReceiptTo);
            email.ReplyTo.AddRange(ReplyTo);
            email.Importance = Importance;
            email.Priority = Priority;
            email.XPriority = XPriority;
            email.Sensitivity = Sensitivity;
            email.InReplyTo = InReplyTo;
            ApplyDate(email);
            ApplyMessageId(email);
            References.ForEach(email.References.Add);
            ApplyAdditionalHeaders(email);
        }

        void ApplyFrom(IMail email)
        {
            // With no From but a Sender, the Sender is used as From so the message still has an
            // author.
            if (From.Count == 0 && Sender != null)
                email.From.Add(Sender);
            else
                foreach (var mailAddress in From)
                    email.From.Add(mailAddress);
        }

        void ApplySender(IMail email)
        {
            // Sender is defaulted only when there are several From addresses. For example, two
            // From mailboxes and no Sender give Sender = the first of them.
            if (Sender == null && From.Count > 1 && SetDefaults)
                email.Sender = From[0];
            else
                email.Sender = Sender;
        }

        void ApplyAdditionalHeaders(IMail email)
        {
            foreach (var header in _additionalHeaders)
                email.Headers.Add(header);
        }

        void ApplyDate(IMail email)
        {
            // A missing Date defaults to local time when SetDefaults is on. With SetDefaults off,
            // null is passed through.
            if (!Date.HasValue && SetDefaults)
                email.Date = DateTime.Now;
            else
                email.Date = Date;
        }

        void ApplyMessageId(IMail email)
        {
            // Only null triggers generation; any other value the caller set is used as is.
            if (MessageID == null && SetDefaults)
                email.MessageID = GenerateNewMessageId();
            else
                email.MessageID = MessageID;
        }

        static string GenerateNewMessageId()
        {
            // A new Guid gives a distinct local part on every call.
            return Guid.NewGuid() + "@mail.dll";
        }

        bool NeedsAlternative()
        {
            // Counts body variants. For example, Html and Text give 2, which produces
            // multipart/alternative. Since setting Html also fills Text, a non-empty Html alone
            // normally gives 2 as well.
            var count = Alternatives.Count;
            if (IsHtmlDefined())
                count++;
            if (IsTextDefined())
                count++;

            return count > 1;
        }

        MimeBase CreateMimeTree()
        {
            var mf = new MimeFactory();

            MimeBase tree;
            //Main entity
            if (NeedsAlternative())
                tree = CreateAlternative();
            else if (IsHtmlDefined())
                tree = CreateMimeHtml();
            else if (IsSingleAlternativeDefined())
                tree = Alternatives[0];
            else
                tree = CreateMimeText();

            //Visuals
            if (Visuals.Count > 0)
            {
                // The nesting order is alternative inside related inside mixed inside signed.
                // Inline visuals must share a related part with the HTML to be resolvable, and
                // attachments sit outside it.
                var related = mf.CreateMimeRelated(tree);
                related.Parts.AddRange(Visuals);
                tree = related;
            }

            //Attachments
            if (NonVisuals.Count > 0)
            {
                var mixed = mf.CreateMimeMixed(tree);
                mixed.Parts.AddRange(NonVisuals);
                tree = mixed;
            }

            //Signature
            if (_shouldBeSigned)
                tree = mf.CreateMimeSigned(tree, _signCertificate);

            return tree;
        }

        bool IsSingleAlternativeDefined()
        {
            return Alternatives.Count == 1;
        }

        MimeAlternative CreateAlternative()
        {
            var alternative = new MimeFactory().CreateMimeAlternative();

            // Parts go from plainest to richest (text, HTML, then custom alternatives), because
            // MIME readers prefer the last part they can display.
            if (IsTextDefined())
                alternative.Parts.Add(CreateMimeText());

            if (IsHtmlDefined())
                alternative.Parts.Add(CreateMimeHtml());

            alternative.Parts.AddRange(Alternatives);

            return alternative;
        }

        MimeText CreateMimeText()
        {
            // A null Text yields an empty text part, so a message with no content still has a
            // body.
            return new MimeFactory().CreateMimeText(Text ?? "");
        }

        MimeText CreateMimeHtml()
        {
            var html = new MimeFactory().CreateMimeText(Html);
            html.ContentType = ContentType.TextHtml;
            return html;
        }

        /// <summary>
        /// Creates the email object from Mime document object.
        /// Use MimeDocument if you need to access/extract
        /// original mime data and headers.
        /// </summary>
        /// <returns></returns>
        public IMail CreateFromDocument(MimeDocument document)
        {
            Argument.IsNotNull(document, "document");

            return new MimeDocumentProcessor(document).Process();
        }

        /// <summary>
        /// Creates the email object from eml string.
        /// </summary>
        /// <param name="eml">
        /// String valut of EML data as ANSI string
        /// (in some cases reading ANSI with UTF is posible).
        /// </param>
        /// <returns>IMail object.</returns>
        public IMail CreateFromEml(string eml)
        {
            // Only null is rejected here; an empty string goes on to the parser.
            Argument.IsNotNull(eml, "eml", "Value cannot be null. If you are downloading message from a server check if uid or messageNumber parameters are correct.");

            // The builder's SMIMEConfiguration is passed so secured parts can be handled while
            // parsing. CreateFromDocument does not apply it.
            MimeDocument document = new MimeDocumentFactory
                                        {
                                            SMIMEConfiguration = SMIMEConfiguration
                                        }.CreateMimeDocument(eml);

            return CreateFromDocument(document);
        }

        /// <summary>
        /// Creates the email object from eml file.
        /// </summary>
        /// <param name="path">Path to eml formatted message.</param>
        /// <returns>IMail object.</returns>
        public IMail CreateFromEmlFile(string path)
        {
            // The file is read as Windows-1252 to match the ANSI text CreateFromEml expects.
            string eml = System.IO.File.ReadAllText(path, CommonEncodings.Windows1252);
            return CreateFromEml(eml);
        }

        #endregion Methods 
    }
}
