/*
 * Lets an editor prepare, preview and send the newsletter whose ID is held in nwltrID. SelectActus
 * queries news rows whose ActusIDnwLtrToSend equals or differs from that ID. ShowActus turns each
 * row into an editable card and registers its controls under the row ID, so click handlers can
 * find them again with FindName. Edits, in/out toggles, new items and the editorial go to the
 * database through DoDIU, and the embedded browser then reloads the newsletter page. RefreshEnvoi
 * sorts recipients into valid, invalid and duplicate lists. sendMail runs on a worker thread and
 * reaches the UI only through Dispatcher.Invoke.
 */
using System;
using System.Net;
using System.Text;
using System.Xml;
using System.Data;
using System.Linq;
using System.Windows;
using Microsoft.Win32;
using Iamlcs;
using System.IO;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Input;
using System.Data.OleDb;
using System.Net.Mail;
using System.Collections.Specialized;
using System.Threading;
using System.Windows.Media.Effects;
using System.Windows.Shell;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Windows.Navigation;
using System.Xml.XPath;
using System.Net.Sockets;
using System.Net.Security;
using System.Windows.Documents;
using System.Globalization;

namespace torriVan
{
    /// <summary>
    /// Logique d'interaction pour formnewsletter.xaml
    /// </summary>
    public partial class formNewsLetter : Window
    {
        /// <summary>
        /// ID of the newsletter being prepared. It is concatenated into every query and URL in this
        /// window, so the constructor sets it before loading anything.
        /// </summary>
        public String nwltrID;
        public int RemoveButtonsHeight = 35;
        public int RemoveButtonsMargin = 5;
        /// <summary>
        /// Validated recipients, rebuilt from scratch by each RefreshEnvoi call; sendMail works on
        /// a copy of this list.
        /// </summary>
        public List<MailAddress> EachRecipient = new List<MailAddress>();
        /// <summary>
        /// Addresses for which building the mail did not throw during the last send; sendMail uses
        /// it to decide whether to advance the newsletter and write the report.
        /// </summary>
        public List<String> Sent = new List<String>();
        /// <summary>
        /// Read once, when the window is built, and passed to every DoDIU call so writes follow the
        /// sync setting in force at that moment.
        /// </summary>
        public Boolean SyncActivated = Properties.Settings.Default.SyncActivated;

        /// <summary>
        /// The ID is assigned first because the SelectActus queries embed it. Both panels are
        /// filled, the recipient lists are parsed, and navigateTo(null) opens the newsletter's own
        /// page with editing enabled.
        /// </summary>
        public formNewsLetter(String lastNwLtrID)
        {
            InitializeComponent();
            nwltrID = lastNwLtrID;

            mailsubject.Text = "Newsletter #" + nwltrID;

            SelectActus(true);
            SelectActus(false);
            RefreshEnvoi();
            navigateTo(null);
        }

        /// <summary>
        /// The panels are rebuilt after each change, so names like "titreTB12" come back;
        /// RegisterName throws on a name already in the scope, so the old registration is removed
        /// and the name points to the newest control.
        /// </summary>
        private void ReplaceName(String name, object element)
        {
            if (FindName(name) != null)
            {
                UnregisterName(name);
            }
            RegisterName(name, element);
        }

