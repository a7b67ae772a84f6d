using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Iamlcs;
using System.Windows.Controls.Primitives;
using System.Data;

namespace torriVan
{
    public partial class formPointagePlus : Window
    {
        public formPointagePlus()
        {
            this.InitializeComponent();
            SQL sql = new SQL("AlphaII", false);
            // Type 3 is left out of the list; each item's Tag carries the type ID.
            sql.CommandText = "select cgsTypID,cgsTypTexte,cgsTypImage from cgsTyp where cgsTypID <>3 order by cgsTypTexte";
            foreach (DataRow dr in sql.GetDataTable().Rows)
            {
                ComboBoxItem item = new ComboBoxItem { Content = dr["cgsTypTexte"].ToString(), Tag = dr["cgsTypID"].ToString() };
                typeAbsenceCbb.Items.Add(item);
            }

            //chargement des fériés,fermetures en avance de départ
            sql.CommandText = "select cgsOffYear,cgsOffMonth,cgsOffDay from cgsOff where cgsOffYear in ("
                + DateTime.Today.Year.ToString() + "," + (DateTime.Today.Year + 1).ToString() + ")";

            // Only the current and next year are loaded, so closures in later years are not
            // blacked out.
            foreach (DataRow dr in sql.GetDataTable().Rows)
            {
                startDateDP.BlackoutDates.Add(new CalendarDateRange(new DateTime(Convert.ToInt32(dr["cgsOffYear"]), Convert.ToInt32(dr["cgsOffMonth"]), Convert.ToInt32(dr["cgsOffDay"])), new DateTime(Convert.ToInt32(dr["cgsOffYear"]), Convert.ToInt32(dr["cgsOffMonth"]), Convert.ToInt32(dr["cgsOffDay"]))));
                endDateDP.BlackoutDates.Add(new CalendarDateRange(new DateTime(Convert.ToInt32(dr["cgsOffYear"]), Convert.ToInt32(dr["cgsOffMonth"]), Convert.ToInt32(dr["cgsOffDay"])), new DateTime(Convert.ToInt32(dr["cgsOffYear"]), Convert.ToInt32(dr["cgsOffMonth"]), Convert.ToInt32(dr["cgsOffDay"]))));
            }
            // Today is preselected only when it is not a holiday or closure; a blacked-out date
            // cannot be selected.
            if (!startDateDP.BlackoutDates.Contains(DateTime.Today))
                startDateDP.SelectedDate = DateTime.Today;
            // The start picker reaches back 60 days so past absences can be entered.
            startDateDP.DisplayDateStart = DateTime.Today.Subtract(TimeSpan.FromDays(60));
            endDateDP.DisplayDateStart = DateTime.Today;
            // Minutes go from 1 to 59 and hours from 1 to 23; there is no 0 item, so no selection
            // counts as zero.
            for (int i = 1; i < 60; i++)
            {
                ComboBoxItem item = new ComboBoxItem { Content = i.ToString(), Tag = i.ToString() };
                minutes.Items.Add(item);
                if (i < 24)
                {
                    ComboBoxItem hourItem = new ComboBoxItem { Content = i.ToString(), Tag = i.ToString() };
                    hours.Items.Add(hourItem);
                }
            }
            tbPointageComment.ToolTip = "Tapez vos commentaires éventuels ici. Ne remplissez la durée ci-dessus que pour les absences de moins d'une journée.";
            tbPointageComment.FontStyle = FontStyles.Italic;
            tbPointageComment.Foreground = Brushes.Gray;
            Loaded += formPointagePlus_Loaded;
        }

