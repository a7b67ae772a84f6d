/*
 * Lets a user pick a registered person, see that person's loans and add new ones by cote. Users
 * and loans come from the MailManagementClient service, while cotes are searched directly in the
 * sdDpt table through the SQL helper. Picking a user fills UserName and UserEmail, which gate
 * loading and adding loans. AddLoan(string) asks for confirmation and stores the cotes in
 * LoanCotes. The parameterless AddLoan then sends them and reloads the loan list.
 */
using torriVan.ServiceReference1;
using Iamlcs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace torriVan
{
    /// <summary>
    /// Logique d'interaction pour formSDL.xaml
    /// </summary>
    public partial class formSDL : Window
    {
        public string UserEmail = "";
        public string UserName = "";
        /// <summary>
        /// Pending cote list in the "('a'),('b')" form built by the handlers below; it is set only
        /// after confirmation and cleared once the service answers "ok".
        /// </summary>
        public string LoanCotes = "";
        /// <summary>
        /// One-item placeholder list bound to a ListView while a service call is pending, so the
        /// view shows a loading line instead of stale entries.
        /// </summary>
        public List<string> FalseStringsForLoading = new List<string>();

        public MailManagementClient client = new MailManagementClient();

        public formSDL()
        {
            InitializeComponent();
            FalseStringsForLoading.Add("chargement...");
            // Date caption built by the GetFullTextDate extension from today's day, month and year
            // passed as strings.
            RegistryDateLabel.Content = "du " + System.DateTime.Now.Day.ToString().GetFullTextDate(System.DateTime.Now.Month.ToString(), System.DateTime.Now.Year.ToString(), ExtensionsMethods.SituationDate.Normal);
            // Started without awaiting; GetUsers catches its own exceptions and reports them in a
            // message box.
            _ = GetUsers();
        }

        public async System.Threading.Tasks.Task GetUsers()
        {
            try
            {
                UsersListView.ItemsSource = FalseStringsForLoading;
                // Asks the service for the entries of the "torriVan" registry; each returned
                // string has the "Name (email)" shape that the selection handler parses.
                string[] users = await client.DoOperationsAsync("Get", "Registry", "torriVan");
                UsersListView.ItemsSource = users.ToList();
                UsersListView.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                _ = MessageBox.Show("Erreur " + ex.Message);
            }
        }

        private async void UsersListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (UsersListView.SelectedItem != null)
            {
                LoansListView.ItemsSource = FalseStringsForLoading;
                string SelectedUser = UsersListView.SelectedItem.ToString();
                try
                {
                    // Splits "Name (email)" at '(': for "A B (x)" the name becomes "A B" and the
                    // email "x". A string with no '(' makes userparts[1] throw, and the catch
                    // below reports it.
                    string[] userparts = SelectedUser.Split(new char[] { '(' });
                    UserName = userparts[0].Trim();
                    UserEmail = userparts[1].Replace(")", "").Trim();
                    UserNameLabel.Content = "pour " + UserName;
                    // Awaited so that service errors from GetLoans also land in this catch.
                    await GetLoans();
                }
                catch (Exception ex)
                {
                    _ = MessageBox.Show("Erreur " + ex.Message);
                }
            }
        }

        public async System.Threading.Tasks.Task GetLoans()
        {
            // Without a selected email nothing is requested and the list keeps its current items.
            if (UserEmail.Length > 0)
            {
                string[] loans = await client.DoOperationsAsync("Get", "Loan", UserEmail);
                LoansListView.ItemsSource = loans.ToList();
            }
        }

        private void SearchCoteButton_Click(object sender, RoutedEventArgs e)
        {
            if (SearchedCoteTextBox.Text.Length > 0)
            {
                SQL sql = new SQL("AlphaII", false);
                // Lists every sdDpt row whose sdDptCote starts with the typed text, plus one
                // author name taken from spNom through xdRsp, the first one by xdRspIDppFct.
                // Doubling single quotes keeps the text inside the SQL literal, but '%' or '_'
                // typed by the user still act as LIKE wildcards.
                sql.CommandText = "select sdDptCote,sdDptTitre,\r\n                (select top(1) ltrim(spNom.spNomPrenoms + ' ' + spNomNomFamille) from spNom\r\n                inner join xdRsp on spNomID=xdRspIDspNom and xdRspIDsdDpt=sdDptID\r\n                order by xdRspIDppFct) as auteur,\r\n                sdDptSource from sdDpt\r\n                where sdDptCote like '" + SearchedCoteTextBox.Text.Replace("'", "''") + "%' order by sdDptCote";
                // Bound as a DataView, so the selected items read by the right-click handler are
                // DataRowView objects.
                CotesListView.ItemsSource = sql.GetDataTable().DefaultView;
            }
        }

        private void UpdateUsersListButton_Click(object sender, RoutedEventArgs e)
        {
            _ = GetUsers();
        }

        private void AddManualCoteButton_Click(object sender, RoutedEventArgs e)
        {
            if (SearchedCoteTextBox.Text.Length > 0)
            {
                // Wraps the typed cote in the same "('cote')" form the right-click handler
                // produces, so AddLoan always receives one format.
                AddLoan("('" + SearchedCoteTextBox.Text.Replace("'", "''") + "')");
            }
        }

        private void AddLoan(string cotes)
        {
            // Nothing happens until a user has been picked in the list.
            if (UserName.Length > 0)
            {
                MessageBoxResult result = MessageBox.Show(cotes + " à ajouter aux prêts de " + UserName + ". Confirmer ?", "torriVan", MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.OK)
                {
                    LoanCotes = cotes;
                    _ = AddLoan();
                }
            }
        }

        public async System.Threading.Tasks.Task AddLoan()
        {
            if (UserEmail.Length > 0 && LoanCotes.Length > 0)
            {
                // Sends "email$cotes" as one string. The reply's first element is "ok" on success;
                // any other value is shown as is.
                string[] addloan = await client.DoOperationsAsync("Add", "Loan", UserEmail + "$" + LoanCotes);
                if (addloan[0] == "ok")
                {
                    _ = GetLoans();
                    // Clearing makes a later parameterless AddLoan call do nothing until new cotes
                    // are confirmed.
                    LoanCotes = "";
                }
                else
                {
                    MessageBox.Show(addloan[0]);
                }

            }
        }

        private void CotesListView_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (CotesListView.SelectedItems.Count > 0)
            {
                StringBuilder sb = new StringBuilder("");

                for (int i = 0; i < CotesListView.SelectedItems.Count; i++)
                {
                    DataRowView view = (DataRowView)CotesListView.SelectedItems[i];
                    // Each selected row becomes "('cote')" with its quotes doubled, and rows are
                    // joined by commas: selecting A and B gives "('A'),('B')".
                    sb.Append("('" + view["sdDptCote"].ToString().Replace("'", "''") + "')");
                    if (i < CotesListView.SelectedItems.Count - 1)
                    {
                        sb.Append(",");
                    }
                }

                AddLoan(sb.ToString());
            }

        }

        private void AllUsersFormButton_Click(object sender, RoutedEventArgs e)
        {
            // Each click opens a separate history window.
            formSDLHist formHist = new formSDLHist();
            formHist.Show();
        }
    }
}
