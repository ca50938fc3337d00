// Replacement of Limilabs Mail.dll (a commercial library no registry serves): the address types
// PrivaTix uses, handing the work to MimeKit.
using System.Collections.Generic;
using System.Linq;
using MimeKit;

namespace Limilabs.Mail.Headers
{
    /// <summary>
    /// An address of a header: a mailbox or a group of mailboxes.
    /// </summary>
    public abstract class MailAddress
    {
        public abstract IList<MailBox> GetMailboxes();

        internal abstract InternetAddress ToInternetAddress();

        internal static MailAddress From(InternetAddress address)
        {
            var group = address as GroupAddress;
            if (group != null)
            {
                return new MailGroup(group);
            }
            var mailbox = (MailboxAddress)address;
            return new MailBox(mailbox.Address, mailbox.Name);
        }
    }

    public class MailBox : MailAddress
    {
        public MailBox(string address) : this(address, string.Empty)
        {
        }

        public MailBox(string address, string name)
        {
            Address = address;
            Name = name ?? string.Empty;
        }

        public string Address { get; private set; }

        public string Name { get; private set; }

        public override IList<MailBox> GetMailboxes()
        {
            return new List<MailBox> { this };
        }

        internal override InternetAddress ToInternetAddress()
        {
            return new MailboxAddress(Name, Address);
        }

        public override string ToString()
        {
            return "Name='" + Name + "' Address='" + Address + "'";
        }
    }

    internal class MailGroup : MailAddress
    {
        private readonly GroupAddress group;

        public MailGroup(GroupAddress group)
        {
            this.group = group;
        }

        public override IList<MailBox> GetMailboxes()
        {
            return group.Members.Mailboxes.Select(m => new MailBox(m.Address, m.Name)).ToList();
        }

        internal override InternetAddress ToInternetAddress()
        {
            return group;
        }

        public override string ToString()
        {
            return string.Join(" ", GetMailboxes());
        }
    }
}
