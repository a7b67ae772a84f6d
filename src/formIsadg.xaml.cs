/*
 * Lets the user pick a folder under the "Fonds" special folder, shows it as a tree of IsadgElement
 * items, and edits each element's Isadg.xlsx through Excel interop. Selecting a tree item rebuilds
 * the tabs with one tab per worksheet: column A becomes labels, and column B (plus C3 on sheet 1)
 * becomes editable controls whose Tag holds an XlsFieldCoordinates. Editing a control turns its
 * border black, and that black border is the only dirty marker.
 * DoesTheDisplayedXlsHaveUnsavedInfos reads the marker, and Save writes those controls back and
 * resets them to gray. TabControlIsadg.Tag holds the element whose workbook is shown, and Save
 * uses it to find the file.
 */
using Iamlcs;
using System;
using System.Collections.Generic;
using System.Deployment.Application;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Application = System.Windows.Application;
using Excel = Microsoft.Office.Interop.Excel;
using MessageBox = System.Windows.MessageBox;
using Path = System.IO.Path;

namespace torriVan
{
    public partial class formIsadg 
    {

        public formIsadg()
        {
            InitializeComponent();

            // Pending edits are saved without asking. If Save fails it only shows a message,
            // because the Closing event is never cancelled here and the window still closes.
            this.Closing += delegate
            {
                if (DoesTheDisplayedXlsHaveUnsavedInfos()) Save();
            };
        }

        private void CommandBindingSave_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Save();
        }

        private void CommandBindingOpen_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                OpenFolderPopup.IsOpen = true;

                string FondsFolder = ExtensionsMethods.StationSpecialsFolders("Fonds");

                // Strips the Fonds path plus a backslash so only folder names remain, for example
                // "C:\X\Fonds\A" becomes "A", and then sorts them.
                var folsfound = Directory.GetDirectories(FondsFolder).Select(str => str.Replace(FondsFolder + "\\", "")).OrderBy(str=>str).ToList();

                FoldersListBox.ItemsSource = folsfound;
                // These settings are reset because VerifyCotesMenuItem_Click reuses the same list
                // box with Key/Value paths and multiple selection. With empty paths each string is
                // both the displayed text and the SelectedValue that OpenFolderButton_Click reads.
                FoldersListBox.DisplayMemberPath = "";
                FoldersListBox.SelectedValuePath = "";
                FoldersListBox.SelectionMode = System.Windows.Controls.SelectionMode.Single;
                // Puts the shared popup into open-folder mode rather than delete-missing-folders
                // mode.
                DeleteMissingFoldersButton.Visibility = Visibility.Collapsed;
                OpenFolderButton.Visibility = Visibility.Visible;


