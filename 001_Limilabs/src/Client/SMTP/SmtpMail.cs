using System;
using System.Collections.Generic;
using System.IO;
using Limilabs.Infrastructure;

namespace Limilabs.Client.SMTP
{
    /// <summary>
    /// Type suitable for passing information to an Smtp server.
    /// </summary>
    public class SmtpMail
    {
        /// <summary>
        /// Gets or sets the sender address.
        /// Should be the same as in RawEmlData.
        /// </summary>
        public string From { get; set; }

        /// <summary>
        /// Recipients to send to.
        /// Should be the same as in RawEmlData.
        /// </summary>
        public List<string> To { get; private set; }

        /// <summary>
        /// Raw EML Data.
        /// Should be the same as in From and To.
        /// </summary>
        public string RawEmlData { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SmtpMail"/> class.
        /// </summary>
        public SmtpMail()
        {
            To = new List<string>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SmtpMail"/> class.
        /// </summary>
        /// <param name="from">Sender address</param>
        /// <param name="to">Recipients. Pass null reference if there are no recipients.</param>
        /// <param name="data">Eml data of message to send over.</param>
        public SmtpMail(string from, IEnumerable<string> to, string data) : this()
        {
            From = from;
            if (to != null)
                To.AddRange(to);
            RawEmlData = data;
        }

        /// <summary>
        /// Creates SmtpMail from EML source.
        /// </summary>
        /// <param name="eml">EML source.</param>
        public static SmtpMail CreateFromEml(string eml)
        {
            var builder = new Limilabs.Mail.MailBuilder();
            // Decryption is turned off so the recipients are read from the message as it is; the
            // raw text is sent unchanged.
            builder.SMIMEConfiguration.DecryptAutomatically = false;

            var mail = builder.CreateFromEml(eml);

            var smtpMail = new MailMessageAdapter(mail).Create();
            // The original EML replaces the adapter's rendering, so the bytes sent are exactly
            // those given.
            smtpMail.RawEmlData = eml;
            return smtpMail;
        }

        /// <summary>
        /// Creates SmtpMail from eml file.
        /// </summary>
        /// <param name="path">Path.</param>
        /// <returns></returns>
        /// <exception cref="IOException">An I/O error occurs.</exception>
        public static SmtpMail CreateFromEmlFile(string path)
        {
            // Read as Windows-1252, so each byte maps to exactly one character.
            return CreateFromEml(File.ReadAllText(path, CommonEncodings.Windows1252));
        }

        internal void Validate()
        {
            // An empty or null entry is checked before the count, so it gets its own message.
            if (!To.TrueForAll(x => !string.IsNullOrEmpty(x)))
                throw new ArgumentException("One of the To addresses is empty.");

            if (To.Count == 0)
                throw new ArgumentException("There are no recipients. At least one recipient must be specified.");

            if (string.IsNullOrEmpty(From))
                throw new ArgumentException("From address is empty.");

            if (string.IsNullOrEmpty(RawEmlData))
                throw new ArgumentException("RawEmlData is empty.");
        }
    }
}
