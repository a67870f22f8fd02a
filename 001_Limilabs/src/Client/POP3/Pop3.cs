/*
 * Implements a POP3 client over the TCP text connection provided by TcpTextClient. On connect,
 * GetServerGreeting reads the greeting, keeps any APOP timestamp, resets the UID cache and reads
 * capabilities with CAPA before handing off to the base class. Every command sends one line and
 * reads either a single status line (Pop3Response) or a status line plus a dot-terminated body
 * (Pop3MultiLineResponse), throwing ServerException on a non-positive status unless told
 * otherwise. UID-based methods fill the shared UID-to-number map from UIDL on first use and
 * translate a UID into a message number before sending the numeric command. UseBestLogin chooses
 * an authentication command from the stored capabilities and the greeting timestamp.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Limilabs.Client.Authentication;

namespace Limilabs.Client.POP3
{
    public class Pop3 : TcpTextClient
    {
        #region Members

        public const int DefaultPort = 110;
        public const int DefaultSSLPort = 995;

        /// <summary>
        /// Captures the first angle-bracketed token that has exactly one '@' and no '&gt;' inside
        /// it, such as "&lt;123.456@host&gt;", from the greeting line; ExtractTimeStamp stores it
        /// as the APOP timestamp.
        /// </summary>
        private static readonly Regex _timeStampParser = new Regex("(?<timestamp><[^@>]*@[^@>]*>)", RegexOptions.Compiled);
        /// <summary>
        /// Updated from successful CAPA replies; UseBestLogin, STLSIfAvailable, SupportedExtensions
        /// and SupportedAuthenticationMethods read from it.
        /// </summary>
        private readonly Pop3CapabilityContainer _capability = new Pop3CapabilityContainer();
        /// <summary>
        /// Maps UIDL unique ids to message numbers for the current session; GetServerGreeting
        /// replaces it, and an empty map means it has not been loaded yet (see GetMessageUidsOnce).
        /// </summary>
        private UIDLResponse _uidToMessageNumber = new UIDLResponse();
        
        /// <summary>
        /// Stays null unless the greeting holds a timestamp; a non-null value enables APOP in
        /// UseBestLogin and SupportedAuthenticationMethods.
        /// </summary>
        private string _timeStamp;

        #endregion

        #region Constructor

        /// <summary>
        /// Uses IPv4 addressing by default.
        /// </summary>
        public Pop3() : this(AddressFamily.InterNetwork) { }

        public Pop3(AddressFamily addressFamily)
            : base(addressFamily)
        {
        }
        #endregion

        #region Properties

        public bool HasTimeStamp
        {
            get { return !(_timeStamp == null); }
        }

        #endregion
        #region private

        /// <summary>
        /// Leaves any earlier timestamp unchanged when the response holds none; only the first
        /// match is kept.
        /// </summary>
        internal void ExtractTimeStamp(string response)
        {
            Match match = _timeStampParser.Match(response);
            if (match.Success)
            {
                _timeStamp = match.Groups["timestamp"].Value;
            }
        }

        protected override void GetServerGreeting()
        {
            var responseToGreeting = new Pop3Response();
            responseToGreeting.Read(Stream);

            // A "-ERR" or unrecognized greeting aborts the connection before any command is sent.
            if (responseToGreeting.Status != Pop3ResponseStatus.Positive)
                throw new ServerException(responseToGreeting.Message);

            ExtractTimeStamp(responseToGreeting.Message);

            // A fresh map per connection keeps UIDs cached in an earlier session from resolving to
            // message numbers on this server.
            _uidToMessageNumber = new UIDLResponse();

            // Passes false so a server that rejects CAPA does not fail the connect; the capability
            // container is then left as it was.
            Capability(false);

            base.GetServerGreeting();
        }

        public void Connect(string host)
        {
            Connect(host, DefaultPort);
        }

        public void ConnectSSL(string host)
        {
            Connect(host, DefaultSSLPort, true);
        }

        #endregion

        #region Asynchronous member functions

        public IAsyncResult BeginConnect(string host)
        {
            return BeginConnect(host,null);
        }

        public IAsyncResult BeginConnect(string host,AsyncCallback asyncCallback)
        {
            return BeginConnect(host, DefaultPort, false, asyncCallback);
        }

        public IAsyncResult BeginConnectSSL(string host)
        {
            return BeginConnectSSL(host, null);
        }

        public IAsyncResult BeginConnectSSL(string host, AsyncCallback asyncCallback)
        {
            return BeginConnect(host, DefaultSSLPort, true, asyncCallback);
        }

        #endregion

        #region Pop3 Commands

        /// <summary>
        /// The order matters: the STLS reply must arrive in plain text before TurnSSLOn switches
        /// the stream, and CAPA is then read again over the encrypted channel so later login
        /// choices see the capabilities offered after TLS.
        /// </summary>
        public void STLS()
        {
            SendCommand("STLS");
            TurnSSLOn();
            Capability(false);
        }

        /// <summary>
        /// Sends one command line and reads exactly one status line. With throwException set, both
        /// a negative reply and an unrecognized (Error) reply raise ServerException carrying the
        /// server text.
        /// </summary>
        public Pop3Response SendCommand(string command, bool throwException)
        {
            Send(command);

            var response = new Pop3Response();
            response.Read(Stream);

            if (throwException && response.Status != Pop3ResponseStatus.Positive)
                throw new ServerException(response.Message);

            return response;
        }

        public Pop3Response SendCommand(string command)
        {
            return SendCommand(command, true);
        }

        /// <summary>
        /// Like SendCommand, but on a positive status the dot-terminated body is read as well and
        /// exposed as MultiLineMessage; on a negative status only the status line is consumed.
        /// </summary>
        public Pop3MultiLineResponse SendMultiLineCommand(string command, bool throwException)
        {
            Send(command);

            var response = new Pop3MultiLineResponse();
            response.Read(Stream);

            if (throwException && response.Status != Pop3ResponseStatus.Positive)
                throw new ServerException(response.Message);

            return response;
        }

        public Pop3MultiLineResponse SendMultiLineCommand(string command)
        {
            return SendMultiLineCommand(command, true);
        }

        /// <summary>
        /// Picks the login from the best method the capabilities advertise. For plain USER/PASS it
        /// prefers APOP when the greeting had a timestamp. When no method is advertised it issues
        /// STLS if possible and then chooses again with the capabilities read after STLS; otherwise
        /// it falls back to USER/PASS.
        /// </summary>
        public void UseBestLogin(string user, string password)
        {
            switch (_capability.BestLoginType())
            {
                case Pop3LoginType.UserPass:
                    if (HasTimeStamp)
                        LoginAPOP(user, password);
                    else
                        Login(user, password);
                    break;
                case Pop3LoginType.Plain:
                    LoginPLAIN(user, password);
                    break;
                case Pop3LoginType.CramMD5:
                    LoginCRAM(user, password);
                    break;
                case Pop3LoginType.DigestMD5:
                    LoginDIGEST(user, password);
                    break;
                case Pop3LoginType.None:
                    bool stlsIssued = STLSIfAvailable();
                    if(stlsIssued)
                        UseBestLogin(user, password);
                    else
                        Login(user, password);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Returns true only when STLS was actually sent; the connection must be unencrypted and
        /// CAPA must have advertised STLS.
        /// </summary>
        private bool STLSIfAvailable()
        {
            if (IsEncrypted == false && _capability.STLS() == true)
            {
                STLS();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Each SendCommand throws on a negative reply, so a rejected USER stops the login before
        /// the password is sent.
        /// </summary>
        public void Login(string user, string password)
        {
            CheckCredentialsFilled(user, password);

            SendCommand("USER " + user);
            SendCommand("PASS " + password);
        }

        public void LoginPLAIN(string user, string password)
        {
            LoginPLAIN("", user, password);
        }

        /// <summary>
        /// The first argument is passed to PLAINResponse along with the credentials; the
        /// two-argument overload passes an empty string for it. The AUTH PLAIN continuation must
        /// come back as "+" or "+OK" (both count as positive) before the prepared response is sent.
        /// </summary>
        public void LoginPLAIN(string user, string adminUser, string adminPassword)
        {
            CheckCredentialsFilled(adminUser, adminPassword);            

            SendCommand("AUTH PLAIN");

            var plainCommand = new PLAINResponse(user, adminUser, adminPassword);
            string preparedResponse = plainCommand.Create();

            SendCommand(preparedResponse);
        }

        public void LoginCRAM(string user, string password)
        {
            CheckCredentialsFilled(user,password);

            // The server's continuation text after "+" is the challenge that CramMD5Response uses
            // to compute the reply.
            Pop3Response response = SendCommand("AUTH CRAM-MD5");

            var cramCommand = new CramMD5Response(user, password, response.Message);
            string preparedResponse = cramCommand.Create();

            SendCommand(preparedResponse);
        }

        public void LoginDIGEST(string user, string password)
        {
            CheckCredentialsFilled(user, password);

            Pop3Response authResponse = SendCommand("AUTH DIGEST-MD5");
            // The challenge from the first continuation goes to DigestMD5Response together with
            // the fixed "pop/" value.
            var auth = new DigestMD5Response(user, password, "pop/", authResponse.Message);            

            SendCommand(auth.Create());
            // The empty line answers the server's second continuation and completes the exchange;
            // a negative final reply throws here.
            SendCommand("");
        }

        /// <summary>
        /// Needs the timestamp captured from the greeting and throws a plain Exception when none
        /// was found.
        /// </summary>
        public void LoginAPOP(string user, string password)
        {
            CheckCredentialsFilled(user, password);

            if (_timeStamp == null)
                throw new Exception("No timestamp was found in the server's greeting - server does NOT support APOP command.");

            var auth = new APOPCommand(user, password, _timeStamp);
            SendCommand(auth.Create());
        }

        public AccountStats GetAccountStat()
        {
            var response = SendCommand("STAT");

            // The STAT reply text after "+OK" is parsed by AccountStats.Parse.
            return AccountStats.Parse(response.Message);
        }

        /// <summary>
        /// Loads the UID map on first use, then deletes through the message number mapped to the
        /// UID.
        /// </summary>
        public void DeleteMessageByUID(string uid)
        {
            GetMessageUidsOnce();
            DeleteMessageByNumber(_uidToMessageNumber.GetNumber(uid));
        }

        public void DeleteMessageByNumber(long messageNumber)
        {
            string command = "DELE " + messageNumber.ToString(CultureInfo.InvariantCulture);
            // SendCommand throws on a failed DELE, so the map is changed only after the server has
            // accepted the deletion.
            SendCommand(command);
            // Drops the number from the cached map so later UID lookups in this session do not
            // resolve to the deleted message.
            _uidToMessageNumber.RemoveNumber(messageNumber);
        }


        [Obsolete("Please use Pop3.DeleteMessageByNumber method instead.")]
        public void DeleteMessage(long messageNumber)
        {
            DeleteMessageByNumber(messageNumber);
        }

        public string GetHeadersByUID(string uid)
        {
            GetMessageUidsOnce();
            return GetHeadersByNumber(_uidToMessageNumber.GetNumber(uid));
        }

        /// <summary>
        /// "TOP n 0" asks for the header lines with zero body lines; the result is the
        /// dot-unstuffed multi-line body.
        /// </summary>
        public string GetHeadersByNumber(long messageNumber)
        {
            Pop3MultiLineResponse topResponse = SendMultiLineCommand("TOP " + messageNumber.ToString(CultureInfo.InvariantCulture) + " 0");

            return topResponse.MultiLineMessage;
        }

        [Obsolete("Please use Pop3.GetHeaders method instead.")]
        public string GetHeaders(long messageNumber)
        {
            return GetHeadersByNumber(messageNumber);
        }

        public string GetMessageByUID(string uid)
        {
            GetMessageUidsOnce();
            return GetMessageByNumber(_uidToMessageNumber.GetNumber(uid));
        }

        /// <summary>
        /// "RETR n" returns the whole message; the text is dot-unstuffed and each line ends with
        /// CRLF.
        /// </summary>
        public string GetMessageByNumber(long messageNumber)
        {
            Pop3MultiLineResponse retrResponse = SendMultiLineCommand("RETR " + messageNumber.ToString(CultureInfo.InvariantCulture));

            return retrResponse.MultiLineMessage;
        }

        [Obsolete("Please use Pop3.GetMessageByNumber method instead.")]
        public string GetMessage(long messageNumber)
        {
            return GetMessageByNumber(messageNumber);
        }

        /// <summary>
        /// Always sends a full UIDL and parses it into the shared map; any parse error is wrapped
        /// in ServerException.
        /// </summary>
        private void GetMessageUids()
        {
            Pop3MultiLineResponse uidResponse = SendMultiLineCommand("UIDL");

            try
            {
                _uidToMessageNumber.Parse(uidResponse.MultiLineMessage);
            }
            catch (Exception exception)
            {
                throw new ServerException("Incorrect data received", exception);
            }
        }

        /// <summary>
        /// Loads only while the map is empty. A mailbox with no messages leaves it empty, so UIDL
        /// is sent again on each call.
        /// </summary>
        private void GetMessageUidsOnce()
        {
            if (!_uidToMessageNumber.IsEmpty)
                return;

            GetMessageUids();
        }

        /// <summary>
        /// Refreshes the map with UIDL on every call, unlike the UID-based lookups.
        /// </summary>
        public List<string> GetAll()
        {
            GetMessageUids();
            return _uidToMessageNumber.GetAllUids();
        }

        [Obsolete("Please use Pop3.GetUID method instead.")]
        public Dictionary<long, string> ListUniqueID()
        {
            return GetUID();
        }       

        [Obsolete("Please use Pop3.GetUID method instead.")]
        public string ListUniqueID(long messageNumber)
        {
            return GetUID(messageNumber);
        }

        public Dictionary<long, string> GetUID()
        {
            GetMessageUids();
            return _uidToMessageNumber.GetMessageNumberToUid();
        }

        /// <summary>
        /// Reads one "UIDL n" reply and does not touch the cached map. A reply "+OK 3 abc" leaves
        /// the message "3 abc", which splits into ["3", "abc"] and returns "abc".
        /// </summary>
        public string GetUID(long messageNumber)
        {
            Pop3Response uidlResponse = SendCommand("UIDL " + messageNumber.ToString(CultureInfo.InvariantCulture));
            string[] messageData = uidlResponse.Message.Split(new[] { ' ' });

            return messageData[1];
        }

        [Obsolete("Please use Pop3.GetSizeByNumber method instead.")]
        public Dictionary<long,long> ListSize()
        {
            return GetSizeByNumber();
        }

        [Obsolete("Please use Pop3.GetSizeByUID method instead.")]
        public Dictionary<string,long> ListSizeByUID()
        {
            return GetSizeByUID();
        }

        public Dictionary<long, long> GetSizeByNumber()
        {
            Pop3MultiLineResponse response = SendMultiLineCommand("LIST");

            return new ListResponse(response).GetNumberToSize();
        }

        /// <summary>
        /// Combines the cached UID map with a fresh LIST, translating each message number to its
        /// UID. Dictionary.Add throws if two numbers map to the same UID.
        /// </summary>
        public Dictionary<string, long> GetSizeByUID()
        {
            GetMessageUidsOnce();
            var result = new Dictionary<string, long>();

            foreach (var numberToSize in GetSizeByNumber())
            {
                result.Add(_uidToMessageNumber.GetUid(numberToSize.Key), numberToSize.Value);
            }

            return result;
        }        

        [Obsolete("Please use Pop3.GetSizeByUID method instead.")]
        public long ListSizeByUID(string uid)
        {
            return GetSizeByUID(uid);
        }

        public long GetSizeByUID(string uid)
        {
            GetMessageUidsOnce();
            return GetSizeByNumber(_uidToMessageNumber.GetNumber(uid));
        }

        /// <summary>
        /// A "LIST n" reply such as "+OK 2 1200" leaves "2 1200", and the second token 1200 is
        /// returned. A missing token or a non-numeric size ends up as ServerException.
        /// </summary>
        public long GetSizeByNumber(long messageNumber)
        {
            Pop3Response uidlResponse = SendCommand("LIST " + messageNumber.ToString(CultureInfo.InvariantCulture));
            string[] split = uidlResponse.Message.Split(' ');

            try
            {
                return long.Parse(split[1], CultureInfo.InvariantCulture.NumberFormat);
            }
            catch (Exception exception)
            {
                throw new ServerException("Incorrect data received", exception);
            }
        }

        [Obsolete("Please use Pop3.GetSizeByNumber method instead.")]
        public long ListSize(long messageNumber)
        {
            return GetSizeByNumber(messageNumber);
        }

        /// <summary>
        /// QUIT is sent before the base class closes the connection; throwException decides whether
        /// a negative QUIT reply throws.
        /// </summary>
        protected override void CloseCommand(bool throwException)
        {
            SendCommand("QUIT", throwException);
            base.CloseCommand(throwException);
        }

        public List<string> Capability()
        {
            return Capability(true);
        }

        /// <summary>
        /// Without throwException a rejected CAPA is ignored and the previously stored capabilities
        /// are returned.
        /// </summary>
        private List<string> Capability(bool throwException)
        {
            Pop3MultiLineResponse response = SendMultiLineCommand("CAPA", throwException);
            if (response.Status == Pop3ResponseStatus.Positive)
                _capability.Update(response.GetLineList());

            return _capability.GetAll();
        }

        public void Noop()
        {
            SendCommand("NOOP");
        }

        public List<Pop3Extension> SupportedExtensions()
        {
            return _capability.SupportedExtensions();
        }

        /// <summary>
        /// APOP is added only when the greeting carried a timestamp, because its availability comes
        /// from the greeting and not from CAPA.
        /// </summary>
        public List<Pop3AuthenticationMethod> SupportedAuthenticationMethods()
        {
            List<Pop3AuthenticationMethod> list = _capability.SupportedAuthenticationMethods();
            
            if (HasTimeStamp)
                list.Add(Pop3AuthenticationMethod.APOP);

            return list;
        }


        #endregion
    }
}