        /// <summary>
        /// Builds one card per row of actus in the given panel. The type and exhibition lookup
        /// tables are loaded once per call and shared by every card's combo boxes.
        /// </summary>
        private void ShowActus(Boolean InActus, DataTable actus, StackPanel panel)
        {

            panel.Children.Clear();
            // searchBtn.Tag holds the last highlighted card, which the Clear above has just
            // discarded, so the next search starts from the top.
            searchBtn.Tag = null;

            // Lookups for the two combo boxes: types (acTcaID/acTcaNom) and exhibitions
            // (exposID/exposTitre), each sorted by name.
            SQL sqlAmDB = new SQL("AlphaII");

            sqlAmDB.CommandText = "SELECT acTcaID,acTcaNom FROM acTca order by acTcaNom";
            DataTable tabTypes = sqlAmDB.GetDataTable();

            sqlAmDB.CommandText = "select exposID, exposTitre from exPos order by exposTitre";
            DataTable tabExpos = sqlAmDB.GetDataTable();

            foreach (DataRow row in actus.Rows)
            {
                String actusID = row["acTusID"].ToString();
                Border border = new Border();
                // Green outlines items included in this newsletter, red the others.
                if (InActus)
                {
                    border.BorderBrush = Brushes.Green;
                }
                else
                {
                    border.BorderBrush = Brushes.Red;
                }
                border.BorderThickness = new Thickness(2);
                border.CornerRadius = new CornerRadius(8);
                border.Margin = new Thickness(3);
                border.Padding = new Thickness(2);

                // Fixed grid of 50, 70 and 500 pixel columns by five rows: controls in column 0,
                // labels in column 1, values in column 2.
                Grid grid = new Grid();

                //3 colonnes
                ColumnDefinition col1 = new ColumnDefinition();
                col1.Width = new GridLength(50);
                grid.ColumnDefinitions.Add(col1);
                ColumnDefinition col2 = new ColumnDefinition();
                col2.Width = new GridLength(70);
                grid.ColumnDefinitions.Add(col2);
                ColumnDefinition col3 = new ColumnDefinition();
                col3.Width = new GridLength(500);
                grid.ColumnDefinitions.Add(col3);

                //5 lignes
                for (int i = 0; i < 5; i++)
                {
                    RowDefinition rowDefinition = new RowDefinition();
                    grid.RowDefinitions.Add(rowDefinition);
                }

                //boutton colonne 1 (identifiant)
                Button buttonID = new Button();
                // The Tag carries the row ID that idButtonIn_Click uses to rebuild the control
                // names ("yearTB" + ID and so on).
                buttonID.Content = actusID;
                buttonID.Tag = actusID;
                buttonID.ToolTip = "Sauver les modifications à l'actu n°" + actusID;
                buttonID.Click += new System.Windows.RoutedEventHandler(idButtonIn_Click);
                Grid.SetColumn(buttonID, 0);
                Grid.SetRow(buttonID, 0);
                grid.Children.Add(buttonID);

                //annee colonne 1
                TextBox tbAnnee = new TextBox();
                tbAnnee.Text = row["acTusAnnee"].ToString() ;
                // The prefix plus the row ID must match the names looked up in idButtonIn_Click;
                // changing one side without the other breaks saving.
                ReplaceName("yearTB" + actusID, tbAnnee);
                Grid.SetColumn(tbAnnee, 0);
                Grid.SetRow(tbAnnee, 1);
                grid.Children.Add(tbAnnee);

                //mois colonne 1
                TextBox tbMois = new TextBox();
                tbMois.Text = row["acTusMois"].ToString() ;
                ReplaceName("monthTB" + actusID, tbMois);
                Grid.SetColumn(tbMois, 0);
                Grid.SetRow(tbMois, 2);
                grid.Children.Add(tbMois);

                //jour colonne 1
                TextBox tbJour = new TextBox();
                tbJour.Text = row["acTusJour"].ToString();
                ReplaceName("dayTB" + actusID, tbJour);
                Grid.SetColumn(tbJour, 0);
                Grid.SetRow(tbJour, 3);
                grid.Children.Add(tbJour);

                //boutton colonne 1 (in/out)
                Button btInOut = new Button();
                btInOut.Tag = actusID;
                // The background colour also stores the button's state: getOutButton_Click
                // compares it with Brushes.Red to choose between excluding and including. A red
                // button sits on an included item and excludes it when clicked.
                if (InActus)
                {
                    btInOut.Background = Brushes.Red;
                    btInOut.Content = "Out >>";
                    btInOut.ToolTip = "Exclure cette actu de la prochaine newsletter";
                }
                else
                {
                    btInOut.Background = Brushes.Green;
                    btInOut.Content = "<< In";
                    btInOut.ToolTip = "Inclure cette actu dans la prochaine newsletter";
                }
                btInOut.Click += new System.Windows.RoutedEventHandler(getOutButton_Click);
                Grid.SetColumn(btInOut, 0);
                Grid.SetRow(btInOut, 4);
                grid.Children.Add(btInOut);

                //type d'actu
                Label labtype = new Label();
                labtype.Content = "Type";
                Grid.SetColumn(labtype, 1);
                Grid.SetRow(labtype, 0);
                grid.Children.Add(labtype);

                //titre d'actu
                Label labtitle = new Label();
                labtitle.Content = "Titre";
                Grid.SetColumn(labtitle, 1);
                Grid.SetRow(labtitle, 1);
                grid.Children.Add(labtitle);

                //bref
                Label labbref = new Label();
                labbref.Content = "En bref";
                Grid.SetColumn(labbref, 1);
                Grid.SetRow(labbref, 2);
                grid.Children.Add(labbref);

                // Only included items get the button that publishes the row to the website through
                // sendtosite_Click.
                if (InActus)
                {
                    Button btnupsite = new Button();
                    btnupsite.Tag = actusID;
                    btnupsite.Width = 30;
                    btnupsite.Click += new RoutedEventHandler(sendtosite_Click);
                    Image bupsiteimg = new Image();
                    bupsiteimg.Height = bupsiteimg.Width = 20;
                    BitmapImage internetlogo = new BitmapImage(new Uri(@"../../images/publish.png", UriKind.Relative));
                    bupsiteimg.Source = internetlogo;
                    btnupsite.Content = bupsiteimg;
                    Grid.SetColumn(btnupsite, 1);
                    Grid.SetRow(btnupsite, 4);
                    grid.Children.Add(btnupsite);
                }

                //combo type
                ComboBox typeCB = new ComboBox();
                typeCB.ItemsSource = tabTypes.DefaultView;
                typeCB.SelectedValuePath = "acTcaID";
                typeCB.DisplayMemberPath = "acTcaNom";
                // Convert.ToInt32 throws on DBNull or non-numeric values; the catch then selects
                // 0, the type value AddNewActuButton_Click gives to new items.
                try
                {
                    typeCB.SelectedValue = Convert.ToInt32(row["acTusIDacTca"]);
                }
                catch
                {
                    typeCB.SelectedValue = 0;
                }
                ReplaceName("typeCB" + actusID, typeCB);
                Grid.SetColumn(typeCB, 2);
                Grid.SetRow(typeCB, 0);
                grid.Children.Add(typeCB);

                //titre d'actu valeur
                TextBox tbTitre = new TextBox();
                tbTitre.Text = row["acTusTitre"].ToString();
                ReplaceName("titreTB" + actusID, tbTitre);
                Grid.SetColumn(tbTitre, 2);
                Grid.SetRow(tbTitre, 1);
                grid.Children.Add(tbTitre);

                //bref
                TextBox tbBref = new TextBox();
                tbBref.Text = row["acTusBref"].ToString();
                tbBref.TextWrapping = TextWrapping.Wrap;
                ReplaceName("enbrefTB" + actusID, tbBref);
                Grid.SetColumn(tbBref, 2);
                Grid.SetRow(tbBref, 2);
                // The summary spans rows 2 and 3, giving the wrapped text two rows of height.
                Grid.SetRowSpan(tbBref, 2);
                grid.Children.Add(tbBref);

                //combo expo
                ComboBox exposCB = new ComboBox();
                exposCB.ItemsSource = tabExpos.DefaultView;
                exposCB.SelectedValuePath = "exposID";
                exposCB.DisplayMemberPath = "exposTitre";

                try
                {
                    // Same fallback as the type combo: an empty or unconvertible exhibition ID
                    // selects 0.
                    exposCB.SelectedValue = Convert.ToInt32(row["acTusIDexpos"]);
                }
                catch
                {
                    exposCB.SelectedValue = 0;
                }
                ReplaceName("exposCB" + actusID, exposCB);
                Grid.SetColumn(exposCB, 2);
                Grid.SetRow(exposCB, 4);
                grid.Children.Add(exposCB);


                //ajout
                border.Child = grid;
                panel.Children.Add(border);

            }
        }