        void formPointagePlus_Loaded(object sender, RoutedEventArgs e)
        {
            this.Left = SystemParameters.WorkArea.Width - this.ActualWidth;
            // Runs on Loaded because ActualWidth and ActualHeight are still 0 before layout. The
            // window sits in the bottom-right corner of the work area, raised by Tag pixels. A
            // null Tag converts to 0, so there is no offset.
            this.Top = SystemParameters.WorkArea.Height - this.ActualHeight - Convert.ToInt32(this.Tag);
        }
        private void tbPointageComment_GotFocus(object sender, RoutedEventArgs e)
        {
            tbPointageComment.FontStyle = FontStyles.Normal;
            tbPointageComment.Foreground = Brushes.Black;
            tbPointageComment.Text = "";
            // Unsubscribed after the first focus, so only the gray hint text is wiped and later
            // focus keeps what the user typed.
            tbPointageComment.GotFocus -= tbPointageComment_GotFocus;
        }

        private void bilanButton_Click(object sender, RoutedEventArgs e)
        {
            formPointageBilan f = new formPointageBilan();
            f.Show();
            // Hidden rather than closed, so the entered values remain if the window is shown
            // again.
            Hide();
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Duration and end date are exclusive: checking clears the end date, unchecking clears
            // hours and minutes.
            tbPointageMinutes.IsEnabled = dureeActivee.IsChecked.Value;
            endDateDP.IsEnabled = !dureeActivee.IsChecked.Value;
            if (dureeActivee.IsChecked == true)
                endDateDP.SelectedDate = null;
            else
            {
                hours.SelectedValue = null;
                minutes.SelectedValue = null;
            }
        }

        private void startDateDP_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (endDateDP.SelectedDate != null && startDateDP.SelectedDate != null)
            {
                // An end date on or before the start is dropped, including the same day. A one-day
                // absence is therefore saved with the end equal to the start by the validation
                // defaults.
                if (endDateDP.SelectedDate.Value.Subtract(startDateDP.SelectedDate.Value) <= TimeSpan.FromDays(0))
                    endDateDP.SelectedDate = null;
            }
            // The end picker cannot show dates before the start; a null start removes that limit.
            endDateDP.DisplayDateStart = startDateDP.SelectedDate;
        }

