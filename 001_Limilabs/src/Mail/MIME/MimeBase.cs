/*
 * Abstract base for a MIME entity. It owns a header collection and registers listener objects for
 * Content-Type, Content-ID, Content-Disposition and Content-Location with it, exposing their
 * values through typed properties. Render writes the headers, a CRLF, then the body, and
 * subclasses supply the body rendering and parsing.
 */
using System;
using System.Text;
using Limilabs.Infrastructure;
using Limilabs.Mail.Headers;
using Limilabs.Mail.Headers.Listeners;
using Limilabs.Mail.Headers.Listeners.BrackedId;

namespace Limilabs.Mail.MIME
{
    [Serializable]
    public abstract class MimeBase
    {
        ContentTypeHeader _contentTypeListener;
        ContentDispositionHeader _contentDispositionListener;
        BracketIdHeader _contentIdListener;
        StringHeader _contentLocation;
        readonly HeaderCollection _headers;

        /// <summary>
        /// Called from the constructor, so the listener fields are set before any property can use
        /// them. Each listener is registered with the same header collection passed in.
        /// </summary>
        void CreateListeners()
        {
            _contentTypeListener = new ContentTypeHeader();
            _contentIdListener = new BracketIdHeader("Content-ID");
            _contentDispositionListener = new ContentDispositionHeader();
            _contentLocation = new StringHeader("Content-Location");

            Headers.AddListener(_contentTypeListener);
            Headers.AddListener(_contentIdListener);
            Headers.AddListener(_contentDispositionListener);
            Headers.AddListener(_contentLocation);
        }

        internal MimeBase(HeaderCollection headers)
        {
            _headers = headers;
            CreateListeners();
        }

        public void Render(StringBuilder writer)
        {
            Headers.Render(writer);
            // Appends a CRLF between the rendered headers and the body.
            writer.Append("\r\n");
            RenderBody(writer);
        }

        internal abstract void RenderBody(StringBuilder writer);


        internal abstract void ParseBody(StringPart body);


        public Headers.ContentType ContentType
        {
            get { return _contentTypeListener.Value; }
            set { _contentTypeListener.Value = value; }
        }

        public IContentTypeHeader ContentTypeHeader {get {return  _contentTypeListener;}}

        public string ContentLocation
        {
            get { return _contentLocation.Value; }
            set { _contentLocation.Value = value; }
        }

        public string ContentId
        {
            get { return _contentIdListener.Value; }
            set { _contentIdListener.Value = value; }
        }

        public IContentDisposition ContentDisposition {get {return  _contentDispositionListener;}}

        internal byte[] DKIMBodyHash { get; set; }

        public HeaderCollection Headers
        {
            get { return _headers; }
        }

        public override string ToString()
        {
            return ContentType.ToString();
        }

        /// <summary>
        /// Renders the headers and body into a fresh StringBuilder and returns its text.
        /// </summary>
        internal string Render()
        {
            var sb = new StringBuilder();
            Render(sb);
            return sb.ToString();
        }

        /// <summary>
        /// Renders only the body into a fresh StringBuilder and returns its text.
        /// </summary>
        internal string RenderBody()
        {
            var sb = new StringBuilder();
            RenderBody(sb);
            return sb.ToString();
        }
    }
}
