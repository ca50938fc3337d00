// Replacement of Limilabs Mail.dll (a commercial library no registry serves): the IMAP, POP3 and
// SMTP clients PrivaTix uses, handing the work to MailKit.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Limilabs.Mail;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Net.Pop3;
using MailKit.Net.Smtp;
using MailKit.Search;
using MailKit.Security;
using MimeKit;

namespace Limilabs.Client
{
    /// <summary>
    /// Any failure of a client: a refused login has the message "Authentication failed"; a
    /// connection that cannot be made carries the SocketException as InnerException.
    /// </summary>
    public class ServerException : Exception
    {
        public ServerException(string message) : base(message)
        {
        }

        public ServerException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class ServerCertificateValidateEventArgs : EventArgs
    {
        public ServerCertificateValidateEventArgs(X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            Certificate = certificate;
            Chain = chain;
            SslPolicyErrors = sslPolicyErrors;
        }

        public X509Certificate Certificate { get; private set; }

        public X509Chain Chain { get; private set; }

        public SslPolicyErrors SslPolicyErrors { get; private set; }

        /// <summary>
        /// The TLS connection goes on only if a handler sets this.
        /// </summary>
        public bool IsValid { get; set; }
    }

    /// <summary>
    /// What the three clients share: connecting plain, with SSL or with STARTTLS, logging in,
    /// closing, and turning every failure into a ServerException.
    /// </summary>
    public abstract class ClientBase<TService> : IDisposable where TService : MailService
    {
        private string host;
        private int port;

        protected ClientBase(TService service)
        {
            Service = service;
            Service.ServerCertificateValidationCallback = (sender, certificate, chain, errors) =>
            {
                var args = new ServerCertificateValidateEventArgs(certificate, chain, errors);
                var handler = ServerCertificateValidate;
                if (handler != null)
                {
                    handler(this, args);
                }
                // With no handler, or a handler that leaves IsValid false, every TLS connection is
                // refused, even one whose certificate has no policy errors. Limilabs Mail.dll
                // accepts such a certificate when no handler decides otherwise.
                return args.IsValid;
            };
        }

        public event EventHandler<ServerCertificateValidateEventArgs> ServerCertificateValidate;

        internal TService Service { get; private set; }

        public void Connect(string host, int port)
        {
            Open(host, port, SecureSocketOptions.None);
        }

        public void ConnectSSL(string host, int port)
        {
            Open(host, port, SecureSocketOptions.SslOnConnect);
        }

        /// <summary>
        /// Logs in with the best mechanism the server offers; skipped where it offers none.
        /// </summary>
        public void UseBestLogin(string user, string password)
        {
            Run(() =>
            {
                if (LoginOffered)
                {
                    Service.Authenticate(user, password);
                }
            });
        }

        public void Close()
        {
            Run(() => Service.Disconnect(true));
        }

        public void Dispose()
        {
            Service.Dispose();
        }

        protected virtual bool LoginOffered
        {
            get { return true; }
        }

        /// <summary>
        /// MailKit negotiates STARTTLS while it connects, so the plain connection is made again
        /// with it.
        /// </summary>
        protected void ReconnectWithStartTLS()
        {
            // Limilabs Mail.dll sends STARTTLS over the open connection. This stub connects anew
            // instead, so a login or a selected folder made before the call is lost.
            Run(() => Service.Disconnect(true));
            Open(host, port, SecureSocketOptions.StartTls);
        }

        protected static List<TExtension> Extensions<TExtension>(bool startTLS, TExtension extension)
        {
            return startTLS ? new List<TExtension> { extension } : new List<TExtension>();
        }

        internal void Run(Action action)
        {
            Run(() => { action(); return true; });
        }

        internal T Run<T>(Func<T> action)
        {
            try
            {
                return action();
            }
            catch (ServerException)
            {
                throw;
            }
            catch (AuthenticationException ex)
            {
                throw new ServerException("Authentication failed", ex);
            }
            catch (Exception ex)
            {
                throw new ServerException(ex.Message, ex);
            }
        }

        private void Open(string host, int port, SecureSocketOptions options)
        {
            this.host = host;
            this.port = port;
            Run(() => Service.Connect(host, port, options));
        }

        internal static byte[] ToEml(MimeMessage message)
        {
            using (var stream = new MemoryStream())
            {
                message.WriteTo(stream);
                return stream.ToArray();
            }
        }
    }
}

namespace Limilabs.Client.IMAP
{
    public enum ImapExtension
    {
        StartTLS
    }

