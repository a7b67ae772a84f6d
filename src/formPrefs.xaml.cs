/*
 * Preferences window that loads settings from the application's Settings and from the "AlphaII"
 * database into controls, and writes them back when OK is pressed. The constructor binds the
 * visibility checkboxes straight to Settings, builds the background colour list and one hidden-tab
 * checkbox per group of each base, and shows or collapses tabs according to application properties
 * set elsewhere ("login", "initiales", "hebdo"). The OK handler validates the recall password,
 * collects unchecked group ids, pushes the visibility settings onto an open formSelection window,
 * then saves Settings and closes. An admin tab, shown only for two login ids, lists suGen users:
 * selecting one fills the form through AdjustUserForm, and UpdateUser inserts or updates according
 * to the Tag on UpdateUserBtn, then reloads the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Iamlcs;
using WPFCustomControls;

namespace torriVan
{
    /// <summary>
    /// Logique d'interaction pour formPrefs.xaml
    /// </summary>
    public partial class formPrefs : Window
    {
        /// <summary>
        /// Feeds the admin combo: a fixed row with id 0 stands for a new user, unioned with every
        /// suGen row whose name is not empty, except ids 39 and 1121. The display text is name,
        /// first name and id in parentheses, so name X, first name Y and id 42 give "X Y (42)".
        /// Rows are sorted by that text.
        /// </summary>
        private const string UsersListQuery = "select 0 as id, '<nouveau>' as nom\r\n                union\r\n                select sugenId as id,suGenName + ' ' + suGenFirstName + ' (' + cast(sugenId as nvarchar(10)) + ')' as nom\r\n                from suGen\r\n                where len(suGenName)>0 and suGenID not in (39,1121)\r\n                order by nom";
        /// <summary>
        /// Static so it outlives each instance of this window: every OK first removes the handler
        /// stored by the previous OK, then stores the new one, so the same formSelection does not
        /// pile up repositioning handlers from this field.
        /// </summary>
        private static EventHandler formSelLayoutUpdated;

        public formPrefs()
        {
            InitializeComponent();

            // One connection object serves every constructor query; each query resets CommandText
            // before GetDataTable.
            SQL mySQL = new SQL("AlphaII", false);

            // Maps each visibility checkbox to the name of the Settings property it is bound to in
            // the loop below.
            Dictionary<System.Windows.Controls.CheckBox, string> cbarray = new Dictionary<CheckBox, string>();
            cbarray.Add(cbarchivesIsVisible, "archivesIsVisible");
            cbarray.Add(cbaspasiaIsVisible, "aspasiaIsVisible");
            cbarray.Add(cbaspasiaTOIsVisible, "aspasiaTOIsVisible");
            cbarray.Add(cbnewsletterIsVisible, "newsletterIsVisible");
            cbarray.Add(cbadressesIsVisible, "adressesIsVisible");
            cbarray.Add(cbnIsadgIsVisible, "isadgIsVisible");

            #region Administration des utilisateurs
            // Properties["login"] must be set before this window opens, since ToString on a
            // missing entry throws. The admin tab stays visible only for login "39" or "1121".
            if (Application.Current.Properties["login"].ToString() != "39" && Application.Current.Properties["login"].ToString() != "1121")
                tabAdmin.Visibility = Visibility.Collapsed;
            else
            {
                mySQL.CommandText = UsersListQuery;
                DataTable usersList = mySQL.GetDataTable();
                UsersListCB.ItemsSource = usersList.DefaultView;

                UsersListCB.DisplayMemberPath = "nom";
                UsersListCB.SelectedValuePath = "id";
                // The new-user row is selected before SelectionChanged is hooked, so this first
                // selection does not run AdjustUserForm.
                UsersListCB.SelectedValue = 0;
                UsersListCB.SelectionChanged += ((object sender, SelectionChangedEventArgs e) => { AdjustUserForm(); });
            }
            #endregion

            foreach (KeyValuePair<CheckBox, string> cb in cbarray)
            {
                // The binding path is the Settings property name; IsChecked binds two-way by
                // default, so ticking a box changes Settings.Default in memory at once. It is
                // persisted only by Save in the OK handler, and Cancel does not revert the
                // in-memory value.
                Binding b = new Binding(cb.Value);
                b.Source = torriVan.Properties.Settings.Default;
                cb.Key.SetBinding(CheckBox.IsCheckedProperty, b);
            }

            #region Sécurité de recall
            //pwd recall             
            if (torriVan.Properties.Settings.Default.pwdTorecall.Length > 0)
            {
                // A non-empty stored recall password selects the recall option and prefills the
                // box; otherwise the no-recall option is selected and the box is disabled.
                pwdDoRecall.IsChecked = true;
                lblNoRecall.Foreground = Brushes.Gray;
                pwdToBeRecalled.Password = torriVan.Properties.Settings.Default.pwdTorecall;
            }
            else
            {
                pwdNoRecall.IsChecked = true;
                lblDoRecall.Foreground = Brushes.Gray;
                pwdToBeRecalled.IsEnabled = false;
            }
            #endregion

            #region Dossier archives
            tbArchives.Text = torriVan.Properties.Settings.Default.folderArchives;
            #endregion

            #region Couleurs de fond de l'application

            // section ajoutée pour permettre de restaurer les couleurs "par défaut" de l'application
            ComboBoxItem defaultcbi = new ComboBoxItem();
            // Extra first item that restores the default background. Its Tag holds the hex string,
            // while the other items' Tags hold Brushes property names, so BackGroundColor can hold
            // either form.
            defaultcbi.Background = (Brush)new BrushConverter().ConvertFromString("#FFEDF3F9");
            StackPanel defaultsp = new StackPanel();
            defaultsp.Orientation = Orientation.Horizontal;
            Label defaultl = new Label();
            defaultl.Content = "(défaut)";
            defaultl.Margin = new System.Windows.Thickness(0);
            defaultsp.Children.Add(defaultl);
            defaultcbi.Content = defaultsp;
            defaultcbi.Tag = "#FFEDF3F9";
            if (Properties.Settings.Default.BackGroundColor == "#FFEDF3F9")
                defaultcbi.IsSelected = true;
            cbBrushes.Items.Add(defaultcbi);

            // Reflection over the public static properties of Brushes gives one item per named
            // brush, painted with that brush and labelled and tagged with its name.
            System.Reflection.PropertyInfo[] colorsInfo = typeof(Brushes).GetProperties();
            foreach (System.Reflection.PropertyInfo colorInfo in colorsInfo)
            {
                ComboBoxItem cbi = new ComboBoxItem();
                StackPanel sp = new StackPanel();
                sp.Orientation = Orientation.Horizontal;
                cbi.Background = (Brush)colorInfo.GetValue(null, null);
                Label l = new Label();
                l.Content = colorInfo.Name;
                l.Margin = new System.Windows.Thickness(0);
                sp.Children.Add(l);
                cbi.Content = sp;
                cbi.Tag = colorInfo.Name;

                // The item whose name equals the saved BackGroundColor is preselected; the
                // comparison is case-sensitive.
                if (Properties.Settings.Default.BackGroundColor == colorInfo.Name)
                    cbi.IsSelected = true;
                cbBrushes.Items.Add(cbi);
            }
            #endregion

            #region Onglets cachés

            // ongletsMasques is a '#'-separated list of group ids: "3#7" gives hidden {"3","7"}.
            // An empty setting gives one empty entry, which matches no group id.
            string[] tabs = Properties.Settings.Default.ongletsMasques.Split('#');
            List<string> hidden = new List<string>(tabs);
            mySQL.CommandText = "select dbDBaseID,dbDBaseNom, dbDBaseInitiale from dbDBase order by dbDBaseID";
            DataTable bases = mySQL.GetDataTable();

            foreach (DataRow dr in bases.Rows)
            {
                TabItem tid = new TabItem();
                tid.Header = dr["dbDBaseNom"].ToString() + " (" + dr["dbDBaseInitiale"].ToString() + ")";

                // One query per base, with the base id concatenated into the statement; groups
                // come back ordered by id.
                mySQL.CommandText = "select dbDCGroupID,dbDCGroupNom from dbDcGroup where dbDCGroupIDdb=" + dr["dbDBaseID"].ToString() + " order by dbDCGroupID";
                DataTable groups = mySQL.GetDataTable();
                UniformGrid content = new UniformGrid();
                content.Columns = 2;
                content.Rows = 0;
                bool first = true;
                foreach (DataRow groupRow in groups.Rows)
                {
                    // Rows is increased on every other checkbox, so the two-column grid gets
                    // ceil(n/2) rows: five groups raise it to 1, 1, 2, 2, 3, ending at 3 rows.
                    if (first) content.Rows++;
                    first = !first;

                    CheckBox cb = new CheckBox();
                    cb.Content = groupRow["dbDCGroupNom"].ToString();
                    cb.Margin = new System.Windows.Thickness(10);
                    // The Tag keeps the group id as text; the OK handler reads it back to rebuild
                    // ongletsMasques. A checked box means the group is shown.
                    cb.Tag = groupRow["dbDCGroupID"].ToString();
                    cb.IsChecked = !(hidden.Contains(groupRow["dbDCGroupID"].ToString()));

                    content.Children.Add(cb);
                }

                tid.Content = content;
                tcOnglets.Items.Add(tid);
            }
            #endregion

            #region Indicatage
            // "initiales" must be present; an empty value collapses the Indicatage tab and leaves
            // its folder box unfilled.
            if (Application.Current.Properties["initiales"].ToString().Length == 0)
                tabIndicatage.Visibility = Visibility.Collapsed;
            else
                tbSelectedFolder.Text = torriVan.Properties.Settings.Default.folderIndicatage;
            #endregion

            #region Bilan horaire
            // Unlike "login" and "initiales", a missing "hebdo" entry is handled here: null
            // collapses the tab.
            if (Application.Current.Properties["hebdo"] == null)
                tabBilanHoraire.Visibility = Visibility.Collapsed;
            else
            {
                foreach (FlipAxis axis in Enum.GetValues(typeof(FlipAxis)))
                {
                    ComboBoxItem item = new ComboBoxItem();
                    item.Content = axis.ToString();
                    // Each item carries the FlipAxis value itself in its Tag, and the saved axis
                    // is preselected.
                    item.Tag = axis;
                    if (axis == Properties.Settings.Default.flipAxis)
                        item.IsSelected = true;
                    flipAxises.Items.Add(item);
                }

                // The display time is shown as text and parsed back, with a fallback, in the OK
                // handler.
                flipShowedTimeTextBox.Text = Properties.Settings.Default.flipedShowTime.ToString();
            }
            #endregion

            #region About
            System.Reflection.Assembly myAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            AppName.Content = myAssembly.GetName().Name;
            AppLicence.Content = "Contoso - Jean Martin";
            // Network-deployed (ClickOnce) installs show the deployment version; other runs show
            // the assembly version.
            if (System.Deployment.Application.ApplicationDeployment.IsNetworkDeployed)
                AppVersion.Content = System.Deployment.Application.ApplicationDeployment.CurrentDeployment.CurrentVersion;
            else
                AppVersion.Content = myAssembly.GetName().Version;
            #endregion
        }

        private void buttonPrefsCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void buttonBrowse_Click(object sender, RoutedEventArgs e)
        {
            // The dialog starts at the saved indicatage folder; a chosen path only fills the text
            // box, and the setting is written by OK.
            System.Windows.Forms.FolderBrowserDialog myFolderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            myFolderBrowserDialog1.SelectedPath = Properties.Settings.Default.folderIndicatage;
            if (myFolderBrowserDialog1.ShowDialog().ToString() == "OK")
                tbSelectedFolder.Text = myFolderBrowserDialog1.SelectedPath;
        }

        /// <summary>
        /// Greys the recall label and disables the password box; the stored password is cleared
        /// only when OK succeeds.
        /// </summary>
        private void pwdNoRecall_Checked(object sender, RoutedEventArgs e)
        {
            lblDoRecall.Foreground = Brushes.Gray;
            lblNoRecall.Foreground = Brushes.Black;
            pwdToBeRecalled.IsEnabled = false;
        }

        /// <summary>
        /// Mirror of the no-recall handler: greys the other label and enables the password box.
        /// </summary>
        private void pwdDoRecall_Checked(object sender, RoutedEventArgs e)
        {
            lblNoRecall.Foreground = Brushes.Gray;
            lblDoRecall.Foreground = Brushes.Black;
            pwdToBeRecalled.IsEnabled = true;
        }

        private void buttonPrefsOk_Click(object sender, RoutedEventArgs e)
        {
            string error_msg = "";

            //
            // Récupération des options générales
            //

            formSelection formSel = null;
            // Takes the first open formSelection window, if any; with none open, the button
            // visibility and repositioning steps are skipped.
            foreach (Window win in App.Current.Windows)
                if (win is formSelection) { formSel = (win as formSelection); break; }

            // Affichage de l'arborescence
            Dictionary<string, bool> buttonBindings = new Dictionary<string, bool>()
            {
                {"gotoEncodage",Properties.Settings.Default.archivesIsVisible},
                {"gotoAspasia",Properties.Settings.Default.aspasiaIsVisible},
                {"gotoAspasiaO",Properties.Settings.Default.aspasiaTOIsVisible},
                {"gotoIndicatage",Properties.Settings.Default.indicatageIsVisible},
                {"gotoNwLtr",Properties.Settings.Default.newsletterIsVisible},
                {"gotoAdresses",Properties.Settings.Default.adressesIsVisible},
                {"sdlLoan",Properties.Settings.Default.sdlIsVisible},
                {"gotoIsadg",Properties.Settings.Default.isadgIsVisible}
            };

            // Each dictionary key must name a Button in formSelection. Values come from Settings,
            // already updated by the bindings; indicatage and sdl have no checkbox here and keep
            // their stored value.
            if (formSel != null)
            {
                foreach (KeyValuePair<string, bool> button in buttonBindings)
                {
                    (formSel.FindName(button.Key) as Button).Visibility = button.Value.ToVisibility();
                }

                formSel.LayoutUpdated -= formSelLayoutUpdated;
                // Keeps the window flush with the right edge of the work area on every layout
                // pass: a 1920-wide work area and a 300-wide window give Left 1620.
                formSel.LayoutUpdated += formSelLayoutUpdated = ((object sender2, EventArgs args) =>
                    {
                        formSel.Left = System.Windows.SystemParameters.WorkArea.Width - formSel.ActualWidth;
                    });
            }

            // password de recall automatique
            if (pwdDoRecall.IsChecked == true)
            {
                // Errors are only recorded here and shown after the hidden-tab list is written, so
                // a failed validation still changes ongletsMasques in memory, though nothing is
                // saved.
                if (pwdToBeRecalled.Password.Length == 0)
                {
                    error_msg="Vous ne pouvez pas enregistrer un mot de passe vide";
                }
                else
                {
                    SQL mySQL = new SQL("AlphaII", false);
                    // The recall password is accepted only if some suGen row has it as
                    // suGenHoraire; single quotes are doubled so it fits inside the string
                    // literal.
                    mySQL.CommandText = "select suGenID  from suGen where suGenHoraire='" + pwdToBeRecalled.Password.Replace("'", "''") + "'";
                    DataTable dt = mySQL.GetDataTable();
                    if (dt.Rows.Count == 0)
                        error_msg = "Mot de passe invalide";
                }
            }
            

            //
            // Onglets cachés
            //

            List<string> masques = new List<string>();
            // Every tab item holds the UniformGrid built in the constructor, and every child of it
            // is a group CheckBox.
            foreach (TabItem ti in tcOnglets.Items)
            {
                UniformGrid content = ti.Content as UniformGrid;
                foreach (CheckBox cb in content.Children)
                {
                    if (cb.IsChecked == false)
                        masques.Add(cb.Tag.ToString());
                }
            }

            // Unchecked groups 3 and 7 give "3#7"; with none unchecked the setting becomes an
            // empty string.
            torriVan.Properties.Settings.Default.ongletsMasques = string.Join("#",masques);

            //
            // Erreurs
            //
            if (error_msg.Length > 0)
            {
                // Returning here leaves the window open and writes no other setting and no Save.
                MessageBox.Show(error_msg, "dox@ml",MessageBoxButton.OK);
                return;
            }

            // password de recall automatique
            if (pwdDoRecall.IsChecked == true)
                torriVan.Properties.Settings.Default.pwdTorecall = pwdToBeRecalled.Password;
            else
                torriVan.Properties.Settings.Default.pwdTorecall = "";
            
            // Indicatage
            if (tbSelectedFolder.Text.Length > 0)
                torriVan.Properties.Settings.Default.folderIndicatage = tbSelectedFolder.Text;
            else
                torriVan.Properties.Settings.Default.folderIndicatage = "C:\\";

            // Archives
            if (tbArchives.Text.Length > 0)
                torriVan.Properties.Settings.Default.folderArchives = tbArchives.Text;
            else
                torriVan.Properties.Settings.Default.folderArchives = "C:\\";

            // Bilan Horaire
            int timePrint = 5;
            // Empty text keeps 5; TryParse sets 0 on failure, and 0 is replaced with 5, so "abc"
            // and "0" both give 5 while "12" gives 12.
            if (flipShowedTimeTextBox.Text.Length > 0)
                int.TryParse(flipShowedTimeTextBox.Text, out timePrint);
            if (timePrint == 0) timePrint = 5;
            torriVan.Properties.Settings.Default.flipedShowTime = timePrint;
            if (flipAxises.SelectedValue != null)
                torriVan.Properties.Settings.Default.flipAxis = (FlipAxis)flipAxises.SelectedValue;

            // Couleurs de fond
            torriVan.Properties.Settings.Default.BackGroundColor = cbBrushes.SelectedValue.ToString();

            // AspasiaTo
            // aucune option pour aspasiaTo

            // Validation des propriétés
            torriVan.Properties.Settings.Default.Save();

            // Fermeture
            this.Close();
        }

        /// <summary>
        /// Same flow as the indicatage browse button, for the archives folder.
        /// </summary>
        private void buttonArchivesBrowse_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog myFolderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            myFolderBrowserDialog1.SelectedPath = Properties.Settings.Default.folderArchives;
            if (myFolderBrowserDialog1.ShowDialog().ToString() == "OK")
            {
                tbArchives.Text = myFolderBrowserDialog1.SelectedPath;
            }
        }

        private void sqlExecButton_Click(object sender, RoutedEventArgs e)
        {
            // Runs whatever text is in the box through DoDIU. On success it reports RowsAffected
            // and clears the box; any exception shows a generic message and keeps the text for
            // editing.
            if (sqlTextBox.Text.Length > 0)
            {
                SQL mySQL = new SQL("AlphaII", false);
                mySQL.CommandText = sqlTextBox.Text;
                try
                {
                    mySQL.DoDIU(true, "0");
                    MessageBox.Show("Opération réussie. " + mySQL.RowsAffected.ToString() + " lignes affectées.");
                    sqlTextBox.Text = "";
                }
                catch
                {
                    MessageBox.Show("Erreur d'exécution");
                }
            }

        }

        private void SeeStructDbButton_Click(object sender, RoutedEventArgs e)
        {
            // Opens the structure window modelessly; this window stays usable.
            formDBStruct F = new formDBStruct();
            F.Show();
        }

        private void UpdateUserBtn_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            // Tag "0" means a new user and inserts without asking; any other id is a loaded user
            // and needs confirmation first. A null Tag only writes a debug line.
            if (btn.Tag != null)
            {
                if (btn.Tag.ToString() != "0")
                {
                    if (MessageBox.Show("Voulez-vous vraiment modifier l'utilisateur n°" + btn.Tag.ToString() + " ?", "torriVan", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        UpdateUser();
                    }
                }
                else
                {
                    UpdateUser();
                }
            }
            else
            {
                System.Diagnostics.Debug.WriteLine("null");
            }
        }

        private void UpdateUser()
        {
            // Indexes: 0 first name, 1 name, 2 password, 3 active flag, 4 group, 5 encoding level.
            List<string> results = ConvertUserFormToData();

            // The password is the only required field; an empty one stops before any SQL.
            if (results[2].Length > 0)
            {
                Iamlcs.SQL mySQL = new Iamlcs.SQL("AlphaII", false);
                if (UpdateUserBtn.Tag.ToString() == "0")
                {
                    // The new id is computed inside the statement as the current maximum suGenID
                    // plus one.
                    mySQL.CommandText = "insert into suGen(sugenid,suGenFirstName,suGenName,suGenHoraire,suGenActif,suGenGrp,suGenEncodageLevel)\r\n                values((select max(sugenid) + 1 from sugen),'" + results[0] + "','" + results[1] + "','" + results[2] + "'," + results[3] + "," + results[4] + "," + results[5] + ")";
                    mySQL.DoDIU(true,"0");
                    MessageBox.Show("Utilisateur ajouté");
                }
                else
                {
                    mySQL.CommandText = "update suGen\r\n                set suGenFirstName='" + results[0] + "',\r\n                suGenName ='" + results[1] + "',\r\n                suGenHoraire ='" + results[2] + "',\r\n                suGenActif =" + results[3] + ",\r\n                suGenGrp =" + results[4] + ",\r\n                suGenEncodageLevel =" + results[5] + "\r\n                where suGenID =" + UpdateUserBtn.Tag.ToString();
                    mySQL.DoDIU(true,"0");
                    MessageBox.Show("Utilisateur modifié");
                }
                // Reloads the list so added or renamed users appear, returns to the new-user row,
                // and calls AdjustUserForm directly so the form is cleared even if no
                // SelectionChanged is raised.
                mySQL.CommandText = UsersListQuery;
                UsersListCB.ItemsSource = mySQL.GetDataTable().DefaultView;
                UsersListCB.SelectedValue = 0;
                AdjustUserForm();
            }
            else
            {
                MessageBox.Show("Le mot de passe ne peut pas être vide");
            }
        }

        private List<string> ConvertUserFormToData()
        {
            List<string> results = new List<string>();
            // Text fields have quotes doubled for embedding; flags become SQL literals: active -1
            // or 0, group 1 when CFTB is checked otherwise 3, level 1 or 0.
            results.Add(PrenomTB.Text.Replace("'", "''"));
            results.Add(NomTB.Text.Replace("'", "''"));
            results.Add(PwdTB.Text.Replace("'", "''"));
            results.Add(ActifCB.IsChecked == true ? "-1" : "0");
            results.Add(CFTB.IsChecked == true ? "1" : "3");
            results.Add(CLTB.IsChecked == true ? "1" : "0");

            return results;
        }



        private void AdjustUserForm()
        {
            // A non-zero id loads that user; null or "0" resets the form for a new user, with
            // active checked by default.
            if (UsersListCB.SelectedValue != null && UsersListCB.SelectedValue.ToString() != "0")
            {
                Iamlcs.SQL mySQL = new Iamlcs.SQL("AlphaII", false);
                mySQL.CommandText = "select suGenID, suGenFirstName, suGenName,suGenHoraire,suGenActif,suGenGrp,suGenEncodageLevel from suGen where sugenid = " + UsersListCB.SelectedValue.ToString();
                DataTable dt = mySQL.GetDataTable();
                // If the id matches no single row, the form keeps its previous contents and Tag.
                if (dt.Rows.Count == 1)
                {
                    DataRow dr = dt.Rows[0];
                    PrenomTB.Text = dr["suGenFirstName"].ToString();
                    NomTB.Text = dr["suGenName"].ToString();
                    PwdTB.Text = dr["suGenHoraire"].ToString();
                    // Flags are read back as the inverse of ConvertUserFormToData: active only for
                    // "-1", and any group other than 1 leaves CFTB unchecked.
                    ActifCB.IsChecked = dr["suGenActif"].ToString() == "-1";
                    CFTB.IsChecked = dr["suGenGrp"].ToString() == "1";
                    CLTB.IsChecked = dr["suGenEncodageLevel"].ToString() == "1";
                    // The Tag tells UpdateUser which row to update and UpdateUserBtn_Click whether
                    // to ask for confirmation.
                    UpdateUserBtn.Tag = dr["suGenID"].ToString();
                }
            }
            else
            {
                PrenomTB.Text = "";
                NomTB.Text = "";
                PwdTB.Text = "";
                ActifCB.IsChecked = true;
                CFTB.IsChecked = false;
                CLTB.IsChecked = false;
                UpdateUserBtn.Tag = "0";
            }
        }




    }
}