        /// <summary>
        /// Reads the full row with this ID from actus and posts it to the site's
        /// synchrolistener.aspx as one statement: a delete of that ID, then an insert rebuilding
        /// the row. Any exception, including a missing row or a bad reply, ends in the message box
        /// below.
        /// </summary>
        void sendtosite_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                string actusID = ((Button)sender).Tag.ToString();

                //charge records
                SQL locSQL = new SQL("AlphaII");
                locSQL.CommandText = "select * from actus where actusID=" + actusID;
                // Rows[0] throws when no row has this ID; the outer catch reports it.
                DataRow record = locSQL.GetDataTable().Rows[0];

                string siteURL = ExtensionsMethods.GetWebServerName() + "/api/synchrolistener.aspx";

                NameValueCollection postRequest = new NameValueCollection();

                postRequest["password"] = "<password>".Encrypt("<key>").ToString();
                // Throws if no login has been stored in the application properties; the outer
                // catch reports it.
                postRequest["userID"] = Application.Current.Properties["login"].ToString();
                postRequest["forcesync"] = "true";

                //Envoi non sql de supression : effacement avec id de l'item
                string nonsql = "delete from actus where actusID=" + actusID;

                //Envoi sql d'insertion
                StringBuilder sqlSb = new StringBuilder("; insert into actus(");
                StringBuilder valSb = new StringBuilder(" values(");
                // Column names and values are built in parallel, so the Nth name in sqlSb always
                // lines up with the Nth value in valSb.
                foreach (DataColumn col in record.Table.Columns)
                {
                    sqlSb.Append(col.ColumnName);
                    if (col.DataType == Type.GetType("System.String"))
                    {
                        // String values are quoted, with quotes doubled for SQL and angle brackets
                        // swapped for markers: L'expo <b> becomes 'L''expo _#ia#_b_#sa#_'.
                        valSb.Append("'" + record[col.ColumnName].ToString().Replace("<", "_#ia#_").Replace(">", "_#sa#_").Replace("'", "''") + "'");
                    }
                    else
                    {
                        // DBNull becomes the keyword null. Other values are formatted with the
                        // invariant culture, so a decimal 3,5 under a French culture is sent as
                        // 3.5.
                        valSb.Append(record[col.ColumnName] == DBNull.Value ? "null" : Convert.ToString(record[col.ColumnName], CultureInfo.InvariantCulture));
                    }
                    // A comma goes after every column except the last, so two columns give (a,b)
                    // and not (a,b,).
                    if (record.Table.Columns.IndexOf(col) < record.Table.Columns.Count - 1)
                    {
                        sqlSb.Append(",");
                        valSb.Append(",");
                    }
                }
                sqlSb.Append(")");
                valSb.Append(")");