    public class Flag
    {
        public static readonly Flag Unseen = new Flag(SearchQuery.NotSeen);

        private Flag(SearchQuery query)
        {
            Query = query;
        }

        internal SearchQuery Query { get; private set; }
    }

    public class Imap : ClientBase<ImapClient>
    {
        public Imap() : base(new ImapClient())
        {
        }

        public List<ImapExtension> SupportedExtensions()
        {
            return Extensions(Service.Capabilities.HasFlag(ImapCapabilities.StartTLS), ImapExtension.StartTLS);
        }

        public void StartTLS()
        {
            ReconnectWithStartTLS();
        }

        public void SelectInbox()
        {
            Run(() => Service.Inbox.Open(FolderAccess.ReadWrite));
        }

        public List<long> Search(Flag flag)
        {
            return Run(() => Service.Inbox.Search(flag.Query).Select(uid => (long)uid.Id).ToList());
        }

        /// <summary>
        /// The mail as .eml; it is marked as seen.
        /// </summary>
        public byte[] GetMessageByUID(long uid)
        {
            return Run(() =>
            {
                var id = new UniqueId((uint)uid);
                var eml = ToEml(Service.Inbox.GetMessage(id));
                Service.Inbox.AddFlags(id, MessageFlags.Seen, true);
                return eml;
            });
        }

        public void DeleteMessageByUID(long uid)
        {
            Run(() =>
            {
                var id = new UniqueId((uint)uid);
                Service.Inbox.AddFlags(id, MessageFlags.Deleted, true);
                Service.Inbox.Expunge(new[] { id });
            });
        }
    }
}

namespace Limilabs.Client.POP3
{
    public enum Pop3Extension
    {
        STLS
    }

    public class Pop3 : ClientBase<Pop3Client>
    {
        public Pop3() : base(new Pop3Client())
        {
        }

        public List<Pop3Extension> SupportedExtensions()
        {
            return Extensions(Service.Capabilities.HasFlag(Pop3Capabilities.StartTLS), Pop3Extension.STLS);
        }

        public void STLS()
        {
            ReconnectWithStartTLS();
        }

        /// <summary>
        /// The UIDs of the session, in the order of the message numbers; a deleted message keeps
        /// its number until the session ends.
        /// </summary>
        private IList<string> uids;

        public List<string> GetAll()
        {
            return Run(() => (uids = Service.GetMessageUids()).ToList());
        }

        public byte[] GetMessageByUID(string uid)
        {
            return Run(() => ToEml(Service.GetMessage(IndexOf(uid))));
        }

        /// <summary>
        /// The server deletes the mail when the connection is closed.
        /// </summary>
        public void DeleteMessageByUID(string uid)
        {
            Run(() => Service.DeleteMessage(IndexOf(uid)));
        }

        private int IndexOf(string uid)
        {
            int index = (uids ?? (uids = Service.GetMessageUids())).IndexOf(uid);
            if (index < 0)
            {
                throw new ServerException("No message has the UID " + uid);
            }
            return index;
        }
    }
}

namespace Limilabs.Client.SMTP
{
    public enum SmtpExtension
    {
        StartTLS
    }

    public class Smtp : ClientBase<SmtpClient>
    {
        public Smtp() : base(new SmtpClient())
        {
        }

        public TimeSpan SendTimeout
        {
            get { return TimeSpan.FromMilliseconds(Service.Timeout); }
            set { Service.Timeout = (int)value.TotalMilliseconds; }
        }

        public TimeSpan ReceiveTimeout
        {
            // Limilabs keeps separate send and receive timeouts. Here both read and write the
            // single MailKit Timeout, so setting either one changes the other.
            get { return SendTimeout; }
            set { SendTimeout = value; }
        }

        public List<SmtpExtension> SupportedExtensions()
        {
            return Extensions(Service.Capabilities.HasFlag(SmtpCapabilities.StartTLS), SmtpExtension.StartTLS);
        }

        public void StartTLS()
        {
            ReconnectWithStartTLS();
        }

        public void SendMessage(IMail mail)
        {
            Run(() => Service.Send(((Mail.Mail)mail).Message));
        }

        protected override bool LoginOffered
        {
            get { return Service.Capabilities.HasFlag(SmtpCapabilities.Authentication); }
        }
    }
}
