/*
 * Serves as a small launcher window placed in the bottom-right corner of the work area, with a
 * notification-area icon that brings it back. Its buttons open the encoding, newsletter,
 * preferences and loan windows. Their visibility comes from application settings and from the
 * "hebdo" and "direction" values in Application.Current.Properties. For users whose "direction" is
 * "0", the time-clock button records the day's arrival, break and departure in the horAir table,
 * one step per click, and quitting warns when that record looks incomplete. Other users open an
 * administration window instead.
 */
using Iamlcs;
using System;
using System.Data;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace torriVan
{
    /// <summary>
    /// Logique d'interaction pour formSelection.xaml
    /// </summary>
    public partial class formSelection : Window
    {
        /// <summary>
        /// Tray icon created with the window and shown in Loaded. Clicking it restores the window,
        /// and quit_Click hides it before shutting down.
        /// </summary>
        public System.Windows.Forms.NotifyIcon ni = new System.Windows.Forms.NotifyIcon();

        public formSelection()
        {
            this.InitializeComponent();
            // Two-line caption: the name first, then the login followed by the machine name in
            // parentheses.
            this.nom.Content = Application.Current.Properties["nom"].ToString() + "\n" + Application.Current.Properties["login"].ToString() + " (" + Environment.MachineName + ")";

            // The time-clock button is hidden only when both "hebdo" and "direction" are "0".
            if (Application.Current.Properties["hebdo"].ToString() == "0" && Application.Current.Properties["direction"].ToString() == "0")
            {
                clicHoraire.Visibility = Visibility.Hidden;
            }

            if (Application.Current.Properties["direction"].ToString() == "0")
            {
                // Right-click opens the extra time-clock window only for users whose "direction"
                // is "0".
                clicHoraire.MouseRightButtonUp += new
           MouseButtonEventHandler(clicHoraire_showComments);
            }
            // Each launcher button follows its own setting, converted through the ToVisibility
            // extension.
            gotoEncodage.Visibility = Properties.Settings.Default.archivesIsVisible.ToVisibility();
            gotoAspasia.Visibility = Properties.Settings.Default.aspasiaIsVisible.ToVisibility();
            gotoAspasiaO.Visibility = Properties.Settings.Default.aspasiaTOIsVisible.ToVisibility();
            // Hidden regardless of settings, as is sdlLoan below.
            gotoIndicatage.Visibility = Visibility.Hidden;
            gotoNwLtr.Visibility = Properties.Settings.Default.newsletterIsVisible.ToVisibility();
            gotoAdresses.Visibility = Properties.Settings.Default.adressesIsVisible.ToVisibility();
            sdlLoan.Visibility = Visibility.Hidden;
            gotoIsadg.Visibility = Properties.Settings.Default.isadgIsVisible.ToVisibility();

            Loaded += FormSelection_Loaded;
        }

        private void FormSelection_Loaded(object sender, RoutedEventArgs e)
        {
            // ActualWidth and ActualHeight are known only after layout, which is why positioning
            // waits for Loaded. The window then sits flush against the bottom-right corner of the
            // work area, which excludes the taskbar.
            this.Left = SystemParameters.WorkArea.Width - this.ActualWidth;
            this.Top = SystemParameters.WorkArea.Height - this.ActualHeight;

            this.ni.Icon = Properties.Resources.torrivanIco;
            this.ni.Visible = true;
            // Clicking the tray icon shows, activates and un-minimises the window.
            this.ni.Click +=
                delegate (object sender2, EventArgs args) {
                    this.Show();
                    this.Activate();
                    this.WindowState = WindowState.Normal;
                };

        }

        private void gotoIndicatage_Click(object sender, RoutedEventArgs e)
        {
            formIndicatage FormIndicatage = new formIndicatage();
            FormIndicatage.Show();
        }

        private void clicHoraire_Click(object sender, RoutedEventArgs e)
        {
            if (Application.Current.Properties["direction"].ToString() == "0")
            {
                var sb = new StringBuilder("Situation horaire de la journée pour " + Application.Current.Properties["nom"].ToString() + " :\n");
                var commands = new StringBuilder("");
                string time = "";
                DateTime now = DateTime.Now;
                SQL sql = new SQL("AlphaII", false);
                // Loads today's horAir row for the logged-in user, matched on the year, month and
                // day numbers; only the first returned row is used below.
                sql.CommandText = "select * from horAir where horIDsuGen=" + Application.Current.Properties["login"].ToString() + " and horYear=" + System.DateTime.Now.Year.ToString() + " and horMonth=" + System.DateTime.Now.Month.ToString() + " and horDay=" + System.DateTime.Now.Day.ToString() + "";
                DataTable clics = sql.GetDataTable();
                // Each click performs the next step based on the stored columns. With no row, the
                // click is the arrival, so a row is inserted with horTime1. The next click writes
                // the break start into horTime4. The click after that moves it to horTime2, clears
                // horTime4 and writes the return into horTime3. Once horTime3 is set, each click
                // writes the departure into horTime4, replacing any earlier value.
                if (clics.Rows.Count == 0)
                {
                    time = now.ToLongTimeString();
                    sb.Append("Arrivée : " + time);
                    // The week number uses the current culture's calendar with the
                    // first-four-day-week rule and Sunday as the first day.
                    commands.Append("insert into horAir(horIDsuGen,horYear,horMonth,horDay,horWeek,horTime1) values(" + Application.Current.Properties["login"].ToString() + "," + System.DateTime.Now.Year.ToString() + "," + System.DateTime.Now.Month.ToString() + "," + System.DateTime.Now.Day.ToString() + "," + CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(System.DateTime.Now, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Sunday) + ",'" + time + "')");
                }
                else
                {
                    // Both checks below read the row as it was fetched, not as the pending updates
                    // would leave it.
                    if (clics.Rows[0]["horTime2"].ToString().Length == 0)
                    {
                        time = now.ToLongTimeString();
                        if (clics.Rows[0]["horTime4"].ToString().Length == 0)
                        {
                            sb.Append("Arrivée : " + clics.Rows[0]["horTime1"].ToString() + "\nDépart (pause) : " + time);
                            commands.Append("update horAir set horTime4='" + time + "' where horIDsuGen=" + Application.Current.Properties["login"].ToString() + " and horYear=" + System.DateTime.Now.Year.ToString() + " and horMonth=" + System.DateTime.Now.Month.ToString() + " and horDay=" + System.DateTime.Now.Day.ToString() + "");
                        }
                        else
                        {
                            sb.Append("Arrivée : " + clics.Rows[0]["horTime1"].ToString() + "\nDépart pause : " + clics.Rows[0]["horTime4"].ToString() + "\nRetour pause : " + time);
                            // These three updates run together, separated by semicolons. The break
                            // start moves from horTime4 to horTime2, which frees horTime4 for the
                            // final departure.
                            commands.Append("update horAir set horTime2=horTime4 where horIDsuGen=" + Application.Current.Properties["login"].ToString() + " and horYear=" + System.DateTime.Now.Year.ToString() + " and horMonth=" + System.DateTime.Now.Month.ToString() + " and horDay=" + System.DateTime.Now.Day.ToString() + ";");
                            commands.Append("update horAir set horTime4=null where horIDsuGen=" + Application.Current.Properties["login"].ToString() + " and horYear=" + System.DateTime.Now.Year.ToString() + " and horMonth=" + System.DateTime.Now.Month.ToString() + " and horDay=" + System.DateTime.Now.Day.ToString() + ";");
                            commands.Append("update horAir set horTime3='" + time + "' where horIDsuGen=" + Application.Current.Properties["login"].ToString() + " and horYear=" + System.DateTime.Now.Year.ToString() + " and horMonth=" + System.DateTime.Now.Month.ToString() + " and horDay=" + System.DateTime.Now.Day.ToString() + ";");
                        }
                    }
                    if (clics.Rows[0]["horTime3"].ToString().Length > 0)
                    {
                        time = now.ToLongTimeString();
                        sb.Append("Arrivée : " + clics.Rows[0]["horTime1"].ToString() + "\nDépart pause : " + clics.Rows[0]["horTime2"].ToString() + "\nRetour pause : " + clics.Rows[0]["horTime3"].ToString() + "\nDépart : " + time);
                        commands.Append("update horAir set horTime4='" + time + "' where horIDsuGen=" + Application.Current.Properties["login"].ToString() + " and horYear=" + System.DateTime.Now.Year.ToString() + " and horMonth=" + System.DateTime.Now.Month.ToString() + " and horDay=" + System.DateTime.Now.Day.ToString() + ";");
                    }
                }
                // Nothing is written until the user confirms; Cancel discards the built commands.
                sb.Append("\nCliquez sur 'OK' pour confirmer.");
                MessageBoxResult result = MessageBox.Show(sb.ToString(), "dox@ML", MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.OK)
                {
                    sql.CommandText = commands.ToString();
                    // All collected statements go out as one command text.
                    sql.DoDIU(false, Application.Current.Properties["login"].ToString());
                }
            }
            else
            {
                // Users whose "direction" is not "0" get the administration window for the current
                // year instead of a clock step.
                formPointageAdmin FormPointage = new formPointageAdmin(System.DateTime.Now.Year.ToString());
                FormPointage.Show();
            }
        }

        private void quit_Click(object sender, RoutedEventArgs e)
        {
            var r = MessageBoxResult.Yes;
            // Only users with a "hebdo" value and a "direction" of "0" are checked. With no row
            // today or an empty horTime4, which is also the case right after a break return,
            // quitting needs an explicit Yes.
            if (Application.Current.Properties["hebdo"] != null && Application.Current.Properties["direction"].ToString() == "0")
            {
                SQL sql = new SQL("AlphaII", false);
                sql.CommandText = "select * from horAir where horIDsuGen=" + Application.Current.Properties["login"].ToString() + " and horYear=" + System.DateTime.Now.Year.ToString() + " and horMonth=" + System.DateTime.Now.Month.ToString() + " and horDay=" + System.DateTime.Now.Day.ToString() + "";
                DataTable clics = sql.GetDataTable();
                if (clics.Rows.Count == 0 || clics.Rows[0]["horTime4"].ToString().Length == 0)
                {
                    r = MessageBox.Show("Votre pointage du jour semble incomplet. Etes-vous sûr de vouloir quitter ?", "dox@ml", MessageBoxButton.YesNo, MessageBoxImage.Hand);
                }
            }
            if (r == MessageBoxResult.Yes)
            {
                // Hides the tray icon before shutdown so it does not linger in the notification
                // area.
                this.ni.Visible = false;
                Application.Current.Shutdown();
            }
        }

        private void clicHoraire_showComments(object sender, RoutedEventArgs e)
        {
            formPointagePlus FormPointage = new formPointagePlus();
            // Passes this window's height to the new form through Tag.
            FormPointage.Tag = this.Height;
            FormPointage.Show();
        }

        private void preferences_Click(object sender, RoutedEventArgs e)
        {
            formPrefs FormPreferences = new formPrefs();
            FormPreferences.Show();
        }

        private void gotoNwLtr_Click(object sender, RoutedEventArgs e)
        {
            ServiceReference1.MailManagementClient client = new ServiceReference1.MailManagementClient();
            // Synchronous call with the "#Last" criterion. The first reply element is passed on as
            // docid, and the client is closed before the form opens.
            string docid = client.DoOperations("Get", "Newsletter", "#Last")[0];
            client.Close();
            formNewsLetter FormNewsLetter = new formNewsLetter(docid);
            FormNewsLetter.Show();
        }

        private void gotoEncodage_Click(object sender, RoutedEventArgs e)
        {
            // Each encoding button opens the same formEncodage2 window with a different first
            // argument and null for the other two.
            formEncodage2 FormEncodage = new formEncodage2("2", null, null);
            FormEncodage.Show();
        }



        private void gotoAspasia_Click(object sender, RoutedEventArgs e)
        {
            formEncodage2 FormEncodageAspasia = new formEncodage2("10", null, null);
            FormEncodageAspasia.Show();
        }

        private void gotoAdresses_Click(object sender, RoutedEventArgs e)
        {
            formEncodage2 FormEncodageAdresses = new formEncodage2("4", null, null);
            FormEncodageAdresses.Show();
        }

        private void gotoAspasiaO_Click(object sender, RoutedEventArgs e)
        {
            formEncodage2 FormEncodageAspasiaO = new formEncodage2("11", null, null);
            FormEncodageAspasiaO.Show();
        }

        private void gotoIsadg_Click(object sender, RoutedEventArgs e)
        {
            formIsadg2 FormIsadg = new formIsadg2(null, null);
            FormIsadg.Show();
        }

        private void sdlLoan_Click(object sender, RoutedEventArgs e)
        {
            formSDL FormSDL = new formSDL();
            FormSDL.Show();
        }
    }
}