                // For ID 12 with columns a and b the result reads: delete from actus where
                // actusID=12; insert into actus(a,b) values(12,'x').
                postRequest["equation"] = nonsql + sqlSb.ToString() + valSb.ToString();

                // On the development machine, when the app is not network-deployed, the statement
                // is only shown and nothing is posted.
                if (Environment.MachineName == ExtensionsMethods.DevMachineName && !System.Deployment.Application.ApplicationDeployment.IsNetworkDeployed)
                {
                    MessageBox.Show(postRequest["equation"]);
                }
                else
                {
                    WebClient client = new WebClient();
                    byte[] bytRetour = client.UploadValues(siteURL, "POST", postRequest);

                    String bufferXML = Encoding.UTF8.GetString(bytRetour);
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(bufferXML);
                    XmlElement root = doc.DocumentElement;
                    // The reply must be XML with a status element; "ok" means success, otherwise
                    // the error element's text is shown. A missing element throws and is reported
                    // by the catch.
                    string reponse = root.SelectSingleNode("status").InnerText;
                    if (reponse == "ok")
                    {
                        MessageBox.Show("News uploadée sur le site internet");
                    }
                    else
                    {
                        MessageBox.Show(root.SelectSingleNode("error").InnerText);
                    }
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show("Erreur d'exécution : " + ex.Message);
            }
        }
        private void idButtonIn_Click(object sender, RoutedEventArgs e)
        {
            SQL sqlAmDB = new SQL("AlphaII");
            Button idButton = sender as Button;
            Keyboard.ClearFocus();

            try
            {
                //annee colonne 1 (valeur)
                String actuId = idButton.Tag.ToString();
                // Parsing then printing normalises each date part, so " 07" is stored as 7;
                // non-numeric text throws, the catch shows the message, and no update runs.
                String annee = int.Parse(((TextBox)this.FindName("yearTB" + actuId)).Text).ToString();
                String mois = int.Parse(((TextBox)this.FindName("monthTB" + actuId)).Text).ToString();
                String jour = int.Parse(((TextBox)this.FindName("dayTB" + actuId)).Text).ToString();

                //titre colonne2 (valeur)
                String titre = ((TextBox)this.FindName("titreTB" + actuId)).Text.Replace("'", "''");

                //bref
                String enbref = ((TextBox)this.FindName("enbrefTB" + actuId)).Text.Replace("'", "''");

                //type
                String type = ((ComboBox)this.FindName("typeCB" + actuId)).SelectedValue.ToString();

                // With no exhibition selected the row is saved with exhibition 0. A null type
                // selection instead throws above and cancels the save.
                String expo = "0";
                ComboBox expoCombo = this.FindName("exposCB" + actuId) as ComboBox;
                if (expoCombo.SelectedValue != null)
                {
                    expo = expoCombo.SelectedValue.ToString();
                }
                sqlAmDB.CommandText = @"UPDATE acTus
                   SET acTusTitre = '" + titre + @"'
                      ,acTusBref = '" + enbref + @"'
                      ,acTusAnnee = " + annee + @"
                      ,acTusMois = " + mois + @"
                      ,acTusJour = " + jour + @"
                      ,acTusIDacTca = " + type + @"
                      ,acTusIDexPos=" + expo + @"
                 WHERE acTus.acTusID=" + actuId;

                // DoDIU gets the sync flag and the current login; the same pattern is used for
                // every write in this window.
                sqlAmDB.DoDIU(SyncActivated, Application.Current.Properties["login"].ToString());

            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Impossible d'enregistrer les modifications." + ex.Message);
            }

            // Runs whether or not the save succeeded, so the preview reflects what the database
            // now holds.
            navigateTo();
        }
        /// <summary>
        /// A red button means the item is currently included: it is detached by setting
        /// ActusIDnwLtrToSend to 0. Otherwise it is attached to the current newsletter.
        /// </summary>
        private void getOutButton_Click(object sender, RoutedEventArgs e)
        {
            SQL sqlAmDB = new SQL("AlphaII");
            Button inOutButton = sender as Button;
            String actusID = inOutButton.Tag.ToString();
            if (inOutButton.Background == Brushes.Red)
            {
                sqlAmDB.CommandText = "update acTus set ActusIDnwLtrToSend=0 where acTusID=" + actusID;
            }
            else
            {
                sqlAmDB.CommandText = "update acTus set ActusIDnwLtrToSend=" + nwltrID + " where acTusID=" + actusID;
            }
            sqlAmDB.DoDIU(SyncActivated, Application.Current.Properties["login"].ToString());
            //Solution de facilité pour rafraichir...
            SelectActus(true);
            SelectActus(false);
            navigateTo();
        }

