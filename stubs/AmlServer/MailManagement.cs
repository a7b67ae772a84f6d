// Stand-in for the MailManagement SOAP service (IMailManagement.DoOperations): the newsletter in preparation from the
// AlphaII database (App.config), readers of the registry and loans from AmlServer.xml, kept in the program's folder.
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using torriVan.ServiceReference1;

namespace AmlServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    public class MailManagement : IMailManagement
    {
        public static string DataFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AmlServer.xml");
        XDocument data = XDocument.Load(DataFile);

        public Task<string[]> DoOperationsAsync(string Operation, string Member, string SearchedText)
        {
            return Task.FromResult(DoOperations(Operation, Member, SearchedText));
        }

        public string[] DoOperations(string Operation, string Member, string SearchedText)
        {
            Console.WriteLine("MailManagement " + Operation + " " + Member + " " + SearchedText);
            string[] answer;
            switch (Operation + " " + Member)
            {
                // la newsletter en préparation : la ligne de nwLtr sans date
                case "Get Newsletter":
                    DataTable preparation = Program.Query("select top(1) nwLtrID from nwLtr where nwLtrYear is null order by nwLtrID");
                    return new[] { preparation.Rows.Count > 0 ? preparation.Rows[0]["nwLtrID"].ToString() : "" };
                // Get : les lecteurs du registre (le stand-in n'a pas de registre du jour : tous) ; "Nom (email)"
                case "Get Registry":
                    return Readers(r => true);
                case "GetAll Registry":
                    return Readers(r => (r.Attribute("Name").Value + " " + r.Attribute("Email").Value).IndexOf(SearchedText, StringComparison.OrdinalIgnoreCase) >= 0);
                case "GetByLoan Registry":
                    return Readers(r => Loans().Any(l => l.Attribute("Cote").Value == SearchedText && l.Attribute("Email").Value == r.Attribute("Email").Value));
                // Get : les cotes prêtées aujourd'hui au lecteur ; GetAll (email) et GetByCote (début de cote) : "cote$année"
                case "Get Loan":
                    return Loans().Where(l => l.Attribute("Email").Value == SearchedText && l.Attribute("Date").Value == DateTime.Today.ToString("yyyy-MM-dd"))
                        .Select(l => l.Attribute("Cote").Value).ToArray();
                case "GetAll Loan":
                    return YearLoans(l => l.Attribute("Email").Value == SearchedText);
                case "GetByCote Loan":
                    return YearLoans(l => l.Attribute("Cote").Value.StartsWith(SearchedText, StringComparison.OrdinalIgnoreCase));
                // Add "email$('cote'),('cote')" (apostrophe d'une cote doublée), Remove "email$cote" : "ok" ou le texte de l'erreur
                case "Add Loan":
                    string[] add = SearchedText.Split(new[] { '$' }, 2);
                    if (!data.Root.Elements("Reader").Any(r => r.Attribute("Email").Value == add[0]))
                    {
                        return new[] { "Lecteur inconnu : " + add[0] };
                    }
                    foreach (Match cote in Regex.Matches(add[1], @"\('((?:[^']|'')*)'\)"))
                    {
                        data.Root.Add(new XElement("Loan", new XAttribute("Email", add[0]), new XAttribute("Cote", cote.Groups[1].Value.Replace("''", "'")),
                            new XAttribute("Date", DateTime.Today.ToString("yyyy-MM-dd"))));
                    }
                    answer = new[] { "ok" };
                    break;
                case "Remove Loan":
                    string[] remove = SearchedText.Split(new[] { '$' }, 2);
                    XElement loan = Loans().LastOrDefault(l => l.Attribute("Email").Value == remove[0] && l.Attribute("Cote").Value == remove[1]);
                    if (loan == null)
                    {
                        return new[] { "Prêt introuvable : " + SearchedText };
                    }
                    loan.Remove();
                    answer = new[] { "ok" };
                    break;
                default:
                    return new[] { "Opération inconnue : " + Operation + " " + Member };
            }
            data.Save(DataFile);
            return answer;
        }

        System.Collections.Generic.IEnumerable<XElement> Loans()
        {
            return data.Root.Elements("Loan");
        }

        string[] Readers(Func<XElement, bool> filter)
        {
            return data.Root.Elements("Reader").Where(filter).Select(r => r.Attribute("Name").Value + " (" + r.Attribute("Email").Value + ")").ToArray();
        }

        string[] YearLoans(Func<XElement, bool> filter)
        {
            return Loans().Where(filter).Select(l => l.Attribute("Cote").Value + "$" + l.Attribute("Date").Value.Substring(0, 4)).ToArray();
        }
    }
}
