/*
 * Drives a window for recording and finding numbered entries, each with up to six recipients and
 * six subjects, backed by the tables queried through the SQL helper. principale_Loaded builds the
 * search and entry forms in code. searchButton_Click turns the search form into a WHERE clause and
 * renders each matching row through noticeGrid. addButton_Click either inserts a new entry or,
 * after an update button has put the form in modify mode through dupliquer_Click, rewrites an
 * existing one. Each result card's buttons lead to delete, copy-into-form, modify, file lookup on
 * disk, and address lookup. Typing in the editable boxes queries the database for completions.
 */
using Iamlcs;
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Diagnostics;
using System.Windows.Media;
using System.Windows.Input;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Windows.Controls;
using torriVan.Properties;

namespace torriVan
{
    public partial class formIndicatage : Window
    {
        /// <summary>
        /// Passed as the first argument to every DoDIU call in this window, so it applies to
        /// inserts, updates and deletes alike. It starts false, and nothing in this class assigns
        /// it.
        /// </summary>
        public bool SyncActivated = false;

        public formIndicatage()
        {
            this.InitializeComponent();

            // The title shows the session's initials, taken from the application-wide Properties
            // bag, together with today's short date. The same "initiales" entry later becomes the
            // suffix of new entry numbers and decides whether delete buttons are enabled.
            Title = "Indicatage - " + Application.Current.Properties["initiales"] + " - " + DateTime.Now.Date.ToShortDateString();
            // All the dynamic controls are built on Loaded rather than in the constructor. By then
            // the XAML panels searchForm and addForm exist and can receive children.
            this.Loaded += new System.Windows.RoutedEventHandler(this.principale_Loaded);
        }

        public void principale_Loaded(object sender, RoutedEventArgs e)
        {
            // Years run from the current year down to 2010, newest first, because the loop stops
            // once i reaches 2009.
            for (int i = DateTime.Now.Year; i > 2009; i--)
            {
                ComboBoxItem cbx = new ComboBoxItem();
                cbx.Content = i.ToString();
                annee.Items.Add(cbx);
            }

            for (int i = 1; i < 13; i++)
            {
                ComboBoxItem cbx = new ComboBoxItem();
                cbx.Content = i.ToString();
                mois.Items.Add(cbx);
            }

            for (int i = 1; i < 32; i++)
            {
                ComboBoxItem cbx = new ComboBoxItem();
                cbx.Content = i.ToString();
                jour.Items.Add(cbx);
            }

            //récupérer les initiales de l'agence
            SQL sub = new SQL("AlphaII", false);
            // Only non-empty initials are listed, sorted alphabetically. The chosen value is
            // matched against indID when searching.
            sub.CommandText = "select suGenInitiales from suGen where len(suGenInitiales)>0 order by suGenInitiales";
            DataTable initials = sub.GetDataTable();
            foreach (DataRow drinit in initials.Rows)
            {
                ComboBoxItem cbx = new ComboBoxItem();
                cbx.Content = drinit["suGenInitiales"].ToString();
                initiales.Items.Add(cbx);
            }

            // This builds four search rows in grid rows 1 to 4. Each row pairs a field selector
            // named searchFieldN in column 0 with an editable text box named searchTextN in column
            // 1. The shared index N is what later links a text box to its selector.
            for (int i = 1; i < 5; i++)
            {
                ComboBox cbx = new ComboBox();
                cbx.Name = "searchField" + i.ToString();
                cbx.Margin = new Thickness(3);
                cbx.Background = Brushes.Transparent;
                Grid.SetColumn(cbx, 0);
                Grid.SetRow(cbx, i);
                ComboBoxItem cbxi1 = new ComboBoxItem();
                cbxi1.Content = "numéro";
                ComboBoxItem cbxi2 = new ComboBoxItem();
                cbxi2.Content = "destinataire";
                ComboBoxItem cbxi3 = new ComboBoxItem();
                cbxi3.Content = "sujet";
                // The default field is numéro for row 1, sujet for row 4, and destinataire for
                // rows 2 and 3. The items are still added in the order destinataire, sujet,
                // numéro, so the list order differs from the default choice.
                switch (i)
                {
                    case 1:
                        cbxi1.IsSelected = true;
                        break;
                    case 4:
                        cbxi3.IsSelected = true;
                        break;
                    default:
                        cbxi2.IsSelected = true;
                        break;
                }
                cbx.Items.Add(cbxi2);
                cbx.Items.Add(cbxi3);
                cbx.Items.Add(cbxi1);
                // Taking the selectors out of the tab order lets Tab move directly from one search
                // text box to the next.
                cbx.IsTabStop = false;
                searchForm.Children.Add(cbx);
                ComboBox search = new ComboBox();
                search.Name = "searchText" + i.ToString();
                search.Margin = new Thickness(3);
                // The Tag holds the row index as text, for example "2". searchButton_Click and
                // search_TextInput append it to "searchField" to find the matching selector. It
                // also lets search_TextInput tell these boxes apart from the add-form boxes, whose
                // Tag is a field name.
                search.Tag = i.ToString();
                search.IsTextSearchEnabled = true;
                search.IsEditable = true;
                Grid.SetColumn(search, 1);
                Grid.SetRow(search, i);
                // Every search box shares the autocomplete handler. PreviewTextInput fires before
                // the typed character reaches Text.
                search.PreviewTextInput += new TextCompositionEventHandler(search_TextInput);
                searchForm.Children.Add(search);

            }
            Button clear = new Button();
            clear.Name = "clearButton";
            clear.Margin = new Thickness(3);
            clear.Content = "Réinitialiser";
            // The Tag tells clearButton_Click which form to reset. The add form's reset button
            // uses "addForm" instead.
            clear.Tag = "searchForm";
            clear.Click += new System.Windows.RoutedEventHandler(this.clearButton_Click);
            Grid.SetColumn(clear, 0);
            Grid.SetRow(clear, 5);
            searchForm.Children.Add(clear);

            Button searchButton = new Button();
            searchButton.Name = "searchButton";
            searchButton.Margin = new Thickness(3);
            searchButton.Content = "Chercher";
            searchButton.FontSize = 16;
            // IsDefault makes Enter anywhere in the window run the search.
            searchButton.IsDefault = true;
            searchButton.Click += new System.Windows.RoutedEventHandler(this.searchButton_Click);
            Grid.SetColumn(searchButton, 1);
            Grid.SetRow(searchButton, 5);
            searchForm.Children.Add(searchButton);

            // This lays out six rows of pairs. Recipient N takes columns 0 and 1, and subject N
            // takes columns 2 and 3. Each box is named destinataireN or sujetN and tagged with the
            // bare field name. addButton_Click and dupliquer_Click map these to the columns
            // inddestN and indsujetN by rebuilding the name from Tag plus N.
            for (int i = 1; i < 7; i++)
            {
                for (int j = 1; j < 3; j++)
                {
                    Label lbl = new Label();
                    lbl.HorizontalContentAlignment = HorizontalAlignment.Right;
                    lbl.Margin = new Thickness(3);
                    ComboBox cbx = new ComboBox();
                    cbx.Margin = new Thickness(3);
                    cbx.IsEditable = true;
                    cbx.IsTextSearchEnabled = true;
                    cbx.PreviewTextInput += new TextCompositionEventHandler(search_TextInput);
                    if (j == 1)
                    {
                        lbl.Content = "destinataire " + i.ToString();
                        cbx.Name = "destinataire" + i.ToString();
                        cbx.Tag = "destinataire";
                    }
                    else
                    {
                        lbl.Content = "sujet " + i.ToString();
                        cbx.Name = "sujet" + i.ToString();
                        cbx.Tag = "sujet";
                    }
                    // With j=1 the label and box land in columns 0 and 1; with j=2 they land in
                    // columns 2 and 3. Rows are zero-based, so i=1 sits in row 0.
                    Grid.SetColumn(lbl, (j - 1) * 2);
                    Grid.SetRow(lbl, i - 1);
                    Grid.SetColumn(cbx, ((j - 1) * 2) + 1);
                    Grid.SetRow(cbx, i - 1);
                    addForm.Children.Add(lbl);
                    addForm.Children.Add(cbx);
                }
            }
            Button clearAddButton = new Button();
            clearAddButton.Name = "clearAddButton";
            clearAddButton.Margin = new Thickness(3);
            clearAddButton.Tag = "addForm";
            clearAddButton.Content = "Réinitialiser";
            clearAddButton.Click += new System.Windows.RoutedEventHandler(this.clearButton_Click);
            Grid.SetColumn(clearAddButton, 0);
            Grid.SetRow(clearAddButton, 6);
            addForm.Children.Add(clearAddButton);

            Button add = new Button();
            add.Name = "addButton";
            add.Margin = new Thickness(3);
            add.Content = "Indicater";
            // An empty Tag means insert mode. dupliquer_Click puts an entry number here to switch
            // addButton_Click into update mode, and addButton_Click clears it again after
            // updating.
            add.Tag = "";
            add.FontSize = 16;
            add.Click += new System.Windows.RoutedEventHandler(this.addButton_Click);
            Grid.SetColumnSpan(add, 3);
            Grid.SetColumn(add, 1);
            Grid.SetRow(add, 6);
            addForm.Children.Add(add);
        }

