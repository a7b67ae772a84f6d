// Stand-in for the servers torriVan needs and cannot have here: the MailManagement service
// (http://localhost:8088/MailManagement, see MailManagement.cs) and the AlphaII web site (http://localhost:8089/):
// newsletter pages, list of mails, record previews and the synchronisation listener. Plain pages, no database.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Text;
using System.Xml.Linq;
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
                string page;
                if (path.Length == 3 && path[0] == "newsletters" && path[2] == "mail")
                {
                    page = Html("Newsletter #" + path[1], "<p>Newsletter n°" + path[1] + " des Archives (page du site de remplacement).</p>");
                }
                else if (path.Length == 1 && path[0] == "mails")
                {
                    int last = int.Parse(XDocument.Load(MailManagement.DataFile).Root.Element("Newsletter").Attribute("Last").Value);
                    page = Html("Newsletters", string.Concat(Enumerable.Range(1, last).Reverse().Select(id => "<p><a href=\"/newsletters/" + id + "/mail\">Newsletter #" + id + "</a></p>")));
                }
                else if (path.Length == 3 && path[0] == "records")
                {
                    page = Html("Fiche " + path[2], "<p>Fiche n°" + path[2] + " de la base " + path[1] + " (page du site de remplacement).</p>");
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
                else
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

        static string Html(string title, string body)
        {
            return "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + WebUtility.HtmlEncode(title) + "</title></head><body><h1>"
                + WebUtility.HtmlEncode(title) + "</h1>" + body + "</body></html>";
        }
    }
}
