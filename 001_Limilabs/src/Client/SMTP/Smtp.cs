using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Limilabs.Client.Authentication;
using Limilabs.Infrastructure;
using Limilabs.Mail;

namespace Limilabs.Client.SMTP
{
    /// <summary>
    /// Client for Smtp protocol.
    /// </summary>
    public class Smtp : TcpTextClient
    {
        #region Public interface

        /// <summary>
        /// Default port for Smtp protocol.
        /// </summary>
        public const int DefaultPort = 25;

        /// <summary>
        /// Default port for Smtp protocol when SSL is enabled.
        /// </summary>
        public const int DefaultSSLPort = 465;

        /// <summary>
        /// Notification procedure used when sending emails.
        /// </summary>
        public DeliveryNotificationOptions DeliveryNotification { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Smtp" /> class.
        /// </summary>
        public Smtp()
            : this(AddressFamily.InterNetwork) { }

        #endregion

        readonly SmtpCapabilityContainer _capability = new SmtpCapabilityContainer();

        /// <summary>
        /// Initializes a new instance of the <see cref="Smtp" /> class.
        /// </summary>
        /// <param name="addressFamily">The address family.</param>
        /// <exception cref="ArgumentException"><paramref name="addressFamily" /> is AddressFamily.Unknown.</exception>
        public Smtp(AddressFamily addressFamily)
            : base(addressFamily) { }

        #region Overriden

        /// <summary>
        /// Reads the greeting banner first and throws on a negative code, then sends EHLO (falling
        /// back to HELO) so the capabilities are known before the base class finishes connecting.
        /// </summary>
        protected override void GetServerGreeting()
        {
            ThrowOrReturn(ReadResponse(), true);
            Ehlo();
            base.GetServerGreeting();
        }
        #endregion

        #region Connect / StartTLS

        /// <summary>
        /// Establish connection (uses SMTP port 25). 
        /// </summary>
        /// <param name="host">The host.</param>
        /// <exception cref="ArgumentNullException"><paramref name="host" /> is null.</exception>
        /// <exception cref="ArgumentException"><paramref name="host" /> is empty.</exception>
        /// <exception cref="SocketException"><see cref="Socket.Connect(EndPoint)" /> failed.</exception>
        /// <exception cref="SocketException"><see cref="Socket.Send(byte[], int, System.Net.Sockets.SocketFlags)" /> failed.</exception>
        /// <exception cref="SocketException"><see cref="Socket.Receive(Byte[], Int32, SocketFlags)" /> failed.</exception>
        /// <exception cref="ServerException">SMTP server did not respond.</exception>
        public void Connect(string host)
        {
            Connect(host, DefaultPort);
        }

        /// <summary>
        /// Establish connection on SMTP port 465 with SSL encryption enabled.
        /// </summary>
        /// <param name="host">The host.</param>
        /// <exception cref="ArgumentNullException"><paramref name="host" /> is null.</exception>
        /// <exception cref="ArgumentException"><paramref name="host" /> is empty.</exception>
        /// <exception cref="SocketException"><see cref="Socket.Connect(EndPoint)" /> failed.</exception>
        /// <exception cref="SocketException"><see cref="Socket.Send(byte[], int, System.Net.Sockets.SocketFlags)" /> failed.</exception>
        /// <exception cref="SocketException"><see cref="Socket.Receive(Byte[], Int32, SocketFlags)" /> failed.</exception>
        /// <exception cref="ServerException">SMTP server did not respond.</exception>
        public void ConnectSSL(string host)
        {
            Connect(host, DefaultSSLPort, true);
        }

        /// <summary>
        /// Begins an asynchronous request for connection with SMTP server.
        /// (uses port 25).
        /// </summary>
        /// <param name="host">Host name of server to connect to.</param>
        /// <returns>Syncronization IAsyncResult object.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="host" /> is null.</exception>
        /// <exception cref="ArgumentException"><paramref name="host" /> is empty.</exception>
        public IAsyncResult BeginConnect(string host)
        {
            return BeginConnect(host, null);
        }

        /// <summary>
        /// Begins an asynchronous request for connection with SMTP server.
        /// (uses port 25).
        /// </summary>
        /// <param name="host">Host name of server to connect to.</param>
        /// <param name="asyncCallback">An AsyncCallback delegate that references the method to invoke when the operation is complete.</param>
        /// <returns>Syncronization IAsyncResult object</returns>
        /// <exception cref="ArgumentNullException"><paramref name="host" /> is null.</exception>
        /// <exception cref="ArgumentException"><paramref name="host" /> is empty.</exception>
        public IAsyncResult BeginConnect(string host, AsyncCallback asyncCallback)
        {
            return BeginConnect(host, DefaultPort, false, asyncCallback);
        }

        /// <summary>
        /// Begins an asynchronous request for connection with SMTP server.
        /// (uses port 465).
        /// </summary>
        /// <param name="host">Host name of server to connect to.</param>
        /// <returns>Syncronization IAsyncResult object.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="host" /> is null.</exception>
        /// <exception cref="ArgumentException"><paramref name="host" /> is empty.</exception>
        public IAsyncResult BeginConnectSSL(string host)
        {
            return BeginConnectSSL(host, null);
        }

        /// <summary>
        /// Begins an asynchronous request for connection with SMTP server.
        /// (uses port 465).
        /// </summary>
        /// <param name="host">Host name of server to connect to.</param>
        /// <param name="asyncCallback">An AsyncCallback delegate that references the method to invoke when the operation is complete.</param>
        /// <returns>Syncronization IAsyncResult object</returns>
        /// <exception cref="ArgumentNullException"><paramref name="host" /> is null.</exception>
        /// <exception cref="ArgumentException"><paramref name="host" /> is empty.</exception>
        public IAsyncResult BeginConnectSSL(string host, AsyncCallback asyncCallback)
        {
            return BeginConnect(host, DefaultSSLPort, true, asyncCallback);
        }

        /// <summary>
        /// Reccomended method to use TLS encryption is to try StartTLSIfAvailable().
        /// Start TLS encryption, only if protocol and server support it.
        /// Use this method only when using connection on port 25.
        /// If used on port 465, this method will hang.
        /// </summary>
        public void StartTLS()
        {
            // STARTTLS must get a positive reply before the handshake; SendCommand throws
            // otherwise, so TurnSSLOn is never reached on refusal.
            SendCommand("STARTTLS");
            TurnSSLOn();
            // Capabilities must be asked for again after TLS starts, because the server may
            // advertise different extensions and auth methods on the encrypted channel.
            Ehlo();
        }

        #endregion

        #region Commands

        /// <summary>
        /// Sends the command.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="throwException">if set to <c>true</c>, an exception is thrown when response for this command is negative.</param>
        /// <returns>the server response</returns>
        public SmtpResponse SendCommand(string command, bool throwException)
        {
            Send(command);
            return ThrowOrReturn(ReadResponse(), throwException);
        }

        /// <summary>
        /// Sends the command.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <returns>the server response</returns>
        public SmtpResponse SendCommand(string command)
        {
            return SendCommand(command, true);
        }

        /// <summary>
        /// Ehlo the command. Domain is taken from assigned local ip address.
        /// </summary>
        public SmtpResponse Ehlo()
        {
            var domain = '[' + GetLocalAddress().ToString() + ']';
            return Ehlo(HeloType.EhloHelo, domain);
        }

        /// <summary>
        /// Helo the command.
        /// </summary>
        /// <param name="domain">The domain.</param>
        public SmtpResponse Helo(string domain)
        {
            return Ehlo(HeloType.Helo, domain);
        }

        /// <summary>
        /// Ehlo the command.
        /// </summary>
        /// <param name="domain">The domain.</param>
        public SmtpResponse Ehlo(string domain)
        {
            return Ehlo(HeloType.Ehlo, domain);
        }

        /// <summary>
        /// Ehlo the command.
        /// If Ehlo fails then execute Helo command.
        /// </summary>
        /// <param name="heloType">Type of the helo.</param>
        /// <param name="domain">The domain.</param>
        /// <exception cref="ArgumentNullException"><paramref name="domain" /> is null.</exception>
        /// <exception cref="ArgumentException"><paramref name="domain" /> is empty.</exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// 	<paramref name="heloType" /> has unsupported value.</exception>
        public SmtpResponse Ehlo(HeloType heloType, string domain)
        {
            Argument.IsNotNullNorEmpty(domain, "domain");

            SmtpResponse response;

            switch (heloType)
            {
                case HeloType.Helo:
                    response = SendCommand("HELO " + domain);
                    break;
                case HeloType.Ehlo:
                    response = SendCommand("EHLO " + domain);
                    break;
                case HeloType.EhloHelo:
                    // No throw here, so that a rejected EHLO can fall back to HELO; only the last
                    // response decides the result.
                    response = SendCommand("EHLO " + domain, false);
                    if (!response.IsPositive)
                        response = SendCommand("HELO " + domain, false);
                    break;
                default:
                    // Reached for any HeloType value outside the three handled cases.
                    throw new ArgumentOutOfRangeException();
            }

            // Capabilities are updated only on success, so a failed greeting leaves the earlier
            // extension list in place.
            if (response.IsPositive)
                new EhloResponse(response).Update(_capability);

            return response;
        }

        /// <summary>
        /// Supported extensions.
        /// They are populated after a successful execution of Ehlo() command.
        /// </summary>
        /// <returns></returns>
        public List<SmtpExtension> SupportedExtensions()
        {
            return _capability.SupportedExtensions();
        }

        /// <summary>
        /// Supported authentication methods.
        /// They are populated after a successful execution of Ehlo() command.
        /// </summary>
        /// <returns></returns>
        public List<SmtpAuthenticationMethod> SupportedAuthenticationMethods()
        {
            return _capability.SupportedAuthenticationMethods();
        }

        /// <summary>
        /// Uses the best available login type. (StartTLS, Login, Plain, CramMD5, DigestMD5)
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="password">The password.</param>
        public void UseBestLogin(string user, string password)
        {
            // Picks the login method from the capabilities seen in the last successful EHLO or
            // HELO.
            SmtpLoginType loginType = _capability.BestLoginType();

            switch (loginType)
            {
                case SmtpLoginType.Login:
                    Login(user, password);
                    break;
                case SmtpLoginType.Plain:
                    LoginPLAIN(user, password);
                    break;
                case SmtpLoginType.CramMD5:
                    LoginCRAM(user, password);
                    break;
                case SmtpLoginType.DigestMD5:
                    LoginDIGEST(user, password);
                    break;
                case SmtpLoginType.NoAuth:
                case SmtpLoginType.None:
                    // With no usable auth method advertised, TLS is tried first, and the choice is
                    // made again on the new capability list. The recursion ends because
                    // StartTLSIfAvailable returns false once IsEncrypted is true.
                    if (StartTLSIfAvailable())
                        UseBestLogin(user, password);
                    else
                        Login(user, password);
                    break;
                case SmtpLoginType.EmptyAuth:
                    // M$ does that instead of doing a regular plain auth
                    if (StartTLSIfAvailable())
                        UseBestLogin(user, password);
                    else
                        Log.WriteLine("Empty AUTH extension, no authentication required.");
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        bool StartTLSIfAvailable()
        {
            // Returns true only when STARTTLS actually ran, which tells the caller to choose the
            // login method again.
            if (!IsEncrypted && _capability.StartTLS())
            {
                StartTLS();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Login using AUTH LOGIN command.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="password">The password.</param>
        /// <exception cref="ArgumentNullException"><paramref name="user" /> is null.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="password" /> is null.</exception>
        /// <exception cref="ArgumentException"><paramref name="user" /> is empty.</exception>
        /// <exception cref="ArgumentException"><paramref name="password" /> is empty.</exception>
        /// <exception cref="SocketException"><see cref="Socket.Send(byte[], int, System.Net.Sockets.SocketFlags)" /> failed.</exception>
        /// <exception cref="SocketException"><see cref="Socket.Receive(Byte[], Int32, SocketFlags)" /> failed.</exception>
        /// <exception cref="ServerException">SMTP server did not respond.</exception>
        /// <exception cref="AuthenticationException">Login or password is incorrect.</exception>
        public void Login(string user, string password)
        {
            CheckCredentialsFilled(user, password);
            // The user name and password go as separate base64 lines, each in answer to the
            // server's challenge. Any negative reply throws.
            SendCommand("AUTH LOGIN");
            SendCommand(Base64.To(user));
            SendCommand(Base64.To(password));
        }

        /// <summary>
        /// Login using AUTH PLAIN command.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="password">The password.</param>
        /// <exception cref="ArgumentNullException"><paramref name="user" /> is null.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="password" /> is null.</exception>
        /// <exception cref="ArgumentException"><paramref name="user" /> is empty.</exception>
        /// <exception cref="ArgumentException"><paramref name="password" /> is empty.</exception>
        /// <exception cref="SocketException"><see cref="Socket.Send(byte[], int, System.Net.Sockets.SocketFlags)" /> failed.</exception>
        /// <exception cref="SocketException"><see cref="Socket.Receive(Byte[], Int32, SocketFlags)" /> failed.</exception>
        /// <exception cref="ServerException">SMTP server did not respond.</exception>
        /// <exception cref="AuthenticationException">Login or password is incorrect.</exception>
        public void LoginPLAIN(string user, string password)
        {
            // An empty first argument leaves the authorization identity blank, so the server uses
            // the identity that logs in.
            LoginPLAIN("", user, password);
        }

        /// <summary>
        /// Login using AUTH PLAIN command.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="adminUser">The admin user.</param>
        /// <param name="adminPassword">The admin password.</param>
        /// <exception cref="ArgumentNullException"><paramref name="adminUser" /> is null.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="adminPassword" /> is null.</exception>
        /// <exception cref="ArgumentException"><paramref name="adminUser" /> is empty.</exception>
        /// <exception cref="ArgumentException"><paramref name="adminPassword" /> is empty.</exception>
        /// <exception cref="SocketException"><see cref="Socket.Send(byte[], int, System.Net.Sockets.SocketFlags)" /> failed.</exception>
        /// <exception cref="SocketException"><see cref="Socket.Receive(Byte[], Int32, SocketFlags)" /> failed.</exception>
        /// <exception cref="ServerException">SMTP server did not respond.</exception>
        /// <exception cref="AuthenticationException">Login or password is incorrect.</exception>
        public void LoginPLAIN(string user, string adminUser, string adminPassword)
        {
            CheckCredentialsFilled(adminUser, adminPassword);
            SendCommand("AUTH PLAIN " + new PLAINResponse(user, adminUser, adminPassword).Create());
        }

        /// <summary>
        /// Login using AUTH CRAM MD5 command.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="password">The password.</param>
        /// <exception cref="ArgumentNullException"><paramref name="user" /> is null.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="password" /> is null.</exception>
        /// <exception cref="ArgumentException"><paramref name="user" /> is empty.</exception>
        /// <exception cref="ArgumentException"><paramref name="password" /> is empty.</exception>
        /// <exception cref="SocketException"><see cref="Socket.Send(byte[], int, System.Net.Sockets.SocketFlags)" /> failed.</exception>
        /// <exception cref="SocketException"><see cref="Socket.Receive(Byte[], Int32, SocketFlags)" /> failed.</exception>
        /// <exception cref="ServerException">SMTP server did not respond.</exception>
        /// <exception cref="AuthenticationException">Login or password is incorrect.</exception>
        public void LoginCRAM(string user, string password)
        {
            CheckCredentialsFilled(user, password);
            var response = SendCommand("AUTH CRAM-MD5");

            // The first line of the server's challenge response is passed to build the keyed
            // reply.
            var reply = new CramMD5Response(user, password, response.Message);

            SendCommand(reply.Create());
        }

        /// <summary>
        /// Login using AUTH DIGEST MD5 command.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="password">The password.</param>
        /// <exception cref="ArgumentNullException"><paramref name="user" /> is null.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="password" /> is null.</exception>
        /// <exception cref="ArgumentException"><paramref name="user" /> is empty.</exception>
        /// <exception cref="ArgumentException"><paramref name="password" /> is empty.</exception>
        /// <exception cref="SocketException"><see cref="Socket.Send(byte[], int, System.Net.Sockets.SocketFlags)" /> failed.</exception>
        /// <exception cref="SocketException"><see cref="Socket.Receive(Byte[], Int32, SocketFlags)" /> failed.</exception>
        /// <exception cref="ServerException">SMTP server did not respond.</exception>
        /// <exception cref="AuthenticationException">Login or password is incorrect.</exception>
        public void LoginDIGEST(string user, string password)
        {
            CheckCredentialsFilled(user, password);
            var response = SendCommand("AUTH DIGEST-MD5");

            // "smtp/" is passed as the service prefix for the digest.
            var reply = new DigestMD5Response(user, password, "smtp/", response.Message);

            SendCommand(reply.Create());
            // An empty line answers the server's second challenge. Without it the exchange does
            // not finish.
            SendCommand("");
        }

        /// <summary>
        /// Login using AUTH XOAUTH command.
        /// </summary>
        /// <exception cref="ArgumentNullException"><paramref name="key" /> is null.</exception>
        /// <exception cref="ArgumentException"><paramref name="key" /> is empty.</exception>
        /// <exception cref="SocketException"><see cref="Socket.Send(byte[], int, System.Net.Sockets.SocketFlags)" /> failed.</exception>
        /// <exception cref="SocketException"><see cref="Socket.Receive(Byte[], Int32, SocketFlags)" /> failed.</exception>
        /// <exception cref="ServerException">SMTP server did not respond.</exception>
        public void LoginOAUTH(string key)
        {
            // No credential check is done here, unlike the other login methods.
            SendCommand("AUTH XOAUTH " + Base64.To(key));
        }

        /// <summary>
        /// Mail from.
        /// </summary>
        /// <param name="from">from.</param>
        /// <exception cref="ArgumentNullException"><paramref name="from" /> is null.</exception>
        /// <exception cref="ArgumentException"><paramref name="from" /> is empty.</exception>
        /// <exception cref="SocketException"><see cref="Socket.Send(byte[], int, System.Net.Sockets.SocketFlags)" /> failed.</exception>
        /// <exception cref="SocketException"><see cref="Socket.Receive(Byte[], Int32, SocketFlags)" /> failed.</exception>
        /// <exception cref="ServerException">SMTP server did not respond.</exception>
        /// <exception cref="ServerException">SMTP server response was a Negative Response. See <see cref="SmtpResponse.IsPositive"/>.</exception>
        public SmtpResponse MailFrom(string from)
        {
            return MailFrom(from, new List<CommandParameter>(), true);
        }

        /// <summary>
        /// Mail from.
        /// </summary>
        /// <param name="from">from.</param>
        /// <param name="throwException">When true exception must be thrown.</param>
        /// <exception cref="ArgumentNullException"><paramref name="from" /> is null.</exception>
        /// <exception cref="ArgumentException"><paramref name="from" /> is empty.</exception>
        /// <exception cref="SocketException"><see cref="Socket.Send(byte[], int, System.Net.Sockets.SocketFlags)" /> failed.</exception>
        /// <exception cref="SocketException"><see cref="Socket.Receive(Byte[], Int32, SocketFlags)" /> failed.</exception>
        /// <exception cref="ServerException">SMTP server did not respond.</exception>
        public SmtpResponse MailFrom(string from, bool throwException)
        {
            return MailFrom(from, new List<CommandParameter>(), throwException);
        }

        /// <summary>
        /// Mail from.
        /// </summary>
        /// <param name="from">from.</param>
        /// <param name="parameters">mail parameters</param>
        /// <exception cref="ArgumentNullException"><paramref name="from" /> is null.</exception>
        /// <exception cref="ArgumentException"><paramref name="from" /> is empty.</exception>
        /// <exception cref="SocketException"><see cref="Socket.Send(byte[], int, System.Net.Sockets.SocketFlags)" /> failed.</exception>
        /// <exception cref="SocketException"><see cref="Socket.Receive(Byte[], Int32, SocketFlags)" /> failed.</exception>
        /// <exception cref="ServerException">SMTP server did not respond.</exception>
        public SmtpResponse MailFrom(string from, List<CommandParameter> parameters, bool throwException)
        {
            return SendCommand(CreateMailFromCommand(from, parameters), throwException);
        }

        static string CreateMailFromCommand(string from)
        {
            return CreateMailFromCommand(from, new List<CommandParameter>());
        }

        static string CreateMailFromCommand(string from, List<CommandParameter> parameters)
        {
            return string.Format("MAIL FROM:<{0}>{1}", from, RenderParameters(parameters));
        }

        /// <summary>
        /// RCPT TO:.
        /// </summary>
        /// <param name="to">To.</param>
        /// <exception cref="ArgumentNullException"><paramref name="to" /> is null.</exception>
        /// <exception cref="ArgumentException"><paramref name="to" /> is empty.</exception>
        /// <exception cref="SocketException"><see cref="Socket.Send(byte[], int, System.Net.Sockets.SocketFlags)" /> failed.</exception>
        /// <exception cref="SocketException"><see cref="Socket.Receive(Byte[], Int32, SocketFlags)" /> failed.</exception>
        /// <exception cref="ServerException">SMTP server did not respond.</exception>
        public SmtpResponse RcptTo(string to)
        {
            return RcptTo(to, true);
        }

        /// <summary>
        /// RCPT TO:.
        /// </summary>
        /// <param name="to">To.</param>
        /// <exception cref="ArgumentNullException"><paramref name="to" /> is null.</exception>
        /// <exception cref="ArgumentException"><paramref name="to" /> is empty.</exception>
        /// <exception cref="SocketException"><see cref="Socket.Send(byte[], int, System.Net.Sockets.SocketFlags)" /> failed.</exception>
        /// <exception cref="SocketException"><see cref="Socket.Receive(Byte[], Int32, SocketFlags)" /> failed.</exception>
        /// <exception cref="ServerException">SMTP server did not respond.</exception>
        public SmtpResponse RcptTo(string to, bool throwException)
        {
            return RcptToWithDeliveryOptions(to, throwException);
        }

        /// <summary>
        /// RCPT TO: with optional parameters.
        /// </summary>
        /// <param name="to">To.</param>
        /// <param name="parameters">The command parameters.</param>
        /// <param name="throwException">When true exception must be thrown.</param>
        /// <exception cref="ArgumentNullException"><paramref name="to" /> is null.</exception>
        /// <exception cref="ArgumentException"><paramref name="to" /> is empty.</exception>
        /// <exception cref="SocketException"><see cref="Socket.Send(byte[], int, System.Net.Sockets.SocketFlags)" /> failed.</exception>
        /// <exception cref="SocketException"><see cref="Socket.Receive(Byte[], Int32, SocketFlags)" /> failed.</exception>
        /// <exception cref="ServerException">SMTP server did not respond.</exception>
        public SmtpResponse RcptTo(string to, List<CommandParameter> parameters, bool throwException)
        {
            return SendCommand(CreateRcptToCommand(to, parameters), throwException);
        }

        SmtpResponse RcptToWithDeliveryOptions(string to, bool throwException)
        {
            return SendCommand(CreateRcptToWithDeliveryOptions(to), throwException);
        }

        string CreateRcptToWithDeliveryOptions(string to)
        {
            // The delivery-notify parameter is added only when the builder returns one; otherwise
            // the command has no parameters.
            var builder = new NotifyParameterBuilder(DeliveryNotification);
            var parameters = new List<CommandParameter>();
            var parameter = builder.CreateParameter();
            if (parameter != null)
                parameters.Add(parameter);

            return CreateRcptToCommand(to, parameters);
        }
        string CreateRcptToCommand(string to, List<CommandParameter> parameters)
        {
            return string.Format("RCPT TO:<{0}>{1}", to, RenderParameters(parameters));
        }

        static string RenderParameters(List<CommandParameter> parameters)
        {
            var sb = new StringBuilder();
            // Each parameter is prefixed with a space, so an empty list renders as "".
            parameters.ForEach(x => sb.Append(" " + x.Render()));
            return sb.ToString();
        }

        /// <summary>
        /// DATA command.
        /// </summary>
        /// <exception cref="SocketException"><see cref="Socket.Send(byte[], int, System.Net.Sockets.SocketFlags)" /> failed.</exception>
        /// <exception cref="SocketException"><see cref="Socket.Receive(Byte[], Int32, SocketFlags)" /> failed.</exception>
        /// <exception cref="ServerException">SMTP server did not respond.</exception>
        /// <exception cref="ServerException">SMTP server response was a Negative Response. See <see cref="SmtpResponse.IsPositive"/>.</exception>
        public SmtpResponse Data()
        {
            return Data(true);
        }

        /// <summary>
        /// DATA command.
        /// </summary>
        /// <exception cref="SocketException"><see cref="Socket.Send(byte[], int, System.Net.Sockets.SocketFlags)" /> failed.</exception>
        /// <exception cref="SocketException"><see cref="Socket.Receive(Byte[], Int32, SocketFlags)" /> failed.</exception>
        /// <exception cref="ServerException">SMTP server did not respond.</exception>
        public SmtpResponse Data(bool throwException)
        {
            return SendCommand("DATA", throwException);
        }

        /// <summary>
        /// You probably want to use SmtpMail class and method SendMessage(SmtpMail) or SendMessage(SmtpMail, throwException).
        /// Send message called with this method will most likely fail beacuase not all recipients are listed to receive the message.
        /// </summary>
        /// <exception cref="SocketException"><see cref="Socket.Send(byte[], int, System.Net.Sockets.SocketFlags)" /> failed.</exception>
        /// <exception cref="SocketException"><see cref="Socket.Receive(Byte[], Int32, SocketFlags)" /> failed.</exception>
        /// <exception cref="ServerException">SMTP server did not respond.</exception>
        /// <exception cref="ServerException">SMTP server response was a Negative Response. See <see cref="SmtpResponse.IsPositive"/>.</exception>
        public SmtpResponse SendMessage(IMail mail)
        {
            return SendMessage(mail, true);
        }

        /// <summary>
        /// SendMessage called with this method will most likely fail beacuase not all recipients are listed to receive the message.
        /// </summary>
        /// <exception cref="SocketException"><see cref="Socket.Send(byte[], int, System.Net.Sockets.SocketFlags)" /> failed.</exception>
        /// <exception cref="SocketException"><see cref="Socket.Receive(Byte[], Int32, SocketFlags)" /> failed.</exception>
        /// <exception cref="ServerException">SMTP server did not respond.</exception>
        /// <exception cref="ServerException">SMTP server response was a Negative Response. See <see cref="SmtpResponse.IsPositive"/>.</exception>
        public SmtpResponse SendMessage(SmtpMail smtpMail)
        {
            return SendMessage(smtpMail, true);
        }

        /// <summary>
        /// You probably want to use SmtpMail class and method SendMessage(SmtpMail) or SendMessage(SmtpMail, throwException).
        /// Send message called with this method will most likely fail beacuase not all recipients are listed to receive the message.
        /// </summary>
        /// <exception cref="SocketException"><see cref="Socket.Send(byte[], int, System.Net.Sockets.SocketFlags)" /> failed.</exception>
        /// <exception cref="SocketException"><see cref="Socket.Receive(Byte[], Int32, SocketFlags)" /> failed.</exception>
        /// <exception cref="ServerException">SMTP server did not respond.</exception>
        /// <exception cref="ServerException">SMTP server response was a Negative Response. See <see cref="SmtpResponse.IsPositive"/>.</exception>
        public SmtpResponse SendMessage(IMail mail, bool throwException)
        {
            return SendMessage(new MailMessageAdapter(mail).Create(), throwException);
        }

        /// <exception cref="SocketException"><see cref="Socket.Send(byte[], int, System.Net.Sockets.SocketFlags)" /> failed.</exception>
        /// <exception cref="SocketException"><see cref="Socket.Receive(Byte[], Int32, SocketFlags)" /> failed.</exception>
        /// <exception cref="ServerException">SMTP server did not respond.</exception>
        /// <exception cref="ServerException">SMTP server response was a Negative Response. See <see cref="SmtpResponse.IsPositive"/>.</exception>
        public SmtpResponse SendMessage(SmtpMail smtpMail, bool throwException)
        {
            // Throws ArgumentException before anything is sent, so the session is never left half
            // way through a transaction.
            smtpMail.Validate();

            // Dot-stuffing: a line that begins with "." gets a second dot, so a lone "." in the
            // body cannot end DATA early. The first line is not covered, because it has no CRLF
            // before it.
            var emlToSend = smtpMail.RawEmlData.Replace("\r\n.", "\r\n..");

            // With PIPELINING, the commands go out together and the replies are read afterwards.
            if (_capability.Supports(SmtpExtension.Pipelining))
                return SendUsingPipelining(smtpMail, throwException, emlToSend);

            var response = MailFrom(smtpMail.From, throwException);
            if (!response.IsPositive)
                return ThrowOrReturn(response, throwException);

            foreach (var toItem in smtpMail.To)
            {
                response = RcptToWithDeliveryOptions(toItem, throwException);
                if (!response.IsPositive)
                    return ThrowOrReturn(response, throwException);
            }

            response = Data(throwException);
            if (!response.IsPositive)
                return ThrowOrReturn(response, throwException);

            Send(emlToSend);
            // A line with a single dot ends the message data. The final reply tells whether the
            // server accepted the message.
            Send(".");

            var finalResponse = ReadResponse();

            return ThrowOrReturn(finalResponse, throwException);
        }

        SmtpResponse SendUsingPipelining(SmtpMail smtpMail, bool throwException, string emlToSend)
        {
            // MAIL, each RCPT and DATA are sent before any reply is read. The replies then come
            // back in the same order: one for MAIL, one per recipient, then one for DATA.
            Send(CreateMailFromCommand(smtpMail.From));
            foreach (var toItem in smtpMail.To)
                Send(CreateRcptToWithDeliveryOptions(toItem));
            Send("DATA");

            SmtpResponse response = ReadResponse();
            SmtpResponse failed = response.IsPositive ? null : response;

            // One reply is read for each recipient, in the order the RCPT commands were sent.
            foreach (var toItem in smtpMail.To)
            {
                response = ReadResponse();
                if (!response.IsPositive && failed == null)
                    failed = response;
            }

            // This reply belongs to DATA. Returning early before it is read leaves unread replies
            // on the stream.
            response = ReadResponse();
            if (failed != null)
            {
                // DATA was accepted for the recipients the server took, so the data must still be
                // sent to end data mode; a lone dot would deliver them an empty message.
                if (response.IsPositive)
                {
                    Send(emlToSend);
                    Send(".");
                    ReadResponse();
                }
                return ThrowOrReturn(failed, throwException);
            }
            if (!response.IsPositive)
                return ThrowOrReturn(response, throwException);

            Send(emlToSend);
            Send(".");

            var finalResponse = ReadResponse();

            return ThrowOrReturn(finalResponse, throwException);
        }

        /// <summary>
        /// Reads the response.
        ///   NOTE: This method can be used to check the server greeting at any time after connection.
        /// Normally, this method shouldn't be exposed to the user.
        /// </summary>
        /// <returns>Response form Smtp server.</returns>
        /// <exception cref="ServerException">SMTP server did not respond.</exception>
        SmtpResponse ReadResponse()
        {
            var response = new SmtpResponse();
            // Reads every continuation line until a line with a space in the fourth position.
            response.Read(Stream);
            return response;
        }

        static SmtpResponse ThrowOrReturn(SmtpResponse response, bool throwException)
        {
            // A negative response is returned unchanged when throwException is false, so callers
            // must check IsPositive.
            if (!response.IsPositive)
                if (throwException)
                    throw new ServerException(response.LinesAsString());
            return response;
        }

        /// <summary>
        /// Sends the NOOP command.
        /// </summary>
        /// <exception cref="ServerException">SMTP server response was a Negative Response.</exception>
        /// <exception cref="SocketException"><see cref="Socket.Send(byte[], int, System.Net.Sockets.SocketFlags)" /> failed.</exception>
        /// <exception cref="SocketException"><see cref="Socket.Receive(Byte[], Int32, SocketFlags)" /> failed.</exception>
        /// <exception cref="ServerException">SMTP server did not respond.</exception>
        public void Noop()
        {
            SendCommand("NOOP");
        }

        protected override void CloseCommand(bool throwException)
        {
            // QUIT is sent before the base class closes the transport.
            SendCommand("QUIT", throwException);
            base.CloseCommand(throwException);
        }

        #endregion
    }
}
