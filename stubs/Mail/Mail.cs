// Replacement of Limilabs Mail.dll (a commercial library no registry serves): reading, writing,
// building and replying to mails, handing the work to MimeKit.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Limilabs.Mail.Headers;
using Limilabs.Mail.MIME;
using MimeKit;
using MimeKit.Utils;

namespace Limilabs.Mail
{
    public interface IMail
    {
        string MessageID { get; }
        string Subject { get; }
        MailBox Sender { get; }
        IList<MailBox> From { get; }
        IList<MailAddress> To { get; }
        IList<MailAddress> Cc { get; }
        IList<MailAddress> Bcc { get; }
        DateTime? Date { get; set; }
        bool IsHtml { get; }
        string Html { get; }
        string Text { get; }
        MimeText HtmlData { get; }

        /// <summary>
        /// Every part that is not the text or HTML body, inline pictures included.
        /// </summary>
        IList<MimeData> Attachments { get; }

        void Save(string path);
        ReplyBuilder Reply();
    }

    internal class Mail : IMail
    {
        internal Mail(MimeMessage message)
        {
            Message = message;
        }

        internal MimeMessage Message { get; private set; }

        public string MessageID { get { return Message.MessageId; } }

        public string Subject { get { return Message.Subject; } }

        public MailBox Sender
        {
            get
            {
                var sender = Message.Sender ?? Message.From.Mailboxes.FirstOrDefault();
                return sender == null ? null : new MailBox(sender.Address, sender.Name);
            }
        }

        public IList<MailBox> From { get { return Message.From.Mailboxes.Select(m => new MailBox(m.Address, m.Name)).ToList(); } }

        public IList<MailAddress> To { get { return Addresses(Message.To); } }

        public IList<MailAddress> Cc { get { return Addresses(Message.Cc); } }

        public IList<MailAddress> Bcc { get { return Addresses(Message.Bcc); } }

        public DateTime? Date
        {
            get { return Message.Headers.Contains(HeaderId.Date) ? Message.Date.LocalDateTime : (DateTime?)null; }
            set
            {
                if (value.HasValue)
                {
                    Message.Date = new DateTimeOffset(value.Value);
                }
                else
                {
                    Message.Headers.Remove(HeaderId.Date);
                }
            }
        }

        public bool IsHtml { get { return Message.HtmlBody != null; } }

        public string Html { get { return Message.HtmlBody; } }

        public string Text { get { return Message.TextBody; } }

        public MimeText HtmlData
        {
            get
            {
                var part = Message.BodyParts.OfType<TextPart>().FirstOrDefault(p => p.IsHtml && !p.IsAttachment);
                return part == null ? null : new MimeText(part);
            }
        }

        public IList<MimeData> Attachments
        {
            get
            {
                return Message.BodyParts.OfType<MimePart>()
                    .Where(p => !(p is TextPart && !p.IsAttachment && (((TextPart)p).IsHtml || ((TextPart)p).IsPlain)))
                    .Select(p => new MimeData(p)).ToList();
            }
        }

        public void Save(string path)
        {
            Message.WriteTo(path);
        }

        public ReplyBuilder Reply()
        {
            return new ReplyBuilder(this);
        }

        private static IList<MailAddress> Addresses(InternetAddressList list)
        {
            return list.Select(MailAddress.From).ToList();
        }
    }

    public class MailBuilder
    {
        private readonly List<MimePart> attachments = new List<MimePart>();

        public MailBuilder()
        {
            To = new List<MailAddress>();
            From = new List<MailBox>();
        }

        public IList<MailAddress> To { get; private set; }

        public IList<MailBox> From { get; private set; }

        public string Subject { get; set; }

        public string Html { get; set; }

        public MimeData AddAttachment(string path)
        {
            var part = (MimePart)new BodyBuilder().Attachments.Add(path);
            attachments.Add(part);
            return new MimeData(part);
        }

        internal void AddAttachment(MimeData data)
        {
            attachments.Add(data.Part);
        }

        public IMail Create()
        {
            var message = new MimeMessage();
            message.MessageId = MimeUtils.GenerateMessageId();
            message.Date = DateTimeOffset.Now;
            message.From.AddRange(From.Select(m => m.ToInternetAddress()));
            message.To.AddRange(To.Select(a => a.ToInternetAddress()));
            message.Subject = Subject ?? string.Empty;

            // Only an HTML part is written, so a built mail has no plain-text body and its Text is
            // null; Mail.dll derives a text version from the HTML.
            var body = new BodyBuilder { HtmlBody = Html };
            foreach (var part in attachments)
            {
                body.Attachments.Add(part);
            }
            message.Body = body.ToMessageBody();
            return new Mail(message);
        }

        public IMail CreateFromEml(byte[] eml)
        {
            using (var stream = new MemoryStream(eml))
            {
                return new Mail(MimeMessage.Load(stream));
            }
        }

        public IMail CreateFromEmlFile(string path)
        {
            return new Mail(MimeMessage.Load(path));
        }
    }

    /// <summary>
    /// Builds the reply of a mail from templates; [Html] (the reply's own text, empty here),
    /// [QuoteHtml], [Original.Subject], [Original.Date] and [Original.Sender.Name] are filled in.
    /// </summary>
    public class ReplyBuilder
    {
        private readonly IMail original;

        internal ReplyBuilder(IMail original)
        {
            this.original = original;
        }

        public bool IncludeAttachments { get; set; }

        public string HtmlReplyTemplate { get; set; }

        public string SubjectReplyTemplate { get; set; }

        /// <summary>
        /// A mail without an HTML part gets a reply without one.
        /// </summary>
        public MailBuilder Reply(MailBox sender)
        {
            var builder = new MailBuilder();
            builder.From.Add(sender);
            var replyTo = ((Mail)original).Message.ReplyTo;
            foreach (var address in replyTo.Count > 0 ? replyTo.Select(MailAddress.From).ToList() : original.From.Cast<MailAddress>().ToList())
            {
                builder.To.Add(address);
            }
            // A subject that already begins with the template's prefix (e.g. "AW: ") is kept as it is.
            string prefix = SubjectReplyTemplate.Split(new[] { "[Original.Subject]" }, StringSplitOptions.None)[0];
            builder.Subject = prefix.Length > 0 && (original.Subject ?? string.Empty).StartsWith(prefix) ? original.Subject : Fill(SubjectReplyTemplate);
            if (original.IsHtml)
            {
                Match body = Regex.Match(original.Html, @"<body[^>]*>(.*)</body>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                string quote = "<blockquote>" + (body.Success ? body.Groups[1].Value : original.Html) + "</blockquote>";
                builder.Html = Fill(HtmlReplyTemplate).Replace("[QuoteHtml]", quote);
            }
            if (IncludeAttachments)
            {
                foreach (var attachment in original.Attachments)
                {
                    builder.AddAttachment(attachment);
                }
            }
            return builder;
        }

        private string Fill(string template)
        {
            var sender = original.Sender;
            return template.Replace("[Html]", string.Empty)
                .Replace("[Original.Subject]", original.Subject)
                .Replace("[Original.Date]", original.Date.HasValue ? original.Date.Value.ToString() : string.Empty)
                .Replace("[Original.Sender.Name]", sender == null ? string.Empty : (sender.Name != string.Empty ? sender.Name : sender.Address));
        }
    }
}