        private void endDateDP_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (endDateDP.SelectedDate != null && startDateDP.SelectedDate != null)
            {
                // A span of 30 days or more asks for confirmation; 1 March to 31 March is 30 days
                // and prompts. "No" resets the end to the start, which re-enters this handler with
                // a 0 difference and no prompt.
                if (endDateDP.SelectedDate.Value.Subtract(startDateDP.SelectedDate.Value) >= TimeSpan.FromDays(30))
                {
                    if (MessageBox.Show("La durée entrée dépasse 30 jours. Etes-vous sûr de vouloir continuer ?", "torriVan", MessageBoxButton.YesNo) == MessageBoxResult.No)
                        endDateDP.SelectedDate = startDateDP.SelectedDate;
                    else
                        startDateDP.DisplayDateEnd = endDateDP.SelectedDate;
                }
            }
        }

        private void validationButton_Click(object sender, RoutedEventArgs e)
        {
            if (startDateDP.SelectedDate == null)
                MessageBox.Show("Sélectionnez au moins une date.", "torriVan", MessageBoxButton.OK);
            else if (typeAbsenceCbb.SelectedValue == null)
                MessageBox.Show("Sélectionnez le type d'absence.", "torriVan", MessageBoxButton.OK);
            else if (dureeActivee.IsChecked == true && hours.SelectedValue == null && hours.Text.Length == 0 && minutes.SelectedValue == null)
            {
                MessageBox.Show("La case 'Activer la durée' est cochée. Entrez une durée (heures et/ou minutes) ou décochez-là", "torriVan", MessageBoxButton.OK);
            }
            else
            {
                string type = typeAbsenceCbb.SelectedValue.ToString();
                string year = startDateDP.SelectedDate.Value.Year.ToString();
                string month = startDateDP.SelectedDate.Value.Month.ToString();
                string day = startDateDP.SelectedDate.Value.Day.ToString();

                string finYear = year;
                string finMonth = month;
                string finDay = day;
                if (endDateDP.SelectedDate != null)
                {
                    finYear = endDateDP.SelectedDate.Value.Year.ToString();
                    finMonth = endDateDP.SelectedDate.Value.Month.ToString();
                    finDay = endDateDP.SelectedDate.Value.Day.ToString();
                }

                // Duration is stored in minutes, e.g. 2 h and 15 min gives 135. A selected hour
                // wins over typed text.
                string duree = "0";
                int dur = 0;
                if (dureeActivee.IsChecked == true)
                {
                    if (hours.SelectedValue != null)
                        dur += Convert.ToInt32(hours.SelectedValue.ToString()) * 60;
                    else if (hours.Text.Length > 0)
                        dur += Convert.ToInt32(hours.Text) * 60;
                    if (minutes.SelectedValue != null)
                        dur += Convert.ToInt32(minutes.SelectedValue.ToString());
                }
                duree = dur.ToString();

                StringBuilder result = new StringBuilder(typeAbsenceCbb.Text);
                // With no end date the end parts equal the start parts, so the summary reads "le"
                // for a single day.
                if (finDay == day && finMonth == month && finYear == year)
                    result.Append(" le " + day + "/" + month + "/" + year);
                else
                    result.Append(" du " + day + "/" + month + "/" + year + " au " + finDay + "/" + finMonth + "/" + finYear);

                // The duration part is shown only when the total is nonzero.
                if (duree != "0")
                {
                    result.Append(" (durée : ");
                    if (hours.SelectedValue != null)
                        result.Append(hours.SelectedValue.ToString() + "h");
                    else if (hours.Text.Length > 0)
                        result.Append(hours.Text + "h");
                    if (minutes.SelectedValue != null)
                        result.Append(minutes.SelectedValue.ToString() + "min");
                    result.Append(")");
                }

                if (tbPointageComment.Text.Length > 0)
                    result.Append("\nCommentaires : " + tbPointageComment.Text);

                result.Append("\nEnregistrer ?");

                if (MessageBox.Show(result.ToString(), "torriVan", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    SQL sql = new SQL("AlphaII", false);
                    sql.CommandText = "insert into conGes(conGesIDsuGen,conGesType,conGesYearD,conGesMonthD,conGesDayD "
                        + ",conGesYearF,conGesMonthF,conGesDayF,conGesDuree,conGesComm)Values("
                        + Application.Current.Properties["login"].ToString()
                        + "," + type + "," + year + "," + month + "," + day + "," + finYear + "," + finMonth + "," + finDay + "," + duree + ",'" + tbPointageComment.Text.Replace("'", "''") + "')";

                    sql.DoDIU(false, Application.Current.Properties["login"].ToString());
                    // The form closes only after the insert call returns; "No" on the summary
                    // keeps everything for editing.
                    Close();
                }
            }
        }

        // si écriture manuelle, ne contient que des chiffres
        private void tbPointageMinutes_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if ((e.Key < Key.D0 || e.Key > Key.D9) && (e.Key < Key.NumPad0 || e.Key > Key.NumPad9) && e.Key != Key.LeftShift && e.Key != Key.RightShift && e.Key!=Key.CapsLock
                && e.Key != Key.Back && e.Key != Key.Delete && e.Key != Key.Tab && (e.Key < Key.Left || e.Key > Key.Down))
            {
                MessageBox.Show("Cette zone ne peut contenir que des chiffres.");
                e.Handled = true;
            }
        }

        private void typeAbsenceCbb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (typeAbsenceCbb.SelectedValue != null )
            {
                 // Type "10" disables validation until the section password matches.
                 if(typeAbsenceCbb.SelectedValue.ToString() == "10")
                 {
                     signatureChefSection.Visibility = Visibility.Visible;
                     validationButton.IsEnabled = false;
                 }
                 else
                 {
                    signatureChefSection.Visibility = Visibility.Hidden;
                    validationButton.IsEnabled = true;
                 }
            }
        }

        private void signatureChefSection_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Checked on every key release, so validation and editable hours follow the current
            // password text.
            if(signatureChefSection.Password == "PASSWORD_PLACEHOLDER"){
                hours.IsEditable = true;
                validationButton.IsEnabled = true;
            }
            else
            {
                validationButton.IsEnabled = false;
                hours.IsEditable = false;
            }

        }
    }
}