        //recherche
        private void searchButton_Click(object sender, RoutedEventArgs e)
        {
            // The results panel height is recomputed as the window height minus the search form
            // height minus a fixed 40, matching Window_SizeChanged. Old results are discarded
            // before the new query runs.
            global.Cursor = Cursors.Wait;
            searchResults.Height = global.ActualHeight - searchForm.ActualHeight - 40;
            searchResults.Children.Clear();

            StringBuilder sbSQL = new StringBuilder();
            // The date and initials combos are looked up by name inside any Grid nested in
            // searchForm, not among its direct children. Each non-empty one adds a clause ending
            // in " and ". Date parts that do not parse as integers are silently ignored.
            foreach (Grid child in searchForm.Children.OfType<Grid>())
            {
                foreach (ComboBox cbxChild in child.Children.OfType<ComboBox>())
                {
                    if (cbxChild.Text.Length > 0)
                    {
                        int number;
                        switch (cbxChild.Name)
                        {
                            case "annee": if (int.TryParse(cbxChild.Text, out number)) sbSQL.Append(" (indYear=" + number.ToString() + ") and "); break;
                            case "mois": if (int.TryParse(cbxChild.Text, out number)) sbSQL.Append(" (indMonth=" + number.ToString() + ") and "); break;
                            case "jour": if (int.TryParse(cbxChild.Text, out number)) sbSQL.Append(" (indDay=" + number.ToString() + ") and "); break;
                            // Initials are compared exactly, with each apostrophe doubled so it
                            // stays inside the SQL string literal.
                            case "initiales": sbSQL.Append(" (indID='" + cbxChild.Text.Replace("'", "''") + "') and "); break;
                        }
                    }
                }
                foreach (CheckBox cbxChild in child.Children.OfType<CheckBox>())
                {
                    // When the sansDestinataire box is ticked, a clause is added requiring all six
                    // inddest columns to be empty or null. The " and " separator is written
                    // between the inner conditions for k from 1 to 5, so none trails after the
                    // sixth.
                    if (cbxChild.Name == "sansDestinataire" && cbxChild.IsChecked == true)
                    {
                        sbSQL.Append(" (");
                        for (int k = 1; k < 7; k++)
                        {
                            sbSQL.Append("(len(inddest" + k.ToString() + ")=0 or inddest" + k.ToString() + " is null)");
                            if (k < 6)
                            {
                                sbSQL.Append(" and ");
                            }
                        }
                        sbSQL.Append(") and ");
                    }
                }
            }
            // Only the direct searchTextN boxes are handled here. The selector with the same index
            // decides whether the text is matched exactly against the entry number or loosely
            // against six columns.
            foreach (ComboBox cbxChild in searchForm.Children.OfType<ComboBox>())
            {
                if (cbxChild.Name.StartsWith("searchText") && cbxChild.Text.Length > 0)
                {
                    ComboBox cbxOption = null;
                    // If no selector with the matching name is found, cbxOption stays null and
                    // reading its Text on the next line throws.
                    foreach (ComboBox option in searchForm.Children.OfType<ComboBox>())
                    {
                        if (option.Name == "searchField" + cbxChild.Tag)
                        {
                            cbxOption = option;
                            break;
                        }
                    }
                    string tocover = "";
                    if (cbxOption.Text == "numéro")
                    {
                        sbSQL.Append(" (indComplet='" + cbxChild.Text.Replace("'", "''") + "') and ");
                    }
                    else
                    {
                        if (cbxOption.Text == "destinataire")
                        {
                            tocover = "inddest";
                        }
                        else
                        {
                            tocover = "indsujet";
                        }
                        sbSQL.Append(" (");
                        for (int i = 1; i < 7; i++)
                        {
                            // Each apostrophe is turned into a % wildcard rather than escaped. For
                            // example, "l'eau" becomes like '%l%eau%'. The six conditions are
                            // joined with " or ", so a match in any one column is enough.
                            sbSQL.Append(tocover + i.ToString() + " like '%" + cbxChild.Text.Replace("'", "%") + "%'");
                            if (i < 6)
                            {
                                sbSQL.Append(" or ");
                            }
                        }
                        sbSQL.Append(") and ");
                    }
                }
            }
            //build search string
            if (sbSQL.Length > 0)
            {
                // Every clause ends with " and ". Dropping the last four characters removes "and "
                // and leaves a harmless trailing space. For example, " (indMonth=5) and " becomes
                // " (indMonth=5) ".
                sbSQL.Remove(sbSQL.Length - 4, 4);
                //confirmer la recherche
                Clipboard.SetText("select * from indIC where " + sbSQL.ToString() + " order by indComplet desc");

                SQL search = new SQL("AlphaII", false);
                // The same text copied to the clipboard just above is run here. Results are
                // ordered by entry number, highest first, and each row becomes one card.
                search.CommandText = "select * from indIC where " + sbSQL.ToString() + " order by indComplet desc";
                DataTable dt = search.GetDataTable();
                foreach (DataRow notice in dt.Rows)
                {
                    searchResults.Children.Add(noticeGrid(notice));
                }
            }
            else
            {
                // This message only appears when every criterion was empty or unparsable, since
                // sbSQL is empty only then.
                MessageBox.Show("Vous devez entrer au moins un critère.", "dox@ML", MessageBoxButton.OK);
            }
            global.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Builds one result card. It has three columns: the details border takes a 3* share and
        /// spans both rows, and two auto-width button columns hold delete and duplicate on top,
        /// locate and modify below. Every named element carries the entry number, so
        /// localiser_Click and supprimer_Click can find the card again by name.
        /// </summary>
        private Grid noticeGrid(DataRow row)
        {
            // WPF element names may not contain '-' or '/', so the entry number is made name-safe.
            // For example, "A-1/XY" becomes "AµXY" with '-' changed to 'µ' and '/' to '_', giving
            // "Aµ1_XY". localiser_Click and supprimer_Click repeat the same mapping to find the
            // card.
            StringBuilder sbno = new StringBuilder(row["indComplet"].ToString());
            sbno = sbno.Replace("-", "µ");
            sbno = sbno.Replace("/", "_");

            //Add notice to panel
            GridLengthConverter glc = new GridLengthConverter();

            Grid espace_grille = new Grid();
            espace_grille.Name = "resultGrid" + sbno.ToString();
            RowDefinition espace_rd = new RowDefinition();
            espace_grille.RowDefinitions.Add(espace_rd);
            RowDefinition espace_rd2 = new RowDefinition();
            espace_grille.RowDefinitions.Add(espace_rd2);

            ColumnDefinition espace_cd = new ColumnDefinition();
            espace_grille.ColumnDefinitions.Add(espace_cd);
            espace_cd.Width = (GridLength)glc.ConvertFromString("3*");
            ColumnDefinition espace_cd2 = new ColumnDefinition();
            espace_grille.ColumnDefinitions.Add(espace_cd2);
            espace_cd2.Width = GridLength.Auto;
            ColumnDefinition espace_cd3 = new ColumnDefinition();
            espace_grille.ColumnDefinitions.Add(espace_cd3);
            espace_cd3.Width = GridLength.Auto;

            Border espace = new Border();
            espace.Name = "noticeBorder" + sbno.ToString();
            espace.BorderBrush = Brushes.Blue;
            espace.Background = Brushes.White;
            espace.BorderThickness = new Thickness(1);
            espace.CornerRadius = new CornerRadius(3);
            espace.Margin = new Thickness(3);
            StackPanel espace_sp = new StackPanel();
            espace_sp.Name = "notice" + sbno.ToString();
            espace_sp.Margin = new Thickness(3);

            WrapPanel wpno1 = new WrapPanel();
            wpno1.Orientation = Orientation.Horizontal;
            Image issq = new Image();
            issq.Source = (ImageSource)Application.Current.Resources["squareImage"];
            issq.Height = 15;
            wpno1.Children.Add(issq);
            Border retNoticeNo = new Border();
            retNoticeNo.BorderBrush = Brushes.Blue;
            retNoticeNo.Background = Brushes.White;
            retNoticeNo.BorderThickness = new Thickness(0.2);
            retNoticeNo.CornerRadius = new CornerRadius(3);
            retNoticeNo.Margin = new Thickness(3);
            Button retNoNo = new Button();
            retNoNo.Content = row["indComplet"].ToString();
            retNoNo.FontWeight = FontWeights.Bold;
            retNoNo.FontSize = 14;
            retNoNo.Background = Brushes.White;
            retNoNo.BorderBrush = Brushes.Transparent;
            // Clicking the bold number copies the raw entry number, not the name-safe form, to the
            // clipboard.
            retNoNo.Click += (sender2, e) =>
            {
                Clipboard.SetText(row["indComplet"].ToString());
            };
            retNoticeNo.Child = retNoNo;
            wpno1.Children.Add(retNoticeNo);
            espace_sp.Children.Add(wpno1);

            WrapPanel dateno = new WrapPanel();
            dateno.Orientation = Orientation.Horizontal;
            Image iscal = new Image();
            iscal.Source = (ImageSource)Application.Current.Resources["calendarImage"];
            iscal.Height = 15;
            dateno.Children.Add(iscal);
            Label lbli1 = new Label();
            lbli1.Content = row["indDay"].ToString() + "/" + row["indMonth"].ToString() + "/" + row["indYear"].ToString();
            dateno.Children.Add(lbli1);
            espace_sp.Children.Add(dateno);

            WrapPanel labelnonomi = new WrapPanel();
            Image isp = new Image();
            isp.Source = (ImageSource)Application.Current.Resources["personImage"];
            isp.Height = 15;
            labelnonomi.Children.Add(isp);
            // Only non-empty recipients get a button. The Tag keeps the full text so
            // buttonPerson_Click can search the address table by it.
            for (int i = 1; i < 7; i++)
            {
                if (row["inddest" + i.ToString()].ToString().Length > 0)
                {
                    Border retNomiNo = new Border();
                    retNomiNo.BorderBrush = Brushes.Blue;
                    retNomiNo.Background = Brushes.White;
                    retNomiNo.BorderThickness = new Thickness(0.2);
                    retNomiNo.CornerRadius = new CornerRadius(3);
                    retNomiNo.Margin = new Thickness(3);
                    Button retNomiNono = new Button();
                    retNomiNono.Tag = row["inddest" + i.ToString()].ToString();
                    retNomiNono.Background = Brushes.White;
                    retNomiNono.BorderBrush = Brushes.Transparent;
                    retNomiNono.Content = row["inddest" + i.ToString()].ToString();
                    retNomiNono.Click += new System.Windows.RoutedEventHandler(this.buttonPerson_Click);
                    retNomiNo.Child = retNomiNono;
                    labelnonomi.Children.Add(retNomiNo);
                }
            }
            // The panel already holds the icon, so its count is at least one and it is always
            // added, even when no recipient qualified. The subject panel below behaves the same
            // way.
            if (labelnonomi.Children.Count > 0)
            {
                espace_sp.Children.Add(labelnonomi);
            }

            WrapPanel labelobjetno = new WrapPanel();
            Image issubj = new Image();
            issubj.Source = (ImageSource)Application.Current.Resources["subjectImage"];
            issubj.Height = 15;
            labelobjetno.Children.Add(issubj);
            for (int i = 1; i < 7; i++)
            {
                if (row["indsujet" + i.ToString()].ToString().Length > 0)
                {
                    Label lbl = new Label();
                    TextBlock tbl = new TextBlock();
                    tbl.Text = row["indsujet" + i.ToString()].ToString();
                    tbl.TextWrapping = TextWrapping.Wrap;
                    tbl.FontStyle = FontStyles.Italic;
                    lbl.Content = tbl;
                    labelobjetno.Children.Add(lbl);
                }
            }
            if (labelobjetno.Children.Count > 0)
            {
                espace_sp.Children.Add(labelobjetno);
            }
            espace.Child = espace_sp;

            espace_grille.Children.Add(espace);
            Grid.SetColumn(espace, 0);
            // The details border spans both rows so the four action buttons can stack as two pairs
            // beside it.
            Grid.SetRowSpan(espace, 2);

            Button remove = new Button();
            remove.Name = "supprimer" + sbno.ToString();
            remove.Background = Brushes.White;
            remove.Height = 60;
            remove.Margin = new Thickness(3);
            remove.ToolTip = "Supprimer cette entrée dans l'indicatage";
            remove.Tag = row["indComplet"].ToString();
            remove.Click += new System.Windows.RoutedEventHandler(this.supprimer_Click);
            Image remi = new Image();
            // Deletion is only enabled when the session initials equal the literal compared here.
            // Everyone else sees a disabled button with the greyed icon.
            if (Application.Current.Properties["initiales"].ToString() == "ND")
            {
                remi.Source = (ImageSource)Application.Current.Resources["trashImage"];
            }
            else
            {
                remi.Source = (ImageSource)Application.Current.Resources["trashDisabledImage"];
                remove.IsEnabled = false;
            }
            remove.Content = remi;
            espace_grille.Children.Add(remove);
            Grid.SetColumn(remove, 1);
            Grid.SetRow(remove, 0);

            // The duplicate button copies an entry's fields into the add form while leaving it in
            // insert mode, so the next click of the add button creates a fresh number.
            Button duplicate = new Button();
            duplicate.Name = "dupliquer" + sbno.ToString();
            duplicate.Background = Brushes.White;
            duplicate.Height = 60;
            duplicate.Margin = new Thickness(3);
            duplicate.ToolTip = "Reproduire cette entrée dans un nouvel indicatage";
            duplicate.Tag = row["indComplet"].ToString();
            duplicate.Click += new System.Windows.RoutedEventHandler(this.dupliquer_Click);
            Image duimg = new Image();
            duimg.Source = (ImageSource)Application.Current.Resources["duplicateImage"];
            duplicate.Content = duimg;
            espace_grille.Children.Add(duplicate);
            Grid.SetColumn(duplicate, 2);
            Grid.SetRow(duplicate, 0);

            Button localize = new Button();
            localize.Name = "localiser" + sbno.ToString();
            localize.Background = Brushes.White;
            localize.Height = 60;
            localize.Margin = new Thickness(3);
            localize.ToolTip = "Localiser le document correspondant à ce numéro d'indicatage";
            localize.Tag = row["indComplet"].ToString();
            localize.Click += new System.Windows.RoutedEventHandler(this.localiser_Click);
            Image lozim = new Image();
            lozim.Source = (ImageSource)Application.Current.Resources["localisationImage"];
            localize.Content = lozim;
            espace_grille.Children.Add(localize);
            Grid.SetColumn(localize, 1);
            Grid.SetRow(localize, 1);

            Button update = new Button();
            update.Name = "update" + sbno.ToString();
            update.Background = Brushes.White;
            update.Height = 60;
            update.Margin = new Thickness(3);
            update.ToolTip = "Modifier ce numéro d'indicatage";
            update.Tag = row["indComplet"].ToString();
            // The modify button deliberately shares dupliquer_Click. That handler recognises the
            // "update" name prefix and additionally switches the add button into update mode.
            update.Click += new System.Windows.RoutedEventHandler(this.dupliquer_Click);
            Image upimg = new Image();
            upimg.Source = (ImageSource)Application.Current.Resources["modifyImage"];
            update.Content = upimg;
            espace_grille.Children.Add(update);
            Grid.SetColumn(update, 2);
            Grid.SetRow(update, 1);

            return espace_grille;
        }

        private void clearButton_Click(object sender, RoutedEventArgs e)
        {
            Button bt = sender as Button;
            // The search reset clears the nested date and initials combos and the searchText
            // boxes. It skips the searchField selectors so the chosen field types survive. Any
            // other Tag clears every box in the add form.
            if ((string)bt.Tag == "searchForm")
            {
                foreach (Grid childg in searchForm.Children.OfType<Grid>())
                {
                    foreach (ComboBox childcbx in childg.Children.OfType<ComboBox>())
                    {
                        childcbx.Text = "";
                    }
                }
                foreach (ComboBox childcbx in searchForm.Children.OfType<ComboBox>())
                {
                    if (!childcbx.Name.StartsWith("searchField"))
                    {
                        childcbx.Text = "";
                    }
                }
            }
            else
            {
                foreach (ComboBox childcbx in addForm.Children.OfType<ComboBox>())
                {
                    childcbx.Text = "";
                }
            }
        }

        /// <summary>
        /// Both result panels are resized only when the window is taller than the form plus 40,
        /// which keeps the computed height positive.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (global.ActualHeight > searchForm.ActualHeight + 40)
            {
                searchResults.Height = global.ActualHeight - searchForm.ActualHeight - 40;
            }
            if (global.ActualHeight > addForm.ActualHeight + 40)
            {
                indicResults.Height = global.ActualHeight - addForm.ActualHeight - 40;
            }
        }

