using System.Net;
using System.Net.Mail;
using System.Text;
using torriVan.Properties;

namespace Iamlcs
{
    /// <summary>Client SMTP sur le serveur, le port et le compte des paramètres ; MailSent compte les mails envoyés.</summary>
    public class AmlSmtpclient : SmtpClient
    {
        public int MailSent;

        public AmlSmtpclient() : base(Settings.Default.smtpServer, Settings.Default.smtpPort)
        {
            if (Settings.Default.smtpUser.Length > 0)
            {
                Credentials = new NetworkCredential(Settings.Default.smtpUser, Settings.Default.smtpPassword);
            }
        }
    }

    /// <summary>Construire un Mail l'envoie : HTML dans l'encodage donné, de l'expéditeur au destinataire ; une erreur lève une exception.</summary>
    public class Mail
    {
        // plainText : version texte brut (multipart/alternative, le HTML restant la version préférée), ou null pour le HTML seul.
        public Mail(AmlSmtpclient client, MailAddress to, string from, Encoding encoding, string subject, string html, string plainText)
        {
            using (MailMessage message = new MailMessage(new MailAddress(from), to))
            {
                message.Subject = subject;
                message.SubjectEncoding = encoding;
                message.BodyEncoding = encoding;
                if (plainText == null)
                {
                    message.Body = html;
                    message.IsBodyHtml = true;
                }
                else
                {
                    message.Body = plainText;
                    message.AlternateViews.Add(AlternateView.CreateAlternateViewFromString(html, encoding, "text/html"));
                }
                client.Send(message);
                client.MailSent++;
            }
        }
    }
}