        /// <summary>
        /// The same query serves both panels: a "!" is inserted before "=" for excluded items. With
        /// ID 42 the filter is ActusIDnwLtrToSend=42 for StackPanelIn and ActusIDnwLtrToSend!=42
        /// for StackPanelOut, newest date first, then highest ID.
        /// </summary>
        private void SelectActus(Boolean InActus)
        {
            SQL sqlAmDB = new SQL("AlphaII");
            StackPanel panel = StackPanelIn;

            sqlAmDB.CommandText = "select acTusID,acTusTitre,acTusBref,acTusAnnee,acTusMois,acTusJour,acTusIDacTca,acTusIDexpos from acTus where ActusIDnwLtrToSend";
            if (!InActus)
            {
                sqlAmDB.CommandText = sqlAmDB.CommandText + "!";
                panel = StackPanelOut;
            }
            sqlAmDB.CommandText = sqlAmDB.CommandText + "=" + nwltrID + " order by acTusAnnee desc,acTusMois desc,acTusJour desc,acTusID desc";

            DataTable actus = sqlAmDB.GetDataTable();
            ShowActus(InActus, actus, panel);


        }

        private void AddNewActuButton_Click(object sender, RoutedEventArgs e)
        {
            ((TabItem)tabcontrolnews.Items[0]).IsSelected = true;
            SQL sqlAmDB = new SQL("AlphaII");
            // Lu et augmenté en une instruction : deux nouvelles actus simultanées n'ont pas le même id.
            sqlAmDB.CommandText = "update riMax set riMaxIDacTus=riMaxIDacTus+1 output inserted.riMaxIDacTus as newid";
            String actID = sqlAmDB.GetDataTable().Rows[0]["newid"].ToString();
            // Pour le journal de synchronisation ; ici riMax y est déjà (ou au-delà) et ne recule pas.
            sqlAmDB.CommandText = "update riMax set riMaxIDacTus=" + actID + " where riMaxIDacTus<" + actID;
            sqlAmDB.DoDIU(SyncActivated, Application.Current.Properties["login"].ToString());
            // The new row is dated today, has type 0, is not yet sent, and is attached to this
            // newsletter, so only the included panel needs reloading.
            sqlAmDB.CommandText = "insert into actus(acTusID,acTusAnnee,acTusMois,acTusJour,acTusIDacTca,ActusIDnwLtrSent,ActusIDnwLtrToSend) values(" + actID + "," + DateTime.Now.Year.ToString() + "," + DateTime.Now.Month.ToString() + "," + DateTime.Now.Day.ToString() + ",0,0," + nwltrID + ")";
            sqlAmDB.DoDIU(SyncActivated, Application.Current.Properties["login"].ToString());
            SelectActus(true);
        }

        private void webbrowser_Navigated(object sender, NavigationEventArgs e)
        {
            // Keeps the address box equal to the page actually shown; sendMail later reads this
            // box as the page to mail.
            webaddress.Text = webbrowser.Source.ToString();

        }

        private void homeButton_Click(object sender, RoutedEventArgs e)
        {
            navigateTo();
        }

        private void listButton_Click(object sender, RoutedEventArgs e)
        {

            // Any non-null URL passed to navigateTo disables the edit panel, so browsing the mail
            // list blocks edits.
            String mailsurl = ExtensionsMethods.GetWebServerName() + "/mails";
            navigateTo(mailsurl);
        }

