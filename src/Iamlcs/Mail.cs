using System;
using System.Net.Mail;
using System.Text;

namespace Iamlcs
{
    public class AmlSmtpclient
    {
        public int MailSent;
    }

    public class Mail
    {
        public Mail(AmlSmtpclient client, MailAddress to, string from, Encoding encoding, string subject, string html, string attachment)
        {
            throw new NotImplementedException();
        }
    }
}
