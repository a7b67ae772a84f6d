/*
 * Builds an administrator's yearly time-tracking tree for a chosen year. The year combo box lists
 * the years from 2012 to the current one, and changing its selection clears the tree view and
 * refills it. Filling runs one employee query and builds a YearReport per employee. Month and day
 * nodes are nested under each employee, and each header carries a label coloured and suffixed by
 * ManageTimeDifferenceInLabel. Day nodes expand to contract time, clock punches, worked and break
 * time and day-off entries, and every day header also carries one icon per day-off type.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Data;
using System.Globalization;
using Iamlcs;
using Microsoft.Win32;
using System.CodeDom;

namespace torriVan
{
    /// <summary>
    /// Logique d'interaction pour FormPointageAdmin.xaml
    /// </summary>
    public partial class formPointageAdmin : Window
    {
        /// <summary>
        /// Only fills the year selector; the constructor never fills the tree itself.
        /// annees_SelectionChanged rebuilds the tree when the selection changes, so a year argument
        /// matching no item leaves nothing selected.
        /// </summary>
        public formPointageAdmin(string year)
        {
            InitializeComponent();
            // The range is inclusive, and Tag and Content both hold the year as text. The item
            // whose text equals the year argument starts selected.
            for (int i = 2012; i <= DateTime.Now.Year; i++)
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Content = i.ToString();
                item.Tag = i.ToString();
                if(i.ToString()==year)
                {
                    item.IsSelected = true;
                }
                this.annees.Items.Add(item);
            }
        }

        /// <summary>
        /// Runs one database query, then builds every node in memory. year must parse as an integer
        /// because it feeds both YearReport and the DateTime of each day node.
        /// </summary>
        private void fillTreeview(string year)
        {
            // The French (Belgium) culture, not the user's, supplies the month and weekday names
            // shown in the tree.
            CultureInfo myCI = new CultureInfo("fr-BE", false);

            SQL dBAlphaII = new SQL("AlphaII");
            // Selects distinct active employees with suGenDirection equal to zero, sorted by last
            // name. The inner join drops anyone with no suQuo row.
            dBAlphaII.CommandText = "select distinct suGenID,suGenFirstName,suGenName from suGen \r\n            " +
            "inner join suQuo on suGen.suGenID=suQuo.suQuoIDsuGen\r\n            " +
            "where suGenActif=-1 and suGenDirection=0 \r\n" +
            "            order by suGenName";
            DataTable tableEmployee = dBAlphaII.GetDataTable();

            foreach (DataRow rowEmployee in tableEmployee.Rows)
            {
                TreeViewItem employee = new TreeViewItem();
                YearReport yearReport = new YearReport(rowEmployee["suGenID"].ToString(), Convert.ToInt32(year));

                Label employeeLabel = new Label();
                employeeLabel.Content = rowEmployee["suGenName"].ToString() + " " + rowEmployee["suGenFirstName"].ToString();
                // Employee and month labels always go through ManageTimeDifferenceInLabel, so they
                // turn green even when the balance is zero.
                ManageTimeDifferenceInLabel(employeeLabel, yearReport.TimeDifference);

                employee.Header = employeeLabel;

                foreach (MonthReport monthReport in yearReport.Months)
                {
                    TreeViewItem month = new TreeViewItem();
                    Label monthLabel = new Label();
                    monthLabel.Content = myCI.DateTimeFormat.GetMonthName(monthReport.Number);
                    ManageTimeDifferenceInLabel(monthLabel, monthReport.TimeDifference);
                    month.Header = monthLabel;

                    foreach (DayReport dayReport in monthReport.Days)
                    {
                        TreeViewItem day = new TreeViewItem();
                        // Used only to get the weekday name. dayReport.Number must be a valid day
                        // of that month, otherwise the DateTime constructor throws.
                        DateTime theDay = new DateTime(Convert.ToInt32(year), monthReport.Number, dayReport.Number);

                        StackPanel sp = new StackPanel();
                        sp.Orientation = Orientation.Horizontal;
                        Label dayLabel = new Label();
                        dayLabel.Padding = new Thickness(0);
                        dayLabel.Margin = new Thickness(0, 0, 10, 0);
                        dayLabel.Content = myCI.DateTimeFormat.GetDayName(theDay.DayOfWeek) + " " + dayReport.Number.ToString();
                        // Details are added only for weekdays with a non-zero balance. A balanced
                        // day or a weekend keeps a plain, uncoloured label and gets no child
                        // nodes, though its day-off icons are still added further down.
                        if (!dayReport.IsWeekEndDay && dayReport.TimeDifference.CompareTo(TimeSpan.Zero) != 0)
                        {
                            ManageTimeDifferenceInLabel(dayLabel, dayReport.TimeDifference);

                            if (dayReport.ContractTime.CompareTo(TimeSpan.Zero) > 0)
                            {
                                TreeViewItem contractTime = new TreeViewItem();
                                contractTime.Header = "Durée contractuelle : " + dayReport.ContractTime.ToString();
                                day.Items.Add(contractTime);
                            }
                            // Clics holds four punch times in order: arrival, break start, break
                            // return, departure. A zero entry means no punch and is skipped, and
                            // Clics must have at least four entries.
                            for (int i = 0; i < 4; i++)
                            {
                                if (dayReport.Clics[i].CompareTo(TimeSpan.Zero) > 0)
                                {
                                    TreeViewItem clic = new TreeViewItem();

                                    switch (i)
                                    {
                                        case 0:
                                            clic.Header = "Arrivée";
                                            break;
                                        case 1:
                                            clic.Header = "Départ pause";
                                            break;
                                        case 2:
                                            clic.Header = "Retour pause";
                                            break;
                                        case 3:
                                            clic.Header = "Départ";
                                            break;
                                    }
                                    clic.Header = clic.Header + " : " + dayReport.Clics[i].ToString();
                                    day.Items.Add(clic);
                                }
                            }

                            // Break time is listed only when the day is not flagged as without
                            // pause, and only under a valid day with some working time.
                            if (dayReport.IsValid && dayReport.WorkingTime.CompareTo(TimeSpan.Zero) > 0)
                            {
                                TreeViewItem workingTime = new TreeViewItem();
                                workingTime.Header = "Prestations : " + dayReport.WorkingTime.ToString();
                                day.Items.Add(workingTime);
                                if (!dayReport.IsWithoutPause)
                                {
                                    TreeViewItem breakTime = new TreeViewItem();
                                    breakTime.Header = "Pause : " + dayReport.BreakTime.ToString();
                                    day.Items.Add(breakTime);
                                }

                            }
                            // Jours de congé
                            for (int i = 0; i < dayReport.DayOffType.Count; i++)
                            {
                                // DayOffDuration and DayOffComments are read at the same index as
                                // DayOffType, so the three lists are treated as parallel.
                                TreeViewItem dayOff = new TreeViewItem();
                                dayOff.Header = dayReport.DayOffType[i];

                                // On n'affiche pas les heures d'une journée complète ou sans durée,
                                // sauf pour une mission, une autre raison ou une rectification par le chef de section
                                if (!((dayReport.DayOffDuration[i].CompareTo(dayReport.ContractTime) >= 0 || dayReport.DayOffDuration[i].CompareTo(TimeSpan.Zero) == 0)
                                    && dayReport.DayOffType[i] != "Mission" && dayReport.DayOffType[i] != "Autre raison") || dayReport.DayOffType[i] == "Rectification par le chef de section")
                                {
                                    // Example with a contract time of 8h: a 4h leave shows " :
                                    // 04:00:00", while an 8h or zero-length leave shows only its
                                    // type. Mission, Autre raison and Rectification par le chef de
                                    // section show their duration in every case.
                                    dayOff.Header = dayOff.Header + " : " + dayReport.DayOffDuration[i].ToString();
                                }
                                if (dayReport.DayOffComments[i].Length > 0)
                                {
                                    dayOff.Header = dayOff.Header + " (" + dayReport.DayOffComments[i] + ")";
                                }

                                day.Items.Add(dayOff);
                            }

                        }
                        sp.Children.Add(dayLabel);
                        for (int i = 0; i < dayReport.DayOffType.Count; i++)
                        {
                            Image img = new Image();
                            // Icons are looked up in the application resources under the
                            // DayOffLogo key at the same index, with the type name as tooltip.
                            img.Source = (ImageSource)Application.Current.Resources[dayReport.DayOffLogo[i]];
                            img.Height = 15;
                            img.ToolTip = dayReport.DayOffType[i];
                            sp.Children.Add(img);
                        }
                        day.Header = sp;
                        month.Items.Add(day);
                    }
                    employee.Items.Add(month);
                }
                this.TVEmployees.Items.Add(employee);
            }
        }

        /// <summary>
        /// Colours the label red for a negative difference and green otherwise. It then appends " :
        /// ", a sign and the magnitude in hours and minutes, folding whole days into hours and
        /// ignoring seconds. Example: minus 1 day 2h 5min becomes " : -26h5min", plus exactly 3h
        /// becomes " : +3h", and zero adds nothing.
        /// </summary>
        public void ManageTimeDifferenceInLabel(Label label, TimeSpan timedifference)
        {
            if (timedifference.CompareTo(TimeSpan.Zero) < 0)
            {
                label.Foreground = Brushes.Red;
            }
            else
            {
                label.Foreground = Brushes.Green;
            }
            if (timedifference.CompareTo(TimeSpan.Zero) != 0)
            {
                label.Content = label.Content + " : ";
                if (timedifference.CompareTo(TimeSpan.Zero) > 0)
                {
                    label.Content = label.Content + "+";
                }
                else
                {
                    label.Content = label.Content + "-";
                    // Negating before splitting keeps Hours and Minutes positive, so the sign is
                    // written only once.
                    timedifference = timedifference.Negate();
                }
                int hours = timedifference.Days * 24 + timedifference.Hours;
                if (hours != 0)
                {
                    label.Content = label.Content + hours.ToString() + "h";
                }
                // A difference under one minute still gets " : +" or " : -" with no number after
                // it, because both the hours and minutes parts are skipped.
                if (timedifference.Minutes != 0)
                {
                    label.Content = label.Content + timedifference.Minutes.ToString() + "min";
                }
            }
        }

        private void annees_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The wait cursor covers the whole rebuild. Clearing first stops the previous year's
            // employees from staying in the tree alongside the new ones.
            Mouse.OverrideCursor = Cursors.Wait;
            this.TVEmployees.Items.Clear();
            fillTreeview(annees.SelectedValue.ToString());
            Mouse.OverrideCursor = null;
        }
    }
}
