/*
 * Browses loan history across users: a text search lists matching users, picking one shows that
 * user's loans, and a cote search shows loans by cote. Loans come back from MailManagementClient
 * as "cote$year" strings and are grouped into one tab per year, each tab holding a generated
 * ListView. Selecting a cote in a tab lists the users tied to that loan. A right-click removes the
 * cote from the loans of SelectedEmail after confirmation. SelectedEmail is set only by picking a
 * user and is cleared by both searches, so removal needs a user picked since the last search.
 */
using torriVan.ServiceReference1;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace torriVan
{
    /// <summary>
    /// Logique d'interaction pour formSDLHist.xaml
    /// </summary>
    public partial class formSDLHist : Window
    {
        /// <summary>
        /// Email of the user whose loans were last loaded; RemoveLoan does nothing while it is
        /// empty.
        /// </summary>
        public string SelectedEmail = "";
        public MailManagementClient client = new MailManagementClient();
        public List<string> FalseStringsForLoading = new List<string>();

        public formSDLHist()
        {
            InitializeComponent();
            FalseStringsForLoading.Add("chargement...");
        }

        private void UserSearchButton_Click(object sender, RoutedEventArgs e)
        {
            // Cleared first so a right-click cannot remove loans for the previously picked user
            // while the list is replaced.
            SelectedEmail = "";
            // Not awaited and not inside a try. An empty search text returns without any service
            // call.
            _ = GetUsers("GetAll", UserSearchText.Text);
        }

        private async void UsersListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (UsersListView.SelectedItem != null)
            {

                string SelectedUser = UsersListView.SelectedItem.ToString();
                try
                {
                    string[] userparts = SelectedUser.Split(new char[] { '(' });
                    // Takes the text between '(' and ')' of "Name (email)". An entry without '('
                    // throws, and the catch below reports it.
                    SelectedEmail = userparts[1].Replace(")", "").Trim();
                    await GetLoans("GetAll", SelectedEmail);
                }
                catch (System.Exception ex)
                {
                    _ = MessageBox.Show("Erreur " + ex.Message);
                }
            }
        }

        private async void LoansSearchButton_Click(object sender, RoutedEventArgs e)
        {
            if (LoansSearchText.Text.Length > 0)
            {
                try
                {
                    // Loans found by cote belong to no single user, so removal stays disabled
                    // until a user is picked again.
                    SelectedEmail = "";
                    await GetLoans("GetByCote", LoansSearchText.Text);
                }
                catch (System.Exception ex)
                {
                    _ = MessageBox.Show("Erreur " + ex.Message);
                }
            }
        }

        public async System.Threading.Tasks.Task GetLoans(string Operation, string Criterion)
        {
            if (Criterion.Length > 0)
            {
                // Old tabs are dropped before the call, so the control stays empty while the
                // service answers.
                LoansTabControl.Items.Clear();
                string[] loans = await client.DoOperationsAsync(Operation, "Loan", Criterion);
                Dictionary<int, List<string>> LoansbyYear = new Dictionary<int, List<string>>();
                foreach (string loan in loans)
                {
                    string[] loanparts = loan.Split(new char[] { '$' });
                    string cote = loanparts[0];
                    // For ["X$2020", "Y$2021", "Z$2020"] this builds year 2020 holding X and Z,
                    // and year 2021 holding Y. A year that is not an integer makes int.Parse
                    // throw, and the exception reaches the caller's catch.
                    int year = int.Parse(loanparts[1]);

                    if (!LoansbyYear.ContainsKey(year))
                    {
                        LoansbyYear.Add(year, new List<string>());
                    }
                    LoansbyYear[year].Add(cote);
                }

                foreach (KeyValuePair<int, List<string>> Loans in LoansbyYear)
                {
                    // One tab is created per distinct year, in the order the dictionary enumerates
                    // them. Each tab's ListView gets the two handlers that drive user lookup and
                    // removal.
                    TabItem tabYear = new TabItem();
                    tabYear.Header = Loans.Key.ToString();
                    ListView listviewYear = new ListView();
                    tabYear.Content = listviewYear;
                    listviewYear.ItemsSource = Loans.Value;
                    LoansTabControl.Items.Add(tabYear);

                    listviewYear.SelectionChanged += new SelectionChangedEventHandler(ListviewYear_SelectionChanged);
                    listviewYear.MouseRightButtonUp += new MouseButtonEventHandler(ListviewYear_MouseRightButtonUp);
                }

                if (LoansTabControl.Items.Count > 0)
                {
                    // Selects the last tab added.
                    var last = LoansTabControl.Items[LoansTabControl.Items.Count - 1] as TabItem;
                    last.IsSelected = true;
                }

            }
        }

        private async void ListviewYear_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The sender is one of the ListViews created in GetLoans, the only place this handler
            // is attached.
            ListView listview = sender as ListView;
            if (listview.SelectedItem != null)
            {
                string SelectedCote = listview.SelectedItem.ToString();
                try
                {
                    await RemoveLoan(SelectedCote);
                }
                catch (System.Exception ex)
                {
                    _ = MessageBox.Show("Erreur " + ex.Message);
                }
            }
        }

        private async void ListviewYear_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListView listview = sender as ListView;
            if (listview.SelectedItem != null)
            {
                string SelectedCote = listview.SelectedItem.ToString();
                try
                {
                    // Replaces the user list with the users tied to this cote. SelectedEmail and
                    // the tabs stay unchanged, so a later right-click still targets the user
                    // picked before.
                    await GetUsers("GetByLoan", SelectedCote);
                }
                catch (System.Exception ex)
                {
                    _ = MessageBox.Show("Erreur " + ex.Message);
                }
            }
        }

        public async System.Threading.Tasks.Task GetUsers(string Operation, string Criterion)
        {
            if (Criterion.Length > 0)
            {
                // Shows the placeholder until the service answers.
                UsersListView.ItemsSource = FalseStringsForLoading;
                string[] users = await client.DoOperationsAsync(Operation, "Registry", Criterion);
                UsersListView.ItemsSource = users.ToList();
            }
        }

        public async System.Threading.Tasks.Task RemoveLoan(string SelectedCote)
        {
            // Both a cote and a picked user are required; otherwise the call does nothing and
            // shows no message.
            if (SelectedCote.Length > 0 && SelectedEmail.Length > 0)
            {
                MessageBoxResult result = MessageBox.Show(SelectedCote + " à supprimer des prêts de " + SelectedEmail + ". Confirmer ?", "torriVan", MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.OK)
                {
                    // The request is "email$cote", and only a first reply element of "ok" counts
                    // as success. On success the tabs are rebuilt from the user's full loan list.
                    string[] response = await client.DoOperationsAsync("Remove", "Loan", SelectedEmail + "$" + SelectedCote);
                    if (response[0] == "ok")
                    {
                        await GetLoans("GetAll", SelectedEmail);
                    }
                    else
                    {
                        MessageBox.Show("Erreur : " + response[0]);
                    }
                }
            }

        }

    }
}