                // Preselects the first folder only when there is one, so the Open button has a
                // value right away.
                if (FoldersListBox.Items.Count > 0)
                {
                    FoldersListBox.SelectedIndex = 0;
                    Keyboard.Focus(FoldersListBox);
                }
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message);
            }
        }

        /// <summary>
        /// Commits a rename when the edit box loses focus. On empty text only a message is shown,
        /// and DisplayMode is not changed here.
        /// </summary>
        private void EditBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb.Text.Length > 0)
            {
                var ie = tb.DataContext as IsadgElement;
                try
                {
                    ie.Rename(tb.Text);
                    // Rebuilds the tabs from the renamed element's workbook.
                    ShowXlsxFileContent(ie);

                }
                catch (Exception exp)
                {
                    // On a failed rename the element goes back to "Display" mode so the edit box
                    // is left.
                    ie.DisplayMode = "Display";
                    MessageBox.Show(exp.Message);
                }
            }
            else
            {
                MessageBox.Show("Un élément ne peut pas avoir un nom vide.");
            }
        }

        private void EditBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            FocusOnTextBox(sender);
        }

        private void EditBox_Loaded(object sender, RoutedEventArgs e)
        {
            FocusOnTextBox(sender);
        }

        /// <summary>
        /// Called from both Loaded and IsVisibleChanged because the box can be created hidden and
        /// shown later when DisplayMode changes. It focuses and selects all only when visible, so
        /// typing replaces the old name.
        /// </summary>
        private void FocusOnTextBox(object sender)
        {
            TextBox tb = sender as TextBox;
            if (tb.IsVisible)
            {
                tb.Focus();
                tb.SelectAll();
            }
        }


        private void ShowXlsxFileContent(IsadgElement Element)
        {
            // Tabs are cleared first, so a null element or a missing Isadg.xlsx leaves an empty
            // tab control.
            TabControlIsadg.Items.Clear();

            if (Element != null
                && File.Exists(Path.Combine(Element.LinkedDirectory.FullName, "Isadg.xlsx")))
            {
                // Starts a hidden Excel instance for each call, and the finally block closes it.
                Excel.Application XlApp = new Excel.Application();
                XlApp.Visible = false;
                Excel._Workbook workbook = null;


                // These are declared outside the try so the catch message can name the sheet
                // header and row. The header is empty if the failure comes before the first sheet.
                int sheetn = 1;
                int rown = 1;
                var tbi = new TabItem();
                try
                {
                    workbook = XlApp.Workbooks.Open(Path.Combine(Element.LinkedDirectory.FullName, "Isadg.xlsx"));
                    TabControlIsadg.Tag = Element;
                    // Excel sheets are indexed from 1, so the loop runs from 1 to Sheets.Count
                    // inclusive.
                    while (sheetn <= workbook.Sheets.Count)
                    {
                        Excel._Worksheet worksheet = workbook.Sheets[sheetn];
                        tbi = new TabItem();
                        tbi.Header = worksheet.Name;
                        Grid grdSheet = new Grid();
                        ColumnDefinition coldef = new ColumnDefinition();
                        // The label column is fixed at 150 px, and the value column takes the
                        // remaining width.
                        coldef.Width = new GridLength(150);
                        grdSheet.ColumnDefinitions.Add(coldef);
                        coldef = new ColumnDefinition();
                        grdSheet.ColumnDefinitions.Add(coldef);
                        rown = 1;
                        // Reads rows until the first empty cell in column A. For example, if A1 to
                        // A5 are filled and A6 is empty, the tab has 5 rows. A gap in column A
                        // ends the sheet.
                        while (worksheet.Cells[rown, 1].Value != null
                            && Convert.ToString(worksheet.Cells[rown, 1].Value).Length > 0)
                        {
                            var rd = new RowDefinition();
                            rd.Height = GridLength.Auto;
                            grdSheet.RowDefinitions.Add(rd);

                            TextBlock tb = new TextBlock();
                            tb.TextWrapping = TextWrapping.WrapWithOverflow;
                            tb.VerticalAlignment = VerticalAlignment.Center;
                            tb.Text = Convert.ToString(worksheet.Cells[rown, 1].Value);
                            if (worksheet.Cells[rown, 1].Font.Bold == true) tb.FontWeight = FontWeights.Bold;
                            Grid.SetColumn(tb, 0);
                            // The grid row is rown - 1 because Excel rows start at 1 and grid rows
                            // start at 0.
                            Grid.SetRow(tb, rown - 1);
                            grdSheet.Children.Add(tb);


                            Grid grdValue = new Grid();
                            grdValue.Margin = new Thickness(7);

                            //Colonne pour l'unique valeur
                            var cd = new ColumnDefinition();
                            grdValue.ColumnDefinitions.Add(cd);

                            //Ligne principale pour chaque champ...
                            var rdd = new RowDefinition();
                            grdValue.RowDefinitions.Add(rdd);



                            // This placeholder is always replaced by one of the two branches
                            // below, and its Tag is set afterwards.
                            Control ControlIsadgField = new Control(); //Sert à virtualiser le control
                            ControlIsadgField.BorderBrush = System.Windows.Media.Brushes.Gray;

                            Grid.SetColumn(ControlIsadgField, 0);

                            //La seule combobox du document est celle pour la sélection du topfond situé dans la cellule B4
                            if (sheetn == 1 && rown == 4)
                            {
                                // B4 on sheet 1 offers five fixed levels. If the text in B4
                                // matches none of them, nothing is selected.
                                ControlIsadgField = new ComboBox();
                                var cbItems = new List<string>() { "Fonds", "Sous-fonds", "Série", "Sous-série", "Dossier" };
                                (ControlIsadgField as ComboBox).ItemsSource = cbItems;
                                // The value is loaded before the SelectionChanged handler is
                                // attached, so loading does not mark the field as dirty.
                                if (worksheet.Cells[4, 2].Value != null)
                                {
                                    (ControlIsadgField as ComboBox).SelectedValue = Convert.ToString(worksheet.Cells[4, 2].Value);
                                }
                                (ControlIsadgField as ComboBox).SelectionChanged += (c, e) =>
                                {
                                    // A black border is the dirty flag that
                                    // DoesTheDisplayedXlsHaveUnsavedInfos and Save look for.
                                    ControlIsadgField.BorderBrush = System.Windows.Media.Brushes.Black;
                                };
                            }
                            else
                            {
                                //Pour les autres cells on utilise des textboxes
                                ControlIsadgField = new TextBox();
                                (ControlIsadgField as TextBox).AcceptsReturn = true;
                                (ControlIsadgField as TextBox).TextWrapping = TextWrapping.Wrap;
                                // Text is set before TextChanged is attached, so filling the box
                                // from the sheet does not mark it dirty.
                                if (worksheet.Cells[rown, 2].Value != null)
                                {
                                    (ControlIsadgField as TextBox).Text = Convert.ToString(worksheet.Cells[rown, 2].Value);
                                }
                                // B2 on sheet 1 is disabled, so it can never turn black and Save
                                // never writes it.
                                if (sheetn == 1 && rown == 2)
                                {
                                    //Nom du dossier
                                    (ControlIsadgField as TextBox).IsEnabled = false;
                                }

                                (ControlIsadgField as TextBox).TextChanged += (c, e) =>
                                {
                                    ControlIsadgField.BorderBrush = System.Windows.Media.Brushes.Black;
                                };



                                //Spécifique pour les cellules où il y a des dates de début et ou de fin à afficher
                                if (sheetn == 1 && rown == 3)
                                {
                                    // Row 3 of sheet 1 gets a 10 px spacer and a second box in
                                    // grid column 2 for cell C3.
                                    var cdSpacer = new ColumnDefinition();
                                    cdSpacer.Width = new GridLength(10, GridUnitType.Pixel);
                                    grdValue.ColumnDefinitions.Add(cdSpacer);
                                    var cdDatesFin = new ColumnDefinition();
                                    grdValue.ColumnDefinitions.Add(cdDatesFin);

                                    TextBox tbdatesfin = new TextBox();
                                    // The Tag (1, 3, 3) makes Save write this box to column C, not
                                    // to B.
                                    tbdatesfin.Tag = new XlsFieldCoordinates(1, 3, 3);
                                    Grid.SetColumn(tbdatesfin, 2);
                                    if (worksheet.Cells[3, 3].Value != null)
                                    {
                                        tbdatesfin.Text = Convert.ToString(worksheet.Cells[3, 3].Value);
                                    }


                                    tbdatesfin.TextChanged += (c, e) =>
                                    {
                                        // This box has its own dirty border, separate from the B3
                                        // box.
                                        tbdatesfin.BorderBrush = System.Windows.Media.Brushes.Black;
                                    };

                                    grdValue.Children.Add(tbdatesfin);

                                }
                                else
                                {
                                    (ControlIsadgField as TextBox).MaxWidth = 600;
                                }

                            }

                            //Magouille pour avoir accès aux cellules dans le xlsx
                            ControlIsadgField.Tag = new XlsFieldCoordinates(sheetn, rown, 2);

                            // The Tag set just above maps the control to its cell in column B. A
                            // non-null Tag is also required by the dirty filters, so untagged
                            // controls are never saved.
                            grdValue.Children.Add(ControlIsadgField);
                            Grid.SetColumn(grdValue, 1);
                            Grid.SetRow(grdValue, rown - 1);
                            grdSheet.Children.Add(grdValue);

                            rown++;
                        }

                        tbi.Content = grdSheet;
                        TabControlIsadg.Items.Add(tbi);
                        sheetn++;
                    }
                }
                catch (Exception exp)
                {
                    // On error, tabs built for earlier sheets stay in place, and the message
                    // reports the current sheet header and row.
                    System.Windows.MessageBox.Show(tbi.Header + ": cell " + rown + " => " + exp.Message);
                }
                finally
                {
                    // Runs whether or not reading succeeded, so the workbook is closed and Excel
                    // quits on both paths.
                    workbook?.Close();
                    XlApp.Quit();
                }
            }
        }

        private bool DoesTheDisplayedXlsHaveUnsavedInfos()
        {
            // Only child Grids are inspected; these are the value grids. The label TextBlocks are
            // skipped. The method returns true at the first black-bordered, tagged control.
            foreach (TabItem ti in TabControlIsadg.Items)
            {
                var grid = ti.Content as Grid;
                foreach (var grdValue in grid.Children.OfType<Grid>())
                {
                    if (grdValue.Children.OfType<Control>().Where(t => t.BorderBrush == System.Windows.Media.Brushes.Black && t.Tag != null).Count() > 0) return true;
                }

            }
            return false;
        }


        private void Save()
        {
            //Sauvegarde dans le Xlsx
            Excel.Application XlApp = null;
            Excel._Workbook workbook = null;
            try
            {
                // If nothing is displayed, Tag is null and the first use of ie throws. The catch
                // then reports that the information was not saved.
                var ie = (IsadgElement)TabControlIsadg.Tag;
                Mouse.OverrideCursor = Cursors.Wait;
                XlApp = new Excel.Application();
                XlApp.Visible = false;
                workbook = XlApp.Workbooks.Open(Path.Combine(ie.LinkedDirectory.FullName, "Isadg.xlsx"));
                //On parcourt les items des Tabs
                foreach (TabItem ti in TabControlIsadg.Items)
                {
                    var grid = ti.Content as Grid;
                    foreach (var grdValue in grid.Children.OfType<Grid>())
                    {
                        // Only dirty, tagged controls are written, each to the sheet, row and
                        // column in its XlsFieldCoordinates.
                        foreach (Control ctl in grdValue.Children.OfType<Control>().Where(t => t.BorderBrush == System.Windows.Media.Brushes.Black && t.Tag != null))
                        {
                            var xlc = (XlsFieldCoordinates)(ctl.Tag);
                            Excel._Worksheet worksheet = workbook.Sheets[xlc.Sheet];
                            if (ctl is TextBox) worksheet.Cells[xlc.Row, xlc.Column] = (ctl as TextBox).Text;
                            // The ComboBox's SelectedValue is written as is, which is null when
                            // nothing is selected.
                            if (ctl is ComboBox) worksheet.Cells[xlc.Row, xlc.Column] = (ctl as ComboBox).SelectedValue;

                            // Resetting to gray clears the dirty flag so the next check finds
                            // nothing to save.
                            ctl.BorderBrush = System.Windows.Media.Brushes.Gray;
                        }
                    }
                }
                // The workbook is saved and Excel quits before ReevaluateIsComplete runs, so the
                // element is re-evaluated after the file is written.
                workbook.Save();
                XlApp.Quit();
                
                //On gère le problème de l'isComplete
                ie.ReevaluateIsComplete();

                Mouse.OverrideCursor = null;
            }
            catch (Exception exp)
            {
                // Close(false) discards the partial writes, and the cursor is restored so the UI
                // does not stay busy.
                workbook?.Close(false);
                XlApp?.Quit();
                Mouse.OverrideCursor = null;
                System.Windows.MessageBox.Show("Informations non sauvegardées ! " + exp.Message);
            }
        }

        private void DeleteElement(IsadgElement Element)
        {

            // Nothing happens unless the user confirms with Yes.
            if (System.Windows.MessageBox.Show("Voulez-vous vraiment supprimer l'élément " + Element.Title
                + " et tout ce qu'il contient ?", "torriVan", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                try
                {
                    // The tabs are cleared before Delete, so they no longer show the element being
                    // removed.
                    TabControlIsadg.Items.Clear();
                    if (Element.Delete() == false)
                    {
                        // When Delete returns false, the whole tree is cleared.
                        ExplorerTv.Items.Clear();
                    }
                }
                catch (Exception exp)
                {
                    MessageBox.Show(exp.Message);
                }
            }
        }

        #region events des menus

        private void ExplorerTv_KeyUp(object sender, KeyEventArgs e)
        {
            // The Delete key acts only when a tree item is selected.
            IsadgElement Element = (IsadgElement)ExplorerTv.SelectedItem;
            if (e.Key == Key.Delete && Element != null)
            {
                DeleteElement(Element);
            }
        }


        private void ReevaluateLinkedFichesMenuItem_Click(object sender, RoutedEventArgs e)
        {
            IsadgElement Element = (IsadgElement)ExplorerTv.SelectedItem;
            // Raising PropertyChanged for LinkedDirectory makes bindings on that property read it
            // again.
            Element.RaisePropertyChanged("LinkedDirectory");
        }

        private void DeleteElementMenuItem_Click(object sender, RoutedEventArgs e)
        {
            IsadgElement Element = (IsadgElement)ExplorerTv.SelectedItem;
            DeleteElement(Element);
        }

        private void AddXlsxMenuItem_Click(object sender, RoutedEventArgs e)
        {
            IsadgElement Element = (IsadgElement)ExplorerTv.SelectedItem;
            // Creates the workbook from the embedded Isadg resource, then shows it at once.
            Element.CreateXlsxFile(torriVan.Properties.Resources.Isadg);
            ShowXlsxFileContent(Element);
        }

        private void RenameElementMenuItem_Click(object sender, RoutedEventArgs e)
        {
            IsadgElement Element = (IsadgElement)ExplorerTv.SelectedItem;
            // Switching to "Edit" shows the edit box, and its Loaded/IsVisibleChanged handlers
            // then focus it.
            Element.DisplayMode = "Edit";
        }

        private void ShowLinkedFichesMenuItem_Click(object sender, RoutedEventArgs e)
        {
            IsadgElement Element = (IsadgElement)ExplorerTv.SelectedItem;
            // The path is made relative to the Fonds folder, and single quotes are doubled for the
            // SQL literal. For example, "Fonds\l'an" becomes 'l''an'.
            string query = @"select sdDpt.sdDptID from sdDpt inner join Isadg on sdDpt.sdDptCote=Isadg.IsadgCote 
            where IsadgXpath='" + Element.LinkedDirectory.FullName.Replace(ExtensionsMethods.StationSpecialsFolders("Fonds") + "\\", "")
                .Replace("'", "''") + "'";
            var fen = new formEncodage2("2", null, query);
            fen.Show();
        }

        private void BindCotexMenuItem_Click(object sender, RoutedEventArgs e)
        {
            //Récupération de la cote depuis cotex
            try
            {
                var Element = (IsadgElement)(ExplorerTv.SelectedItem);
                WPFCustomControls.dbCoteValidator cotevalid = new WPFCustomControls.dbCoteValidator();
                // If the "login" property is missing, ToString throws, and the catch below shows
                // the error.
                cotevalid.Login = Application.Current.Properties["login"].ToString();
                cotevalid.SyncActivated = true;
                cotevalid.Show();
                // The window is not modal, so the handler attached after Show still runs on
                // validation. It replaces the cote by removing the old one first, then associating
                // the new one.
                cotevalid.OnValidation += (c, args) =>
                {
                    this.Focus();
                    Element.RemoveAssociatedCote();
                    Element.AssociateCote(cotevalid.NewCote);
                };
            }
            catch (Exception exp)
            {
                MessageBox.Show("Erreur : " + exp.Message);
            }


        }

        private void UnbindCotexMenuItem_Click(object sender, RoutedEventArgs e)
        {
            IsadgElement Element = (IsadgElement)ExplorerTv.SelectedItem;
            // The cote is removed only after the user confirms with Yes.
            MessageBoxResult mbr = MessageBox.Show("Etes-vous sûr de vouloir supprimer la cote associée à ce dossier ?", "torriVan", MessageBoxButton.YesNo);
            if (mbr == MessageBoxResult.Yes)
            {
                Element.RemoveAssociatedCote();
            }
        }
        #endregion

        private void ExplorerTv_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                // A null NewValue, such as after the tree is cleared, results in an empty tab
                // view.
                var Element = e.NewValue as IsadgElement;
                ShowXlsxFileContent(Element);
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message);
            }
        }

        private void ExplorerTv_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // PreviewMouseDown fires before the selection changes, so edits go to the old
            // element's workbook while TabControlIsadg.Tag still points to it.
            if (DoesTheDisplayedXlsHaveUnsavedInfos()) Save();
        }

        private void CancelOpenFolderButton_Click(object sender, RoutedEventArgs e)
        {
            // Only hides the popup and leaves the tree unchanged.
            OpenFolderPopup.IsOpen = false;
        }

        private void OpenFolderButton_Click(object sender, RoutedEventArgs e)
        {
            //Affichage du fond ouvert
            if (FoldersListBox.SelectedIndex > -1)
            {
                OpenFolderPopup.IsOpen = false;
                // Only one root is shown: the tree is cleared and the chosen folder is added as
                // its single item.
                ExplorerTv.Items.Clear();
                Mouse.OverrideCursor = Cursors.Wait;
                try
                {
                    IsadgElement IA = new IsadgElement(Path.Combine(ExtensionsMethods.StationSpecialsFolders("Fonds"), (string)FoldersListBox.SelectedValue));
                    ExplorerTv.Items.Add(IA);
                    // CreateXlsxFile runs for the root after it has been added to the tree.
                    IA.CreateXlsxFile(torriVan.Properties.Resources.Isadg);
                }
                catch (Exception exp)
                {
                    System.Windows.MessageBox.Show(exp.Message);
                }
                finally
                {
                    // Sets the cursor to Arrow whether opening succeeded or failed.
                    Mouse.OverrideCursor = Cursors.Arrow;
                }
            }
        }

        private void VerifyCotesMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Items[0] is treated as the root, which is the single item OpenFolderButton_Click
            // adds.
            var IAE = ExplorerTv.Items[0] as IsadgElement;
            var BadFolders = IAE.VerifyAssociatedCotesForRootElement(); 
            if (BadFolders.Count == 0)
            {
                System.Windows.MessageBox.Show("Vérification accomplie. Pas d'erreur trouvée.");
            }
            else
            {
                // Reuses the folder popup in delete mode. Each entry is a pair whose Key is
                // displayed and whose Value is the folder, with multiple selection allowed.
                OpenFolderPopup.IsOpen = true;
                DeleteMissingFoldersButton.Visibility = Visibility.Visible;
                OpenFolderButton.Visibility = Visibility.Collapsed;
                FoldersListBox.ItemsSource = BadFolders;
                FoldersListBox.DisplayMemberPath = "Key";
                FoldersListBox.SelectedValuePath = "Value";
                FoldersListBox.SelectionMode = SelectionMode.Multiple;
            }
        }

        private void DeleteMissingFoldersButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFolderPopup.IsOpen = false;
                // Only the Values of the selected pairs are passed on. An empty selection passes
                // an empty list, and the success message is still shown.
                var selFols = FoldersListBox.SelectedItems.OfType<KeyValuePair<string, string>>().Select(kvp => kvp.Value).ToList();
                var IAE = ExplorerTv.Items[0] as IsadgElement;
                IAE.DeleteMissingFolders(selFols);

                System.Windows.MessageBox.Show("Suppression réussie");
            }
            catch (Exception exp)
            {
                System.Windows.MessageBox.Show(exp.Message);
            }
        }
    }





}
