/*
 * Tests Mail and AmlSmtpclient against a one-connection SMTP responder on the loopback interface.
 * Each test starts a SmtpResponder and points a client at its port. Constructing Mail sends the
 * message: by the time the constructor returns, the test can check MailSent and the commands and
 * data the responder recorded. Only the reply to RCPT TO varies between tests. This lets the last
 * test show that a refused recipient raises SmtpException and leaves MailSent at zero.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Iamlcs;
using Xunit;

namespace torriVan.Tests
{
    public class MailTests
    {
        // Répondeur SMTP minimal sur la boucle locale (port libre) : note les commandes et les données reçues,
        // répond rcptReply à RCPT TO.
        class SmtpResponder
        {
            /// <summary>
            /// Port 0 lets the system choose a free port. Client reads the actual port back from
            /// LocalEndpoint once Start has run.
            /// </summary>
            public TcpListener Listener = new TcpListener(IPAddress.Loopback, 0);
            public List<string> Commands = new List<string>();
            public string Data = "";

            public SmtpResponder(string rcptReply)
            {
                Listener.Start();
                // Serves one connection on a background task. It greets with 220, records every
                // line before QUIT, and answers 250 to everything except RCPT TO, which gets
                // rcptReply.
                Task.Run(() =>
                {
                    using (TcpClient tcp = Listener.AcceptTcpClient())
                    {
                        StreamReader reader = new StreamReader(tcp.GetStream(), Encoding.ASCII);
                        StreamWriter writer = new StreamWriter(tcp.GetStream(), Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
                        writer.WriteLine("220 localhost");
                        string line;
                        // ReadLine returns null when the client closes the connection, which also
                        // ends the loop.
                        while ((line = reader.ReadLine()) != null && line != "QUIT")
                        {
                            Commands.Add(line);
                            if (line == "DATA")
                            {
                                writer.WriteLine("354 go");
                                StringBuilder data = new StringBuilder();
                                // After the 354 reply, every line up to the lone dot belongs to
                                // the message. Each line is stored with CRLF again, so Data keeps
                                // the line breaks as they were sent.
                                while ((line = reader.ReadLine()) != ".")
                                {
                                    data.Append(line).Append("\r\n");
                                }
                                Data = data.ToString();
                            }
                            // After a DATA block, line holds the final ".", so the end of the
                            // message is acknowledged with 250.
                            writer.WriteLine(line.StartsWith("RCPT TO") ? rcptReply : "250 ok");
                        }
                        writer.WriteLine("221 bye");
                    }
                });
            }

            public AmlSmtpclient Client()
            {
                return new AmlSmtpclient { Host = "127.0.0.1", Port = ((IPEndPoint)Listener.LocalEndpoint).Port };
            }
        }

        [Fact]
        public void Mail_sends_the_html_in_its_encoding_to_the_recipient_and_is_counted()
        {
            SmtpResponder responder = new SmtpResponder("250 ok");
            AmlSmtpclient client = responder.Client();

            // The null plain-text argument gives a single HTML part, which this test expects to be
            // base64 in the chosen encoding.
            new Mail(client, new MailAddress("lecteur@example.org"), "newsletter@aml.example", Encoding.UTF8, "Newsletter #12", "<p>Édito d'été</p>", null);

            Assert.Equal(1, client.MailSent);
            Assert.Contains("MAIL FROM:<newsletter@aml.example>", responder.Commands);
            Assert.Contains("RCPT TO:<lecteur@example.org>", responder.Commands);
            Assert.Contains("Subject: Newsletter #12\r\n", responder.Data);
            Assert.Contains("Content-Type: text/html; charset=utf-8\r\nContent-Transfer-Encoding: base64\r\n", responder.Data);
            // The body starts at the first blank line after the headers. Convert.FromBase64String
            // ignores the leading CRLF and the encoded line breaks.
            string body = responder.Data.Substring(responder.Data.IndexOf("\r\n\r\n"));
            Assert.Equal("<p>Édito d'été</p>", Encoding.UTF8.GetString(Convert.FromBase64String(body)));
            responder.Listener.Stop();
        }

        [Fact]
        public void Mail_with_a_plain_text_puts_it_before_the_html_alternative()
        {
            SmtpResponder responder = new SmtpResponder("250 ok");

            new Mail(responder.Client(), new MailAddress("lecteur@example.org"), "newsletter@aml.example", Encoding.UTF8, "Newsletter #12", "<p>Édito</p>", "Édito");

            Assert.Contains("multipart/alternative", responder.Data);
            // The text/plain header must fall between the multipart/alternative header and the
            // text/html part, so the plain part comes first.
            Assert.InRange(responder.Data.IndexOf("text/plain"), responder.Data.IndexOf("multipart/alternative"), responder.Data.IndexOf("text/html"));
            responder.Listener.Stop();
        }

        [Fact]
        public void Mail_to_a_refused_recipient_throws_and_is_not_counted()
        {
            SmtpResponder responder = new SmtpResponder("550 5.1.1 destinataire inconnu");
            AmlSmtpclient client = responder.Client();

            // The 550 reply to RCPT TO must surface as an SmtpException, and the failed send is
            // not counted.
            Assert.ThrowsAny<SmtpException>(() => new Mail(client, new MailAddress("inconnu@example.org"), "newsletter@aml.example", Encoding.UTF8, "Newsletter #12", "<p>x</p>", null));
            Assert.Equal(0, client.MailSent);
            responder.Listener.Stop();
        }
    }
}
