// Replacement for Aspose.Email's client classes, written from the app's calls; the IMAP client
// hands on to MailKit. ImapClient connects and logs in on first use (CurrentConnection, Delimiter,
// ExistFolder, CreateFolder, AppendMessage). A refused login throws InvalidCredentialException
// whose message holds "Invalid Credentials"; a host that cannot be reached in time throws
// TimeoutException; server refusals (e.g. of CREATE) come through with the server's text.
// SecurityOptions: SSLImplicit alone = TLS on connect, SSLExplicit alone = STARTTLS, anything else
// (Auto, UseDefault, combinations) = TLS on port 993, else STARTTLS when the server offers it.
// The Graph and Exchange interfaces are only declared: the app declares fields of them and calls none.
// ITokenProvider and OAuthToken are names only: the app implements the one and makes the other; nothing reads them.
using System;
using System.IO;
using System.Net.Sockets;
using System.Security.Authentication;
using MailKit;
using MailKit.Security;
using MK = MailKit.Net.Imap;

namespace Aspose.Email.Clients
{
    [Flags]
    public enum SecurityOptions
    {
        Auto = 0,
        SSLExplicit = 1,
        SSLImplicit = 2,
        UseDefault = 4
    }

    public class OAuthToken
    {
        public OAuthToken(string token)
        {
        }
    }

    public interface ITokenProvider
    {
    }
}

namespace Aspose.Email.Clients.Graph
{
    public interface IGraphClient
    {
    }
}

namespace Aspose.Email.Clients.Exchange
{
    public class ExchangeMailboxInfo
    {
    }
}

namespace Aspose.Email.Clients.Exchange.WebService
{
    public interface IEWSClient
    {
    }
}

namespace Aspose.Email.Clients.Imap
{
    /// <summary>The client's logged-in connection.</summary>
    public interface IImapConnection
    {
    }

    public class ImapClient : IImapConnection, IDisposable
    {
        private readonly MK.ImapClient client = new MK.ImapClient();
        private readonly string host, user, password;
        private readonly int port;
        private string lastFolder;

        public ImapClient(string host, int port, string username, string password)
        {
            this.host = host;
            this.port = port;
            user = username;
            this.password = password;
        }

        /// <summary>Milliseconds for connecting and for each command.</summary>
        public int Timeout { get; set; } = 100000;
        public SecurityOptions SecurityOptions { get; set; } = SecurityOptions.Auto;

        /// <summary>Read by the app, set by nothing: this client logs in with the password.</summary>
        public string AccessToken { get; }

        public IImapConnection CurrentConnection
        {
            get
            {
                Connect();
                return this;
            }
        }

        /// <summary>The server's folder hierarchy delimiter, e.g. "." or "/".</summary>
        public string Delimiter
        {
            get
            {
                Connect();
                return client.PersonalNamespaces.Count > 0 ? client.PersonalNamespaces[0].DirectorySeparator.ToString() : client.Inbox.DirectorySeparator.ToString();
            }
        }

        /// <summary>The full name of the folder last found, created or appended to; null before any.</summary>
        public string CurrentFolder => lastFolder;

        public bool ExistFolder(string name)
        {
            Connect();
            try
            {
                lastFolder = client.GetFolder(name).FullName;
                return true;
            }
            catch (FolderNotFoundException)
            {
                return false;
            }
        }

        /// <summary>Creates the folder (full name); its parent must exist.</summary>
        public void CreateFolder(string name)
        {
            string delimiter = Delimiter;
            int cut = name.LastIndexOf(delimiter, StringComparison.Ordinal);
            IMailFolder parent = cut < 0 ? client.GetFolder(client.PersonalNamespaces[0]) : client.GetFolder(name.Substring(0, cut));
            lastFolder = parent.Create(cut < 0 ? name : name.Substring(cut + delimiter.Length), true).FullName;
        }

        /// <summary>Appends the message (unread, with its own date) to the folder; returns its UID, or "".</summary>
        public string AppendMessage(string folder, MailMessage message)
        {
            Connect();
            IMailFolder target = client.GetFolder(folder);
            lastFolder = target.FullName;
            UniqueId? uid = target.Append(message.Mime, MessageFlags.None, message.Mime.Date == DateTimeOffset.MinValue ? DateTimeOffset.Now : message.Mime.Date);
            return uid?.ToString() ?? "";
        }

        private void Connect()
        {
            client.Timeout = Timeout;
            if (!client.IsConnected)
            {
                SecureSocketOptions tls = SecurityOptions == SecurityOptions.SSLImplicit ? SecureSocketOptions.SslOnConnect
                    : SecurityOptions == SecurityOptions.SSLExplicit ? SecureSocketOptions.StartTls : SecureSocketOptions.Auto;
                try
                {
                    client.Connect(host, port, tls);
                }
                catch (Exception e) when (e is SocketException || e is TimeoutException || e is OperationCanceledException || (e is IOException && !(e is SslHandshakeException)))
                {
                    throw new TimeoutException("Could not connect to " + host + ":" + port + " in time: " + e.Message, e);
                }
            }
            if (!client.IsAuthenticated)
            {
                try
                {
                    client.Authenticate(user, password);
                }
                catch (MailKit.Security.AuthenticationException e)
                {
                    throw new InvalidCredentialException("Invalid Credentials: " + e.Message, e);
                }
            }
        }

        public void Dispose()
        {
            if (client.IsConnected)
            {
                try
                {
                    client.Disconnect(true);
                }
                catch (Exception)
                {
                }
            }
            client.Dispose();
        }
    }
}