        /// <summary>
        /// With no URL, opens this newsletter's page and enables editing. Any URL, even one equal
        /// to that page, is opened with editing disabled.
        /// </summary>
        private void navigateTo(String url = null)
        {
            String pubURL = ExtensionsMethods.GetWebServerName() + @"/newsletters/" + nwltrID + "/mail";
            if (url != null)
            {
                webbrowser.Navigate(url);
                modificationStackPanel.IsEnabled = false;
            }
            else
            {
                webbrowser.Navigate(pubURL);
                modificationStackPanel.IsEnabled = true;
            }
        }

        private void webaddress_LostFocus(object sender, RoutedEventArgs e)
        {
            // Leaving the box and pressing Enter both navigate to the typed text.
            navigateTo(webaddress.Text);
        }

        private void webaddress_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                navigateTo(webaddress.Text);
            }
        }

        private void parcourir_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();

            // Set filter for file extension and default file extension 
            dlg.DefaultExt = ".txt";
            // Only .txt files are offered. The chosen path is also where sendMail writes
            // sendreport.txt.
            dlg.Filter = "Documents texte (.txt)|*.txt";

            // Display OpenFileDialog by calling ShowDialog method 
            bool? result = dlg.ShowDialog();

            // Get the selected file name and display in a TextBox 
            if (result == true)
            {
                // Open document 
                txtRecipients.Text = dlg.FileName;
                RefreshEnvoi();
            }

        }

        private void CheckBoxTesting_Click(object sender, RoutedEventArgs e)
        {
            RefreshEnvoi();
        }
        private void TextBoxTesting_LostFocus(object sender, RoutedEventArgs e)
        {
            RefreshEnvoi();
        }

        /// <summary>
        /// Two modes. Without testing, the file named in txtRecipients is read line by line, each
        /// line split on ';', trimmed and checked with the MailAddress constructor. Duplicates are
        /// dropped using MailAddress equality. In testing mode the addresses typed in
        /// TextBoxTesting are checked the same way but without the duplicate check. In both modes
        /// the lists are cleared first, and the tab headers show the three counts.
        /// </summary>
        private void RefreshEnvoi()
        {
            if (CheckBoxTesting.IsChecked == false)
            {
                TextBoxTesting.IsEnabled = false;
                stpnlfile.IsEnabled = true;
                EachRecipient.Clear();
                sendOK.Items.Clear();
                sendErrors.Items.Clear();
                sendDoubles.Items.Clear();

                if (txtRecipients.Text.Length > 0)
                {
                    // The wait cursor and the BeginInit/EndInit pairs wrap the file reading; an
                    // exception from StreamReader leaves this block early.
                    Mouse.OverrideCursor = Cursors.Wait;

                    sendOK.BeginInit();
                    sendErrors.BeginInit();
                    sendDoubles.BeginInit();

                    StreamReader sr = new StreamReader(txtRecipients.Text);
                    String line = "";
                    while ((line = sr.ReadLine()) != null)
                    {

                        if (line.Length > 0)
                        {
                            String[] adresses = line.Split(new char[] { ';' });
                            foreach (String adresse in adresses)
                            {

                                ListBoxItem newItem = new ListBoxItem();
                                newItem.Content = adresse.Trim();
                                try
                                {
                                    MailAddress check = new MailAddress(adresse.Trim());

                                    //en zappe les doublons!
                                    if (!EachRecipient.Contains(check))
                                    {
                                        EachRecipient.Add(check);
                                        sendOK.Items.Add(newItem);
                                    }
                                    else
                                    {
                                        sendDoubles.Items.Add(newItem);
                                    }
                                }
                                catch
                                {
                                    sendErrors.Items.Add(newItem);
                                }
                            }
                        }
                    }

                    sendOK.EndInit();
                    sendErrors.EndInit();
                    sendDoubles.EndInit();

                    sr.Close();
                    Mouse.OverrideCursor = Cursors.Arrow;

                }

            }
            else
            {
                TextBoxTesting.IsEnabled = true;
                stpnlfile.IsEnabled = false;

                EachRecipient.Clear();
                sendOK.Items.Clear();
                sendErrors.Items.Clear();
                sendDoubles.Items.Clear();

                if (TextBoxTesting.Text.Length > 0)
                {
                    String[] adresses = TextBoxTesting.Text.Split(new char[] { ';' });
                    foreach (String adresse in adresses)
                    {

                        ListBoxItem newItem = new ListBoxItem();
                        newItem.Content = adresse.Trim();
                        try
                        {
                            MailAddress check = new MailAddress(adresse.Trim());

                            // Test addresses are not de-duplicated: each valid one is added, even
                            // a repeat.
                            EachRecipient.Add(check);
                            sendOK.Items.Add(newItem);

                        }
                        catch
                        {
                            sendErrors.Items.Add(newItem);
                        }
                    }
                }
            }
            TabItemEnvoiOK.Header = "Adresses reconnues (" + sendOK.Items.Count.ToString() + ")";
            TabItemEnvoiErrors.Header = "Adresses incorrectes (" + sendErrors.Items.Count.ToString() + ")";
            TabItemEnvoiDoubles.Header = "Adresses en double (" + sendDoubles.Items.Count.ToString() + ")";

        }

        private void sendButton_Click(object sender, RoutedEventArgs e)
        {
            // In testing mode only the text's length is checked, so a field with nothing but
            // invalid addresses passes here; sendMail then sends nothing because its recipient
            // list is empty.
            if (CheckBoxTesting.IsChecked == false && EachRecipient.Count == 0)
            {
                MessageBox.Show("Aucun destinataire détecté.");
            }
            else if (CheckBoxTesting.IsChecked == true && TextBoxTesting.Text.Length == 0)
            {
                MessageBox.Show("Aucun destinataire de test détecté.");
            }
            else if (TextBoxSender.Text.Length == 0)
            {
                MessageBox.Show("L'adresse d'expédition est vide.");
            }
            else if (mailsubject.Text.Length == 0)
            {
                MessageBox.Show("Le sujet est vide.");
            }
            else
            {
                // The button stays disabled until sendMail's final dispatcher block re-enables it,
                // which blocks a second send from starting meanwhile.
                sendButton.IsEnabled = false;
                Thread thread = new Thread(sendMail);
                thread.Start();
            }
        }

        /// <summary>
        /// Runs on the worker thread started by sendButton_Click. Control values are read only
        /// inside Dispatcher.Invoke. EachRecipient is copied so a RefreshEnvoi on the UI thread
        /// cannot change the list during iteration.
        /// </summary>
        private void sendMail()
        {

            Encoding encoding = Encoding.UTF8;
            string from = "";
            string url = "";
            string subject = "";
            string result = "";
            string plainText = "";
            List<MailAddress> recipients = null;
            Boolean testing = false;
            this.Dispatcher.Invoke(() =>
            {
                from = TextBoxSender.Text;
                url = webaddress.Text;
                subject = mailsubject.Text;
                recipients = new List<MailAddress>(EachRecipient);
                testing = CheckBoxTesting.IsChecked == true;
            });
            Sent.Clear();
            try
            {

                // The mail body is the HTML of whatever page the address box shows. On failure the
                // message is shown and result stays empty, so the check below skips sending.
                HttpWebRequest requete = (HttpWebRequest)WebRequest.Create(url);
                requete.Method = "GET";

                using (HttpWebResponse reponse = (HttpWebResponse)requete.GetResponse())
                {
                    StreamReader content = new StreamReader(reponse.GetResponseStream(), encoding);

                    result = content.ReadToEnd();
                    plainText = ExtensionsMethods.GetPlainTextNewsletter(nwltrID);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            // Sending needs a body, a sender, a subject and at least one recipient.
            if (result.Length > 0 && from.Length > 0 && subject.Length > 0 && recipients.Count > 0)
            {
                // One client serves every recipient; its MailSent count is added to each failure
                // line.
                AmlSmtpclient client = new AmlSmtpclient();
                foreach (MailAddress recipient in recipients)
                {
                    try
                    {
                        // A recipient counts as sent once this constructor returns without
                        // throwing. On an exception, the address and message go to
                        // ListBoxExceptions and the loop moves to the next recipient.
                        new Mail(client, recipient, from, encoding, subject, result, null);
                        Sent.Add(recipient.Address);
                    }
                    catch (Exception e)
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            ListBoxItem newItem = new ListBoxItem();
                            newItem.Content = recipient.Address + ":" + e.Message + " (Env:" + client.MailSent.ToString() + ")";
                            ListBoxExceptions.Items.Add(newItem);
                        });

                    }
                    // Progress is the recipient's 1-based position in the copied list. The first
                    // recipient shows the bar and sets its maximum; with 3 recipients the bar
                    // reads 1, 2, then 3 of 3.
                    this.Dispatcher.Invoke(() =>
                    {
                        int id = recipients.IndexOf(recipient) + 1;
                        if (id == 1)
                        {
                            ProgressBarEnvoi.Visibility = System.Windows.Visibility.Visible;
                            ProgressBarEnvoi.Maximum = recipients.Count;
                            totalLabel.Content = recipients.Count.ToString();
                        }
                        ProgressBarEnvoi.Value = id;
                        sending.Text = id.ToString();
                    });
                }
            }
            // This string must equal the address box exactly for the send to count as this
            // newsletter's issue.
            String nwltrurl = ExtensionsMethods.GetWebServerName() + @"/newsletters/" + nwltrID + "/mail";
            this.Dispatcher.Invoke(() =>
            {
                // Test sends change nothing in the database and write no report.
                if (!testing)
                {
                    if (url == nwltrurl && Sent.Count > 0)
                    {
                        //Incrément du numero de la lettre et entree dans la table des envois
                        SQL sqlAmDB = new SQL("AlphaII");
                        // Stamps today's date on this newsletter and inserts the next one: with ID
                        // 42 it inserts 43. The window itself keeps the old ID.
                        sqlAmDB.CommandText = "update nwLtr set nwLtrYear=" + DateTime.Now.Year + ",nwLtrMonth=" + DateTime.Now.Month + ",nwLtrDay=" + DateTime.Now.Day + " where nwLtrID=" + nwltrID + ";insert into nwLtr (nwLtrID) values(" + (Convert.ToInt32(nwltrID) + 1) + ");";
                        sqlAmDB.DoDIU(SyncActivated, Application.Current.Properties["login"].ToString());
                    }
                    if (Sent.Count > 0)
                    {
                        // Written beside the recipients file, replacing any previous
                        // sendreport.txt, with one trimmed address per line.
                        StreamWriter sw = new StreamWriter(Path.GetDirectoryName(txtRecipients.Text) + @"\sendreport.txt");
                        foreach (String recipient in Sent)
                        {
                            sw.WriteLine(recipient.Trim());
                        }
                        sw.Close();
                    }
                }
                // Reached whether or not anything was sent, so the button and bar are restored
                // after failures too.
                sendButton.IsEnabled = true;
                ProgressBarEnvoi.Visibility = System.Windows.Visibility.Hidden;
            });
        }

        private void saveEdito_Click(object sender, RoutedEventArgs e)
        {
            SQL sqlAmDB = new SQL("AlphaII");
            String editoContent = editoTB.Text;

            // Quotes are doubled so the text fits inside the SQL literal.
            sqlAmDB.CommandText = "update nwLtr set nwLtrEdito='" + editoContent.Replace("'", "''") + "' where nwLtrID=" + nwltrID;

            sqlAmDB.DoDIU(SyncActivated, Application.Current.Properties["login"].ToString());

            // The save button stays disabled until editoTB_TextChanged re-enables it on the next
            // edit.
            saveEdito.IsEnabled = false;
            navigateTo();
        }

        private void editoTB_TextChanged(object sender, TextChangedEventArgs e)
        {
            saveEdito.IsEnabled = true;
        }

        /// <summary>
        /// Finds the next card in the current tab with a TextBox containing the search text,
        /// ignoring case; combo boxes are not searched. searchBtn.Tag keeps the last match, so
        /// repeated clicks step forward. When nothing further matches, Tag is reset and the next
        /// click starts from the top.
        /// </summary>
        private void searchBtn_Click(object sender, RoutedEventArgs e)
        {
            Boolean found = false;
            TabItem ti = tabcontrolnews.SelectedItem as TabItem;
            ScrollViewer sc = ti.Content as ScrollViewer;
            StackPanel stackp = sc.Content as StackPanel;
            foreach (Border border in stackp.Children.OfType<Border>())
            {
                Grid grille = border.Child as Grid;

                foreach (TextBox txtBox in grille.Children.OfType<TextBox>())
                {
                    // An empty search string matches every TextBox, since IndexOf returns 0, so
                    // clicks step through every card in turn.
                    if (txtBox.Text.IndexOf(searchTB.Text, StringComparison.InvariantCultureIgnoreCase) > -1)
                    {
                        //gestion de la colorisation précédente
                        int i = -1;
                        StackPanel sp = null;
                        if (searchBtn.Tag != null)
                        {
                            Border prevB = searchBtn.Tag as Border;
                            // The previous highlight is cleared at the first text hit, even when
                            // that hit lies before it and is skipped.
                            prevB.Background = null;
                            sp = prevB.Parent as StackPanel;
                            i = sp.Children.IndexOf(prevB);
                        }

                        //on ne change que si on n'est pas sur la même newsletter et si on n'est pas plus loin dans la newsletter
                        if (stackp != sp || stackp.Children.IndexOf(border) > i)
                        {
                            // Example: if the last match was card 2 in this panel, cards 0 to 2
                            // are skipped and the first match from card 3 on is scrolled into view
                            // and highlighted.
                            border.BringIntoView();
                            border.Background = Brushes.SandyBrown;
                            searchBtn.Tag = border;
                            found = true;
                            break;
                        }
                    }
                }
                if (found) { break; }

            }
            if (!found)
            {
                System.Windows.MessageBox.Show("Pas d'occurrence trouvée.");
                searchBtn.Tag = null;
            }
        }
    }
}
