/*
 * Shows the logged-in user's time-tracking balance as a month calendar of flipping tiles, with
 * labels for the year and month balance. drawYearReport builds a YearReport for the login stored
 * in application properties, caches it under "yearreport" and draws the requested month.
 * drawMonthCalendar reads that cached report, so it must only run after drawYearReport has stored
 * the report for the year being shown. Each month draw also rebuilds the month and year combo
 * boxes. changeMonthView handles both the previous/next buttons and the combo boxes, and
 * recomputes the year report only when the year changes.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using WPFCustomControls;
using System.Globalization;
using System.Net.NetworkInformation;
using Iamlcs;


namespace torriVan
{
    /// <summary>
    /// Logique d'interaction pour FormPointageBilan.xaml
    /// </summary>
   
    public partial class formPointageBilan : Window
    {
        /// <summary>
        /// Side of each square day tile in pixels. Every column takes this plus 2 for the 1-pixel
        /// margins, which is why the container is (98 + 2) * 7 = 700 wide.
        /// </summary>
        public int buttonDimension = 98;
        /// <summary>
        /// Height of the weekday header row above the tiles.
        /// </summary>
        public int dayNamesHeight = 30;
	
        public formPointageBilan()
        {
            InitializeComponent();
            int year = DateTime.Today.Year;
            int month = DateTime.Today.Month;

            this.containerDockPanel.Width = (buttonDimension + 2) * 7;
            // The window opens on the current month of the current year.
            drawYearReport(year, month);

        }

        /// <summary>
        /// Must run whenever the displayed year changes, because it replaces the cached report that
        /// drawMonthCalendar and later month changes read.
        /// </summary>
        public void drawYearReport(int year, int month)
        {
            YearReport yearReport = new YearReport(Application.Current.Properties["login"].ToString(), year);
            Application.Current.Properties["yearreport"] = yearReport;
            if (yearReport.TimeDifference.CompareTo(TimeSpan.Zero) < 0)
            {
                bilanDelAnnee.Foreground = Brushes.Red;
            }
            else
            {
                bilanDelAnnee.Foreground = Brushes.Green;
            }

            // Duration() gives the magnitude, so the sign is prefixed by hand and whole days fold
            // into hours. Example: a balance of minus 1 day 6h 15min shows "-30h15min", and zero
            // shows "0h0min" in green.
            bilanDelAnnee.Content = "Bilan année " + year.ToString() + " : " + (yearReport.TimeDifference < TimeSpan.Zero ? "-" : "") + (yearReport.TimeDifference.Duration().Days * 24 + yearReport.TimeDifference.Duration().Hours).ToString() 
                + "h" + yearReport.TimeDifference.Duration().Minutes.ToString() + "min";

            drawMonthCalendar(month);

        }
        public void drawMonthCalendar(int monthInt)
        {
            // Reads the report cached by drawYearReport. monthInt is 1-based while Months is
            // indexed from 0, so monthInt must lie between 1 and the number of months in the
            // report.
            YearReport yearReport = (YearReport)Application.Current.Properties["yearreport"];
            MonthReport monthReport = yearReport.Months[monthInt - 1];

            int year = monthReport.Year;

            // A red-indigo-violet gradient at half opacity marks days with a deficit; the green
            // gradient below marks days with no deficit.
            LinearGradientBrush redBrush = new LinearGradientBrush();
            GradientStop redGradientStop = new GradientStop();
            redGradientStop.Offset = 0.0;
            redGradientStop.Color = Colors.Red;
            redBrush.GradientStops.Add(redGradientStop);
            GradientStop redGradientStopMiddle = new GradientStop();
            redGradientStopMiddle.Offset = 0.5;
            redGradientStopMiddle.Color = Colors.Indigo;
            redBrush.GradientStops.Add(redGradientStopMiddle);
            GradientStop redGradientStop2 = new GradientStop();
            redGradientStop2.Offset = 1.0;
            redGradientStop2.Color = Colors.Violet;
            redBrush.GradientStops.Add(redGradientStop2);
            redBrush.Opacity = 0.5;

            LinearGradientBrush greenBrush = new LinearGradientBrush();
            GradientStop greenGradientStop = new GradientStop();
            greenGradientStop.Offset = 0.0;
            greenGradientStop.Color = Colors.Green;
            greenBrush.GradientStops.Add(greenGradientStop);
            GradientStop greenGradientStopMiddle = new GradientStop();
            greenGradientStopMiddle.Offset = 0.5;
            greenGradientStopMiddle.Color = Colors.LawnGreen;
            greenBrush.GradientStops.Add(greenGradientStopMiddle);
            GradientStop greenGradientStop2 = new GradientStop();
            greenGradientStop2.Offset = 1.0;
            greenGradientStop2.Color = Colors.GreenYellow;
            greenBrush.GradientStops.Add(greenGradientStop2);
            greenBrush.Opacity = 0.5;

            // Clearing removes both the weekday header and the previous month's tiles before they
            // are redrawn.
            this.monthWrapPanel.Children.Clear();

            // The header starts on Monday, matching the column offset computed for the first tile
            // below.
            string[] dayNames = { "lundi", "mardi", "mercredi", "jeudi", "vendredi", "samedi", "dimanche" };
            foreach (string dayName in dayNames)
            {
                Label dayNameLabel = new Label();
                dayNameLabel.HorizontalContentAlignment = HorizontalAlignment.Center;
                dayNameLabel.Width = this.buttonDimension;
                dayNameLabel.Height = dayNamesHeight;
                dayNameLabel.FontWeight = FontWeights.ExtraBold;
                dayNameLabel.Content = dayName;
                this.monthWrapPanel.Children.Add(dayNameLabel);
             }


            // Next is hidden on the current month, so the calendar never moves past it. Previous
            // is hidden on January 2013, the first month the year selector offers.
            if (year == DateTime.Today.Year && monthReport.Number == DateTime.Today.Month)
            {
                suivant.Visibility = Visibility.Hidden;
            }
            else
            {
                suivant.Visibility = Visibility.Visible;
            }
            if (year == 2013 && monthReport.Number == 1)
            {
                precedent.Visibility = Visibility.Hidden;
            }
            else
            {
                precedent.Visibility = Visibility.Visible;
            }

            // On vérifie le jour du 1er
            DateTime firstDayOfMonth;
            // The first day of the month is stored as text in the panel's Tag, and changeMonthView
            // parses it back to know which month is on screen.
            DateTime.TryParse(year+"/"+monthReport.Number.ToString() + "/1",out firstDayOfMonth);
            this.monthWrapPanel.Tag = firstDayOfMonth.ToString();
            int firstDayOfMonthInt;
            // Converts the Sunday-first DayOfWeek into a Monday-first column index from 0 to 6.
            // Example: a month starting on Wednesday (DayOfWeek 3) gives column 2, and Sunday
            // gives 6.
            if (firstDayOfMonth.DayOfWeek == DayOfWeek.Sunday)
            {
                firstDayOfMonthInt = 6;
            }
            else
            {
                firstDayOfMonthInt = Convert.ToInt32(firstDayOfMonth.DayOfWeek) - 1;
            }

            foreach (DayReport day in monthReport.Days)
            {

 
                #region Init Cartes
                // Each day gets a front face and a back face. The front grid is a 3 by 3 layout
                // holding the day number, balance, break time and day-off marks. The back dock
                // holds a button with the day's short message.
                Grid grid = new Grid();
                DockPanel dock = new DockPanel();

                grid.Background = Brushes.Azure;
                dock.Background = Brushes.Azure;
                grid.Width = this.buttonDimension;
                grid.Height = this.buttonDimension;
                dock.Width = this.buttonDimension;
                dock.Height = this.buttonDimension;
                for (int i = 0; i < 3; i++)
                {
                    RowDefinition rowDefinition = new RowDefinition();
                    grid.RowDefinitions.Add(rowDefinition);
                    ColumnDefinition columnDefinition = new ColumnDefinition();
                    grid.ColumnDefinitions.Add(columnDefinition);
                }

                Label legendaryDayNumber = new Label();
                legendaryDayNumber.Content = day.Number.ToString();
                legendaryDayNumber.FontWeight = FontWeights.ExtraBold;
                legendaryDayNumber.Margin = new Thickness(2, 2, 0, 0);
                Grid.SetColumn(legendaryDayNumber, 0);
                Grid.SetRow(legendaryDayNumber, 0);

                grid.Children.Add(legendaryDayNumber);
                #endregion Init Cartes

                // Weekends and days not yet reached get a grey front showing only the day number.
                if (day.IsWeekEndDay || day.IsNotPassedYet)
                {
                    grid.Background = Brushes.LightGray;
                }
                else
                {


                    Label legendaryCumulativeTime = new Label();
                    legendaryCumulativeTime.FontSize = 14;
                    legendaryCumulativeTime.FontWeight = FontWeights.ExtraBold;
                    legendaryCumulativeTime.HorizontalContentAlignment = HorizontalAlignment.Center;
                    Grid.SetColumnSpan(legendaryCumulativeTime, 3);
                    Grid.SetRow(legendaryCumulativeTime, 1);

                    // A negative difference is negated so its hours and minutes are positive.
                    // Today's tile keeps the azure background whatever its balance.
                    TimeSpan timeDifference = TimeSpan.Zero;
                    if (day.TimeDifference.CompareTo(TimeSpan.Zero) < 0)
                    {
                        legendaryCumulativeTime.Content = "-";
                        if (!day.IsToday)
                        {
                            grid.Background = redBrush;
                            dock.Background = redBrush;
                        }
                        timeDifference = day.TimeDifference.Negate();
                    }
                    else
                    {
                        if (day.TimeDifference.CompareTo(TimeSpan.Zero) > 0)
                        {
                            legendaryCumulativeTime.Content = "+";
                        }
                        if (!day.IsToday) 
                        {
                            grid.Background = greenBrush;
                            dock.Background = greenBrush;
                        }
                        timeDifference = day.TimeDifference;
                    }
                    // Hours appear only once the magnitude reaches one hour, but minutes are
                    // always shown. Example: plus 45 minutes shows "+45min" and plus exactly 1h
                    // shows "+1h0min". A zero balance leaves the label empty on a green tile.
                    if(day.TimeDifference.CompareTo(TimeSpan.Zero) != 0)
                    {
                        if (timeDifference.Days > 0 || timeDifference.Hours > 0)
                        {
                            legendaryCumulativeTime.Content = legendaryCumulativeTime.Content + (timeDifference.Days * 24 + timeDifference.Hours).ToString() + "h";
                        }
                        legendaryCumulativeTime.Content = legendaryCumulativeTime.Content + timeDifference.Minutes.ToString() + "min";
                        legendaryCumulativeTime.ToolTip = day.TimeDifference.ToString();
                    }
                    grid.Children.Add(legendaryCumulativeTime);


                    Label breakTime = new Label();
                    breakTime.FontSize = 10;
                    breakTime.FontWeight = FontWeights.ExtraBold;
                    breakTime.Margin = new Thickness(0, 0, 3, 0);
                    Grid.SetColumn(breakTime, 2);
                    Grid.SetRow(breakTime, 0);

                    // Break time is drawn top-right only for valid days with some working time,
                    // with hours on one line and minutes below.
                    if (day.IsValid && day.WorkingTime.CompareTo(TimeSpan.Zero) > 0)
                    {
                        ImageBrush pauseBrush = new ImageBrush();
                        pauseBrush.ImageSource = (ImageSource)Application.Current.Resources["pause"];
                        breakTime.Background = pauseBrush;
                        // The opacity is set on the brush just assigned, fading the pause image
                        // behind the text.
                        breakTime.Background.Opacity = 0.2;
                        if (day.BreakTime.Hours > 0)
                        {
                            breakTime.Content = breakTime.Content + day.BreakTime.Hours.ToString() + "h\n";
                        }
                        breakTime.Content = breakTime.Content + day.BreakTime.Minutes.ToString()+"m";
                        grid.Children.Add(breakTime);
                    }
                    
                    // Jours de congés
                    if (day.IsDayOff)
                    {
                        Label dayOffLogo = new Label();
                        dayOffLogo.Margin = new Thickness(0, 0, 0, 3);
                        Grid.SetRow(dayOffLogo, 2);
                        Grid.SetColumn(dayOffLogo, 0);

                        ImageBrush dayOffBrush = new ImageBrush();
                        // A single day-off entry shows its own icon and type name. Several entries
                        // collapse to the "autre_raison" icon and the "Divers" tooltip.
                        if (day.DayOffLogo.Count == 1)
                        {
                            dayOffBrush.ImageSource = (ImageSource)Application.Current.Resources[day.DayOffLogo[0]];
                        }
                        else
                        {
                            dayOffBrush.ImageSource = (ImageSource)Application.Current.Resources["autre_raison"];
                        }
                        if (day.DayOffType.Count == 1)
                        {
                            dayOffLogo.ToolTip = day.DayOffType[0];
                        }
                        else
                        {
                            dayOffLogo.ToolTip = "Divers";
                        }
                        dayOffLogo.Background = dayOffBrush;
                        dayOffLogo.Background.Opacity = 0.6;
                        grid.Children.Add(dayOffLogo);

                        if (day.DayOffComments.Count > 0)
                        {
                            Label dayOffComment = new Label();
                            Grid.SetColumn(dayOffComment, 2);
                            Grid.SetRow(dayOffComment, 2);
                            ImageBrush commentBrush = new ImageBrush();
                            commentBrush.ImageSource = (ImageSource)Application.Current.Resources["comment"];
                            // Non-empty comments are joined with newlines into the tooltip. The
                            // comment icon is added only if at least one comment has text.
                            StringBuilder comment = new StringBuilder("");
                            foreach (string s in day.DayOffComments)
                            {
                                if (s.Length > 0)
                                {
                                    if (comment.Length > 0)
                                    {
                                        comment.Append("\n");
                                    }
                                    comment.Append(s);
                                }
                            }
                            dayOffComment.ToolTip = comment.ToString();
                            dayOffComment.Background = commentBrush;
                            dayOffComment.Background.Opacity = 0.6;
                            if (comment.Length > 0)
                            {
                                grid.Children.Add(dayOffComment);
                            }
                        }
                    }

                }
                #region Button Day
                // On ajoute un bouton a la carte, pour les infos supplémentaires
                Button dayButton = new Button();
                dayButton.Padding = new Thickness(0);
                dayButton.BorderThickness = new Thickness(0);
                dayButton.Margin = new Thickness(0);

                Grid gridButton = new Grid();
                gridButton.Margin = new Thickness(0);
                gridButton.Height = this.buttonDimension;
                gridButton.Width = this.buttonDimension;
                for (int i = 0; i < 2; i++)
                {
                    RowDefinition rowDefinition = new RowDefinition();
                    if (i == 0) { rowDefinition.Height = new GridLength(25); }
                    gridButton.RowDefinitions.Add(rowDefinition);
                }

                Label legendaryDayNumberButton = new Label();
                legendaryDayNumberButton.Content = day.Number.ToString();
                legendaryDayNumberButton.FontWeight = FontWeights.ExtraBold;
                legendaryDayNumberButton.HorizontalAlignment = HorizontalAlignment.Left;
                Grid.SetColumn(legendaryDayNumberButton, 0);
                Grid.SetRow(legendaryDayNumberButton, 0);
                gridButton.Children.Add(legendaryDayNumberButton);

                 TextBlock dayInfo = new TextBlock();
                 dayInfo.Margin = new Thickness(2);
                 dayInfo.FontSize = 10;
                 dayInfo.TextWrapping = TextWrapping.Wrap;
                 dayInfo.Text = day.shortmessage;
                 dayInfo.HorizontalAlignment = HorizontalAlignment.Left;
                 Grid.SetRow(dayInfo, 1);
                 Grid.SetColumnSpan(dayInfo, 2);
                 gridButton.Children.Add(dayInfo);

                 dayButton.Content = gridButton;
                 // Tag carries the full message that buttonDay_Click shows, while the tile face
                 // only shows the short message.
                 dayButton.Tag = day.message;
                 dayButton.Background = Brushes.Transparent;
                dayButton.Click += new RoutedEventHandler(buttonDay_Click);
                dock.Children.Add(dayButton);
                #endregion Button Day

                // flipAxis and flipedShowTime come from the application settings. The last
                // argument is true for weekends, days not yet reached, and days with no working
                // time and no day off. Because && binds tighter than ||, the working-time test
                // pairs only with the day-off count.
                FlippingCustomTile flippingCustomTile = new FlippingCustomTile(this.buttonDimension, this.buttonDimension, grid, dock, torriVan.Properties.Settings.Default.flipAxis, torriVan.Properties.Settings.Default.flipedShowTime,
                    (day.IsWeekEndDay || day.IsNotPassedYet) || day.WorkingTime == TimeSpan.Zero && day.DayOffType.Count == 0);

                // Only the first tile is pushed right, by one column of buttonDimension + 2 = 100
                // px per weekday before it. The WrapPanel then places later days after it and
                // wraps after each week. Example: a Wednesday start shifts day 1 by 200 px.
                if (day.Number == 1)
                {
                    flippingCustomTile.Margin = new Thickness(firstDayOfMonthInt * (this.buttonDimension + 2), 1, 1, 1);
                }
                else
                {
                    flippingCustomTile.Margin = new Thickness(1);
                }

                this.monthWrapPanel.Children.Add(flippingCustomTile);
            }

	    if (monthReport.TimeDifference.CompareTo(TimeSpan.Zero) < 0)
            {
                bilanDuMois.Foreground = Brushes.Red;
            }
            else
            {
                bilanDuMois.Foreground = Brushes.Green;
            }

            // The month balance uses the same sign and hours-minutes format as the year balance.
            // The selectors are rebuilt after every month draw so they match the month on screen.
            bilanDuMois.Content = "Bilan du mois : " + (monthReport.TimeDifference < TimeSpan.Zero ? "-" : "") + (monthReport.TimeDifference.Duration().Days * 24 + monthReport.TimeDifference.Duration().Hours).ToString() + "h" + monthReport.TimeDifference.Duration().Minutes.ToString() + "min";
            drawFastMoveSelectors(year, monthInt);
        }

        /// <summary>
        /// Detaching changeMonthView first keeps the Clear and IsSelected calls below from firing
        /// it and redrawing in the middle of the rebuild. The handler is attached again at the end.
        /// </summary>
        private void drawFastMoveSelectors(int year, int month)
        {
            this.monthCbb.SelectionChanged -= new SelectionChangedEventHandler(this.changeMonthView);
            this.yearCbb.SelectionChanged -= new SelectionChangedEventHandler(this.changeMonthView);
            
            this.monthCbb.Items.Clear();
            this.yearCbb.Items.Clear();

            CultureInfo myCI = new CultureInfo("fr-BE", false);

            // For the current year the month list stops at the current month; earlier years list
            // all twelve months, with Tag holding the month number.
            int maxMonth = 12;
            if (year == DateTime.Today.Year)
            {
                maxMonth = DateTime.Today.Month;
            }

            for (int i = 1; i <= maxMonth; i++)
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Tag = i;
                item.Content = myCI.DateTimeFormat.GetMonthName(i);
                if (i == month)
                {
                    item.IsSelected = true;
                }
                this.monthCbb.Items.Add(item);
            }

            // Years start at 2013, the same lower bound at which the previous button is hidden,
            // and Tag holds the year as an integer.
            for (int i = 2013; i <= DateTime.Today.Year; i++)
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Tag = i;
                item.Content = i.ToString();
                if (i == year)
                {
                    item.IsSelected = true;
                }
                this.yearCbb.Items.Add(item);
            }
            
            this.monthCbb.SelectionChanged += new SelectionChangedEventHandler(this.changeMonthView);
            this.yearCbb.SelectionChanged += new SelectionChangedEventHandler(this.changeMonthView);
        }
        #region Events
        /// <summary>
        /// Change la vue du month et du year en fonction des valeurs des selecteurs month et year.
        /// </summary>
        private void changeMonthView(object sender, RoutedEventArgs e)
        {
            // Does nothing until a month has been drawn and its first day stored in the panel Tag.
            DateTime firstDayOfMonth = new DateTime();
            DateTime theMonth = new DateTime();
            int year = 0;
            int month = 0;

            if (this.monthWrapPanel.Tag != null)
            {
                DateTime.TryParse(this.monthWrapPanel.Tag.ToString(), out firstDayOfMonth);
                if (sender is Button)
                {
                    Button senderButton = sender as Button;
                    int addition = 0;
                    // Buttons are told apart by Name: "precedent" steps back one month and any
                    // other button steps forward one. AddMonths handles the year change, so
                    // stepping back from January lands on December of the previous year.
                    if (senderButton.Name == "precedent")
                    {
                        addition = -1;
                    }
                    else
                    {
                        addition = 1;
                    }
                    theMonth = firstDayOfMonth.AddMonths(addition);
                    year = theMonth.Year;
                    month = theMonth.Month;
                }
                else
                {
                    // Combo values are read as integers. A month later than the current one in the
                    // current year is clamped to the current month, for example when switching
                    // back to the current year while a later month is selected.
                    year = Convert.ToInt32(this.yearCbb.SelectedValue);
                    month = Convert.ToInt32(this.monthCbb.SelectedValue);
                    if (year == DateTime.Today.Year && month > DateTime.Today.Month)
                    {
                        month = DateTime.Today.Month;
                    }
                }

                // A new year needs a fresh YearReport, so drawYearReport runs. Within the same
                // year the cached report is reused and only the calendar is redrawn.
                if (year != firstDayOfMonth.Year)
                {
                    drawYearReport(year, month);
                }
                else
                {
                    drawMonthCalendar(month);
                }
            }
        }

        private void buttonDay_Click(object sender, RoutedEventArgs e)
        {
            Button b = sender as Button;
            // Only days with a non-empty message open a message box.
            if (b.Tag.ToString().Length > 0)
            {
                MessageBox.Show(b.Tag.ToString());
            }

        }
        #endregion Events
    }
}