        /// <summary>
        /// A click either inserts or updates, depending on the add button's Tag. It then reloads
        /// the affected row, shows it at the top of indicResults, and empties the form.
        /// </summary>
        private void addButton_Click(object sender, RoutedEventArgs e)
        {
            global.Cursor = Cursors.Wait;
            indicResults.Height = global.ActualHeight - addForm.ActualHeight - 40;
            Button bt = sender as Button;
            string indicID = "";
            SQL check = new SQL("AlphaII", false);
            DataTable newentry;
            if (bt.Tag.ToString().Length == 0)
            {
                // The next number is one more than today's highest indnumero, or 1 when today has
                // none, because isnull turns a missing max into 0.
                check.CommandText = "select isnull(max(indnumero),0)+1 as numero from indic where indYear=" + DateTime.Now.Year.ToString() + " and indMonth=" + DateTime.Now.Month.ToString() + " and indDay=" + DateTime.Now.Day.ToString();
                DataTable dt = check.GetDataTable();
                int indicNumero = Convert.ToInt32(dt.Rows[0]["numero"]);
                string number = indicNumero.ToString();
                // The number is left-padded to three digits and the month and day to two. For
                // example, 7 becomes "007" and month 3 becomes "03".
                number = string.Join("", Enumerable.Repeat('0', 3 - number.Length)) + number;
                string month = DateTime.Now.Month.ToString();
                month = string.Join("", Enumerable.Repeat('0', 2 - month.Length)) + month;
                string day = DateTime.Now.Day.ToString();
                day = string.Join("", Enumerable.Repeat('0', 2 - day.Length)) + day;
                // The entry number has the form year, two-digit month, two-digit day, '-',
                // three-digit number, '/', initials. It is also stored in indComplet and copied to
                // the clipboard after the insert.
                indicID = DateTime.Now.Year.ToString() + month + day + "-" + number + "/" + Application.Current.Properties["initiales"].ToString();
                // The column list and the value list are built in step, so each appended column
                // gets exactly one matching value.
                StringBuilder sbinsert = new StringBuilder("indComplet,indYear,indMonth,indDay,indnumero,indID");
                StringBuilder sbvalues = new StringBuilder("'" + indicID + "'," + DateTime.Now.Year.ToString() + "," + DateTime.Now.Month.ToString() + "," + DateTime.Now.Day.ToString() + "," + indicNumero.ToString() + ",'" + Application.Current.Properties["initiales"].ToString() + "'");
                bool allEmpty = true;
                foreach (ComboBox childcbx in addForm.Children.OfType<ComboBox>())
                {
                    for (int i = 1; i < 7; i++)
                    {
                        // This test matches a box only when its name is its Tag plus i, as in
                        // destinataire3. Only non-empty boxes become columns, so an insert with
                        // one filled subject lists just the six fixed columns plus that one.
                        if (childcbx.Name == childcbx.Tag + i.ToString() && childcbx.Text.Length > 0)
                        {
                            if (childcbx.Tag.ToString() == "destinataire")
                            {
                                sbinsert.Append(",inddest" + i.ToString());
                            }
                            else
                            {
                                sbinsert.Append(",indsujet" + i.ToString());
                            }
                            sbvalues.Append(",'" + childcbx.Text.Replace("'", "''") + "'");
                            allEmpty = false;
                            break;
                        }
                    }
                }
                // If every box is empty, nothing is written and a message is shown. The form is
                // still cleared afterwards.
                if (!allEmpty)
                {
                    check.CommandText = "insert into Indic(" + sbinsert.ToString() + ") values(" + sbvalues.ToString() + ")";
                    // The session login from the application Properties is passed along with
                    // SyncActivated to the write call.
                    check.DoDIU(SyncActivated, Application.Current.Properties["login"].ToString());
                    Clipboard.SetText(indicID);
                }
                else
                {
                    MessageBox.Show("Vous devez remplir au moins un champ.", "dox@ML", MessageBoxButton.OK);
                }
            }
            else
            {
                //update ccomboboxes
                indicID = bt.Tag.ToString();
                // In update mode, all twelve columns are written one statement at a time. Empty
                // boxes write an empty string, so clearing a box erases that field in the stored
                // entry.
                foreach (ComboBox childcbx in addForm.Children.OfType<ComboBox>())
                {
                    for (int i = 1; i < 7; i++)
                    {
                        if (childcbx.Name == childcbx.Tag + i.ToString())
                        {
                            if (childcbx.Tag.ToString() == "destinataire")
                            {
                                check.CommandText = "update indIc set inddest" + i.ToString() + "='" + childcbx.Text.Replace("'", "''") + "' where indComplet='" + indicID.Replace("'", "''") + "'";
                                check.DoDIU(SyncActivated, Application.Current.Properties["login"].ToString());
                            }
                            else
                            {
                                check.CommandText = "update indIc set indsujet" + i.ToString() + "='" + childcbx.Text.Replace("'", "''") + "' where indComplet='" + indicID.Replace("'", "''") + "'";
                                check.DoDIU(SyncActivated, Application.Current.Properties["login"].ToString());
                            }
                            break;
                        }
                    }
                }
                // Resetting Tag and caption returns the button to insert mode for the next click.
                bt.Tag = "";
                bt.Content = "Indicater";
            }
            //Afficher la nouvelle entrée
            check.CommandText = "select * from Indic where indComplet='" + indicID.Replace("'", "''") + "'";
            // The row is read back from the database, not rebuilt from the form, so the card shows
            // what was actually stored. In the empty-insert case no row is found and nothing is
            // shown.
            newentry = check.GetDataTable();
            if (newentry.Rows.Count > 0)
            {
                indicResults.Children.Insert(0, noticeGrid(newentry.Rows[0]));
            }
            //rendre les champs disponibles
            foreach (ComboBox childcbx in addForm.Children.OfType<ComboBox>())
            {
                // Clearing happens after reading the row back, because the update branch needed
                // the box texts until then.
                childcbx.Text = "";
            }
            global.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Loads the stored fields of the entry in the clicked button's Tag into the twelve
        /// add-form boxes. When the sender is an update button, it also first retargets the add
        /// button so the next click modifies that entry.
        /// </summary>
        private void dupliquer_Click(object sender, RoutedEventArgs e)
        {
            global.Cursor = Cursors.Wait;
            Button bt = sender as Button;
            // Only the modify buttons are named with the "update" prefix. For them, the add
            // button's caption and Tag take the entry number, which switches addButton_Click to
            // its update branch.
            if (bt.Name.StartsWith("update"))
            {
                foreach (Button uoptions in addForm.Children.OfType<Button>())
                {
                    if (uoptions.Name == "addButton")
                    {
                        uoptions.Content = "Modifier " + bt.Tag;
                        uoptions.Tag = bt.Tag;
                    }
                }
            }
            SQL search = new SQL("AlphaII", false);
            search.CommandText = "select * from Indic where indComplet='" + bt.Tag.ToString().Replace("'", "''") + "'";
            DataTable dt = search.GetDataTable();
            // If the entry was deleted in the meantime, the form is left untouched. In the update
            // case the add button has still been switched to modify mode.
            if (dt.Rows.Count > 0)
            {
                foreach (ComboBox childcbx in addForm.Children.OfType<ComboBox>())
                {
                    for (int i = 1; i < 7; i++)
                    {
                        // The box name's suffix gives the column number. For example, sujet4
                        // receives indsujet4, and null columns become empty text.
                        if (childcbx.Name == "destinataire" + i.ToString())
                        {
                            childcbx.Text = dt.Rows[0]["inddest" + i.ToString()].ToString();
                        }
                        else
                        {
                            if (childcbx.Name == "sujet" + i.ToString())
                            {
                                childcbx.Text = dt.Rows[0]["indsujet" + i.ToString()].ToString();
                            }
                        }
                    }
                }
            }
            else
            {
                MessageBox.Show("Cette fiche est introuvable dans l'indicatage", "dox@ML", MessageBoxButton.OK);
            }
            global.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Searches the configured folder tree for files named after the clicked entry. It appends
        /// one open button per file, plus a button for the folder, to that entry's card. The locate
        /// button is disabled so the same card is not extended twice.
        /// </summary>
        private void localiser_Click(object sender, RoutedEventArgs e)
        {
            global.Cursor = Cursors.Wait;
            Button bt = sender as Button;
            // The button's parent is the card's grid, and that grid's parent is the panel holding
            // all cards, which is searched by name further down.
            Grid notice = bt.Parent as Grid;
            StackPanel notices = notice.Parent as StackPanel;
            Image imgdis = (Image)bt.Content;
            imgdis.Source = (ImageSource)Application.Current.Resources["localisationDisabledImage"];
            bt.Content = imgdis;
            bt.IsEnabled = false;

            //rechercher le fichier ou l'accès
            Border borderFound = new Border();
            borderFound.BorderBrush = Brushes.Blue;
            borderFound.Background = Brushes.White;
            borderFound.BorderThickness = new Thickness(0.2);
            borderFound.CornerRadius = new CornerRadius(3);
            borderFound.Margin = new Thickness(3);
            //localisation
            Button linkFound = new Button();
            linkFound.Background = Brushes.White;
            linkFound.BorderBrush = Brushes.Transparent;
            linkFound.Click += new System.Windows.RoutedEventHandler(this.filePath_Click);
            StringBuilder sbFileName = new StringBuilder(bt.Tag.ToString());
            // The file name prefix comes from the entry number. The '/' and the two characters
            // after it are removed, then the first two characters of the year. For example,
            // "YYYYMMDD-NNN/AB" becomes "YYMMDD-NNN". This assumes the number contains a '/'
            // followed by two characters.
            sbFileName = sbFileName.Remove(sbFileName.ToString().IndexOf('/'), 3);
            sbFileName = sbFileName.Remove(0, 2);
            DirectoryInfo d = new DirectoryInfo(Settings.Default.folderIndicatage);
            List<string> FilesFound = new List<string>();
            StringBuilder sbFolderFound = new StringBuilder("");
            try
            {
                // Access errors from any directory end the search and are reported. Any files
                // already collected are still shown.
                getFile(d, sbFileName.ToString(), FilesFound, sbFolderFound);
            }
            catch (Exception error)
            {
                MessageBox.Show("Erreur d'accès : " + error.Message + Environment.NewLine + "Vérifiez le dossier de recheche dans les préférences et réglages, onglet indicatage.");
            }
            // The folder button shows and opens the first directory where a match was found, not
            // every folder involved.
            if (FilesFound.Count > 0)
            {
                linkFound.ToolTip = "Ouvrir l'emplacement du fichier correspondant à ce numéro d'indicatage";
                linkFound.Content = sbFolderFound.ToString();
                linkFound.Tag = sbFolderFound.ToString();
            }
            else
            {
                linkFound.Content = "Pas de fichier trouvé";
                linkFound.IsEnabled = false;
            }

            borderFound.Child = linkFound;

            // This rebuilds the name-safe form used by noticeGrid to find this entry's card among
            // its siblings.
            StringBuilder sbno = new StringBuilder(bt.Tag.ToString());
            sbno = sbno.Replace("/", "_");
            sbno = sbno.Replace("-", "µ");
            foreach (Grid g in notices.Children)
            {
                if (g.Name == "resultGrid" + sbno.ToString())
                {
                    foreach (Border border in g.Children.OfType<Border>())
                    {
                        //notice complete
                        if (border.Name == "noticeBorder" + sbno)
                        {
                            StackPanel wholeOne = (StackPanel)border.Child;
                            WrapPanel wrapfolders = new WrapPanel();
                            wrapfolders.Orientation = Orientation.Horizontal;
                            int foldercount = 0;
                            // Each button carries its file's full path and is numbered by
                            // position, as ouvrir1, ouvrir2 and so on, so the names stay distinct
                            // within the card.
                            foreach (string file in FilesFound)
                            {
                                foldercount++;
                                Button foldlink = new Button();
                                foldlink.Name = "ouvrir" + foldercount.ToString();
                                foldlink.Background = Brushes.White;
                                foldlink.Height = 30;
                                foldlink.Margin = new Thickness(3);
                                foldlink.Tag = file;
                                foldlink.Click += new System.Windows.RoutedEventHandler(this.ouvrir_Click);
                                Image foldimg = new Image();
                                FileInfo fi = new FileInfo(file);
                                foldlink.ToolTip = "Ouvrir le document " + fi.Name;
                                // The extension comparison is case-sensitive. For example, ".PDF"
                                // gets the generic open icon.
                                switch (fi.Extension)
                                {
                                    case ".doc": foldimg.Source = (ImageSource)Application.Current.Resources["docImage"]; break;
                                    case ".docx": foldimg.Source = (ImageSource)Application.Current.Resources["docImage"]; break;
                                    case ".pdf": foldimg.Source = (ImageSource)Application.Current.Resources["pdfImage"]; break;
                                    default: foldimg.Source = (ImageSource)Application.Current.Resources["openImage"]; break;
                                }
                                foldlink.IsEnabled = true;
                                foldlink.Content = foldimg;
                                wrapfolders.Children.Add(foldlink);
                            }
                            // The folder button comes after the file buttons in the same wrap
                            // panel, and that panel is appended at the bottom of the card.
                            wrapfolders.Children.Add(borderFound);
                            wholeOne.Children.Add(wrapfolders);
                            break;
                        }
                    }
                    break;
                }
            }
            global.Cursor = Cursors.Arrow;
        }

        private void ouvrir_Click(object sender, RoutedEventArgs e)
        {
            Button bt = sender as Button;
            Process fp = new Process();
            fp.StartInfo.FileName = bt.Tag.ToString();
            // UseShellExecute lets the operating system open the path with its associated program,
            // or as a folder for a directory.
            fp.StartInfo.UseShellExecute = true;
            fp.Start();
            // Disposing only releases this Process object; the launched program keeps running.
            fp.Dispose();
        }

        private void filePath_Click(object sender, RoutedEventArgs e)
        {
            Button bt = sender as Button;
            Process fp = new Process();
            fp.StartInfo.FileName = bt.Tag.ToString();
            fp.StartInfo.UseShellExecute = true;
            fp.Start();
            fp.Dispose();
        }

        /// <summary>
        /// Depth-first search for files whose names start with fileName. The first directory
        /// holding a match is recorded in folderPath. Exceptions from reading a directory propagate
        /// to the caller.
        /// </summary>
        private void getFile(DirectoryInfo dir, string fileName, List<string> filesFound, StringBuilder folderPath)
        {
            FileInfo[] foundFiles = dir.GetFiles();
            foreach (FileInfo file in foundFiles)
            {
                // StartsWith is a prefix test, so "X-1" would also match files beginning "X-10".
                if (file.Name.StartsWith(fileName))
                {
                    filesFound.Add(file.FullName);
                    if (folderPath.Length == 0)
                    {
                        folderPath.Append(dir.FullName);
                    }
                }
            }
            // The check uses the shared list, so once any match exists no further recursion
            // happens. Sibling directories visited afterwards still have their own files scanned,
            // but their subdirectories are not entered.
            if (filesFound.Count() == 0)
            {
                DirectoryInfo[] foundDir = dir.GetDirectories();
                if (foundDir.Count() > 0)
                {
                    foreach (DirectoryInfo dirs in foundDir)
                    {
                        getFile(dirs, fileName, filesFound, folderPath);
                    }
                }
            }
        }

        /// <summary>
        /// After confirmation, deletes the row named by the button's Tag and removes its card from
        /// whichever results panel holds it.
        /// </summary>
        private void supprimer_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show("Voulez-vous vraiment supprimer cette fiche ?", "dox@ML", MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                global.Cursor = Cursors.Wait;
                Button bt = sender as Button;
                // The card is found through the button's parents, so the same code works for cards
                // in either the search results or the new-entries panel.
                Grid grid = bt.Parent as Grid;
                StackPanel notices = grid.Parent as StackPanel;
                SQL check = new SQL("AlphaII", false);
                check.CommandText = "delete from Indic where indComplet='" + bt.Tag.ToString().Replace("'", "''") + "'";
                check.DoDIU(SyncActivated, Application.Current.Properties["login"].ToString());
                //supprimer la grille correspondante
                StringBuilder sbno = new StringBuilder((string)bt.Tag);
                sbno = sbno.Replace("-", "µ");
                sbno = sbno.Replace("/", "_");
                // The parent panel only ever holds grids built by noticeGrid, which is what makes
                // the Grid cast in this loop hold.
                foreach (Grid g in notices.Children)
                {
                    if (g.Name == "resultGrid" + sbno.ToString())
                    {
                        notices.Children.Remove(g);
                        break;
                    }
                }
                global.Cursor = Cursors.Arrow;
            }
        }

        private void buttonPerson_Click(object sender, RoutedEventArgs e)
        {
            //rechercher le nom prénom et ouvrir la/les adresses
            Button bt = sender as Button;
            // The search matches "family name, space, first name" against the button's text. LIKE
            // is used without added wildcards, so only a whole-name match counts.
            SQL search = new SQL("AlphaII", false);
            search.CommandText = "select sdAdrID from sdAdr where sdAdrNomFamille + ' ' + sdAdrPrenom like '" + bt.Tag.ToString().Replace("'", "''") + "'";
            DataTable adressefound = search.GetDataTable();
            if (adressefound.Rows.Count > 0)
            {
                // The address window receives the person's name through its Tag and is opened
                // without blocking this one.
                formAdresse f = new formAdresse();
                f.Tag = bt.Tag.ToString();
                f.Show();
            }
            else
            {
                MessageBox.Show("Aucune adresse trouvée aux nom et prénom de cette personne.", "dox@ML", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Offers completions from past entries while the user types. It decides which column
        /// family to search from the box's Tag, and for search boxes from the field chosen in the
        /// matching selector.
        /// </summary>
        private void search_TextInput(object sender, TextCompositionEventArgs e)
        {
            ComboBox cbx = sender as ComboBox;
            ComboBox searchField = null;
            string indMatch = "";
            // Add-form boxes are tagged with their field name. Search boxes are tagged with their
            // row index, so they fall through to the selector lookup.
            if (cbx.Tag.ToString() == "destinataire")
            {
                indMatch = "inddest";
            }
            else
            {
                if (cbx.Tag.ToString() == "sujet")
                {
                    indMatch = "indsujet";
                }
                else
                {
                    // If the selector holds none of the three known labels, indMatch stays empty
                    // and the later query names columns that are just a number.
                    foreach (ComboBox child in searchForm.Children.OfType<ComboBox>())
                    {
                        if (child.Name == "searchField" + cbx.Tag)
                        {
                            searchField = child;
                            break;
                        }
                    }
                    switch (searchField.Text)
                    {
                        case "destinataire": indMatch = "inddest"; break;
                        case "sujet": indMatch = "indsujet"; break;
                        case "numéro": indMatch = "indComplet"; break;
                    }
                }
            }
            // Text is read before the new character is applied. A suggestion query therefore runs
            // only once the box already holds more than six characters for entry numbers, or more
            // than two for names and subjects.
            if ((indMatch == "indComplet" && cbx.Text.Length > 6) || (indMatch != "indComplet" && cbx.Text.Length > 2))
            {
                // Apostrophes are doubled here, unlike in searchButton_Click, and matching is by
                // prefix only.
                string searchText = cbx.Text.Replace("'", "''");
                StringBuilder sbcbx = new StringBuilder();
                if (indMatch == "indComplet")
                {
                    sbcbx.Append("select indComplet as champ from Indic where indComplet like '" + searchText + "%'");
                }
                else
                {
                    // This builds six prefix queries, one per numbered column, joined with union.
                    // The union merges identical values across columns, and all of them are sorted
                    // together by the shared alias champ.
                    for (int i = 1; i < 7; i++)
                    {
                        sbcbx.Append("select distinct " + indMatch + i.ToString() + " as champ from indIC where " + indMatch + i.ToString() + " like '" + searchText + "%'");
                        if (i < 6)
                        {
                            sbcbx.Append(" union ");
                        }
                    }
                }
                sbcbx.Append(" order by champ");
                SQL suggest = new SQL("AlphaII", false);
                suggest.CommandText = sbcbx.ToString();
                DataTable suggestions = suggest.GetDataTable();
                foreach (DataRow row in suggestions.Rows)
                {
                    ComboBoxItem cbi = new ComboBoxItem();
                    cbi.Content = row["champ"].ToString();
                    // New suggestions are appended only when no existing item has the same text,
                    // so the list grows across keystrokes without duplicates.
                    if (!cbx.Items.OfType<ComboBoxItem>().Any(item => item.Content.ToString() == row["champ"].ToString()))
                    {
                        cbx.Items.Add(cbi);
                    }
                }
            }
            else
            {
                // Dropping below the length threshold empties the suggestion list, so it restarts
                // from scratch on the next query.
                cbx.Items.Clear();
            }
        }
    }
}
