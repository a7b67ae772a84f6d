// Stand-in for the servers torriVan needs and cannot have here: the MailManagement service
// (http://localhost:8088/MailManagement, see MailManagement.cs) and the AlphaII web site (http://localhost:8089/):
// newsletter pages, list of mails and record previews read from the AlphaII database (connection string AlphaII of
// App.config, the program's database), and the synchronisation listener. Plain pages.
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.ServiceModel;
using System.Text;
using Iamlcs;
using torriVan.ServiceReference1;

namespace AmlServer
{
    public static class Program
    {
        public static void Main()
        {
            // HostNameComparisonMode.Exact : le service n'écoute que sous le nom localhost
            ServiceHost host = new ServiceHost(new MailManagement());
            host.AddServiceEndpoint(typeof(IMailManagement), new BasicHttpBinding { HostNameComparisonMode = HostNameComparisonMode.Exact },
                "http://localhost:8088/MailManagement");
            host.Open();
            Console.WriteLine("MailManagement : http://localhost:8088/MailManagement");

            HttpListener site = new HttpListener();
            site.Prefixes.Add("http://localhost:8089/");
            site.Start();
            Console.WriteLine("Site AlphaII : http://localhost:8089/");
            while (true)
            {
                HttpListenerContext context = site.GetContext();
                Console.WriteLine("Site " + context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath);
                string[] path = context.Request.Url.AbsolutePath.Trim('/').Split('/');
                string contentType = "text/html; charset=utf-8";
                string page = null;
                int id, db;
                try
                {
                    if (path.Length == 3 && path[0] == "newsletters" && path[2] == "mail" && int.TryParse(path[1], out id))
                    {
                        page = NewsletterPage(id);
                    }
                    else if (path.Length == 1 && path[0] == "mails")
                    {
                        page = MailsPage();
                    }
                    else if (path.Length == 3 && path[0] == "records" && int.TryParse(path[1], out db) && int.TryParse(path[2], out id))
                    {
                        page = RecordPage(db, id);
                    }
                    else if (path.Length == 2 && path[0] == "api" && path[1] == "synchrolistener.aspx" && context.Request.HttpMethod == "POST")
                    {
                        // les champs password, userID, forcesync, equation de formNewsLetter.sendtosite_Click ; rien n'est exécuté
                        string form = new StreamReader(context.Request.InputStream).ReadToEnd();
                        Console.WriteLine(WebUtility.UrlDecode(form));
                        contentType = "text/xml; charset=utf-8";
                        page = form.Contains("userID=") && form.Contains("equation=")
                            ? "<response><status>ok</status></response>"
                            : "<response><status>error</status><error>Paramètres manquants (userID, equation).</error></response>";
                    }
                }
                catch (SqlException ex)
                {
                    context.Response.StatusCode = 500;
                    page = Html("Erreur", "<p>Erreur de la base AlphaII : " + WebUtility.HtmlEncode(ex.Message) + "</p>");
                }
                if (page == null)
                {
                    context.Response.StatusCode = 404;
                    page = Html("Introuvable", "<p>Page introuvable : " + WebUtility.HtmlEncode(context.Request.Url.AbsolutePath) + "</p>");
                }
                byte[] bytes = Encoding.UTF8.GetBytes(page);
                context.Response.ContentType = contentType;
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        /// <summary>Les lignes d'une instruction sur la base AlphaII, par la classe SQL du programme (les erreurs remontent).</summary>
        public static DataTable Query(string statement)
        {
            return new SQL("AlphaII", false) { CommandText = statement }.GetDataTable();
        }

        /// <summary>Une newsletter : son édito, puis le titre et le texte des actualités qu'elle porte (ActusIDnwLtrToSend) ; null si elle n'existe pas.</summary>
        static string NewsletterPage(int id)
        {
            DataTable newsletter = Query("select nwLtrEdito from nwLtr where nwLtrID=" + id);
            if (newsletter.Rows.Count == 0)
            {
                return null;
            }
            StringBuilder body = new StringBuilder(Paragraph(newsletter.Rows[0]["nwLtrEdito"].ToString()));
            foreach (DataRow actu in Query("select acTusTitre, acTusBref from acTus where ActusIDnwLtrToSend=" + id
                + " order by acTusAnnee desc, acTusMois desc, acTusJour desc, acTusID desc").Rows)
            {
                body.Append("<h2>" + WebUtility.HtmlEncode(actu["acTusTitre"].ToString()) + "</h2>" + Paragraph(actu["acTusBref"].ToString()));
            }
            return Html("Newsletter #" + id, body.ToString());
        }

        /// <summary>La liste des newsletters (lignes de nwLtr), la plus récente d'abord, avec leur date d'envoi.</summary>
        static string MailsPage()
        {
            StringBuilder body = new StringBuilder();
            foreach (DataRow newsletter in Query("select nwLtrID, nwLtrYear, nwLtrMonth, nwLtrDay from nwLtr order by nwLtrID desc").Rows)
            {
                string sent = newsletter["nwLtrYear"] == DBNull.Value ? "en préparation"
                    : "envoyée le " + newsletter["nwLtrDay"] + "/" + newsletter["nwLtrMonth"] + "/" + newsletter["nwLtrYear"];
                body.Append("<p><a href=\"/newsletters/" + newsletter["nwLtrID"] + "/mail\">Newsletter #" + newsletter["nwLtrID"] + "</a> ("
                    + WebUtility.HtmlEncode(sent) + ")</p>");
            }
            return Html("Newsletters", body.ToString());
        }

        /// <summary>Une fiche : les champs de sa ligne dans la table centrale de sa base (dbTable, dbTableFinalField=1) ; null si elle n'existe pas.</summary>
        static string RecordPage(int db, int id)
        {
            DataTable central = Query("select dbTableName from dbTable where dbTableDb=" + db + " and dbTableFinalField=1");
            if (central.Rows.Count == 0)
            {
                return null;
            }
            string table = central.Rows[0]["dbTableName"].ToString();
            DataTable record = Query("select * from " + table + " where " + table + "ID=" + id);
            if (record.Rows.Count == 0)
            {
                return null;
            }
            StringBuilder body = new StringBuilder("<table>");
            foreach (DataColumn column in record.Columns)
            {
                body.Append("<tr><th>" + WebUtility.HtmlEncode(column.ColumnName) + "</th><td>" + WebUtility.HtmlEncode(record.Rows[0][column].ToString()) + "</td></tr>");
            }
            return Html("Fiche " + id + " (" + table + ")", body.Append("</table>").ToString());
        }

        /// <summary>Un texte en paragraphe, ses retours à la ligne gardés.</summary>
        static string Paragraph(string text)
        {
            return "<p>" + WebUtility.HtmlEncode(text).Replace("\r\n", "\n").Replace("\n", "<br>") + "</p>";
        }

        static string Html(string title, string body)
        {
            return "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + WebUtility.HtmlEncode(title) + "</title></head><body><h1>"
                + WebUtility.HtmlEncode(title) + "</h1>" + body + "</body></html>";
        }
    }
}
