/*
 * Builds and runs a record's editing page inside a tab. It reads zone and group metadata, then
 * either loads the record or takes a DataSet handed in by the caller. It lays out one GroupBox per
 * visible group. Central-table zones are bound to the first central row, and each cross-table
 * field is shown as a list panel of entries. Sending first turns typed list zones into ids, which
 * may look up or insert list rows. It then runs RecordRules.Statements as one batch and reloads.
 * ficheFields and ficheLists are rebuilt by every ShowFiche and serve ShowField and sub-table
 * linking. CheckOnCloseFiche guards reloads by offering to send pending changes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Iamlcs;

namespace WPFCustomControls
{
    /// <summary>
    /// Une fiche : une section par groupe de champs (dbDCGroup), chaque champ avec ses zones liées aux lignes de Record.ds ;
    /// les champs d'une table croisée sont une liste d'entrées (dbDockPanelWithListView).
    /// </summary>
    public partial class dbTabItem
    {
        /// <summary>
        /// Replaced by each LoadFiche with a freshly built DbRecord, so anything holding the
        /// previous ds no longer sees the displayed data.
        /// </summary>
        public DbRecord Record;
        /// <summary>
        /// Filled by ShowFiche from the central row's zone whose dbFieldName is "cote", and empty
        /// when there is none. The header, the ISAD(G) button and the save file name all read it.
        /// </summary>
        public string Cote = "";
        public Expander dbExpanderPreview = new Expander();

        /// <summary>
        /// Zone metadata for the whole database; row 0's dbCentralTable gives the central table
        /// name to FicheCentralTable.
        /// </summary>
        private DataTable ficheZones;
        private DataTable ficheGroups;
        /// <summary>
        /// When null, ShowFiche builds the header from Cote or the record id instead.
        /// </summary>
        private string ficheHeader;
        private TextBlock ficheHeaderText = new TextBlock();
        private ScrollViewer ficheContent = new ScrollViewer();
        private WebBrowser fichePreview;
        /// <summary>
        /// Keyed by dbZoneIDdbField and holding the line built for that field, so ShowField can
        /// scroll to it and focus it.
        /// </summary>
        private Dictionary<string, FrameworkElement> ficheFields = new Dictionary<string, FrameworkElement>();
        /// <summary>
        /// Keyed by table name, holding the first list panel built for that table; sub-table lists
        /// look up their parent's selected entry here.
        /// </summary>
        private Dictionary<string, dbDockPanelWithListView> ficheLists = new Dictionary<string, dbDockPanelWithListView>();

        private void InitFiche(string header, DataSet existingDS, int position)
        {
            ficheHeader = header;
            SetHeader(ficheHeaderText);

            SQL sql = new SQL("AlphaII", false);
            sql.CommandText = DbRecord.ZonesQuery(DbID) + DbRecord.ZonesOrder;
            ficheZones = sql.GetDataTable();
            // OngletsMasques is a '#'-separated list of group ids turned into SQL list syntax,
            // e.g. "3#7" becomes "3,7". An empty value becomes "0" so the not in() clause is never
            // empty.
            string hiddenGroups = OngletsMasques.Replace('#', ',');
            if (hiddenGroups.Length == 0)
            {
                hiddenGroups = "0";
            }
            // The order by dbDCGroupID sets the order of the sections on the page.
            sql.CommandText = @"select dbDCGroupID,dbDCGroupNom from dbDCGroup 
            where dbDCGroupID not in(" + hiddenGroups + ") and dbDCGroupID not in (49,50,51) and dbDCGroupIDdb=" + DbID + " order by dbDCGroupID";
            ficheGroups = sql.GetDataTable();

            DockPanel page = new DockPanel();
            // The ISAD(G) button exists only for database "2". Its handler reads dbRecordID and
            // Cote when clicked, so it follows later reloads.
            if (DbID == "2")
            {
                Button isadg = new Button();
                isadg.Content = "Voir dans l'ISAD(G)";
                isadg.Margin = new Thickness(5);
                isadg.Padding = new Thickness(3);
                isadg.HorizontalAlignment = HorizontalAlignment.Left;
                isadg.Click += (s, e) => ((torriVan.formEncodage2)Window.GetWindow(this)).OpenIsadg(dbRecordID, Cote);
                DockPanel.SetDock(isadg, Dock.Top);
                page.Children.Add(isadg);
            }
            // The browser only navigates when the expander is opened or when a reload happens
            // while it is open. It stays hidden when there is no PreviewUrl.
            fichePreview = new WebBrowser();
            fichePreview.Width = 500;
            dbExpanderPreview.Header = "Aperçu";
            dbExpanderPreview.ExpandDirection = ExpandDirection.Left;
            dbExpanderPreview.Content = fichePreview;
            dbExpanderPreview.Visibility = (PreviewUrl != null).ToVisibility();
            dbExpanderPreview.Expanded += (s, e) => NavigatePreview();
            DockPanel.SetDock(dbExpanderPreview, Dock.Right);
            page.Children.Add(dbExpanderPreview);
            ficheContent.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            // The last child of a DockPanel fills the space left over, so ficheContent must be
            // added after the docked button and expander.
            page.Children.Add(ficheContent);
            Content = page;

            // A supplied DataSet replaces the ds of a freshly built DbRecord, so its rows keep
            // whatever row states they carry. Statements later writes them as they are.
            if (existingDS != null)
            {
                Record = new DbRecord(dbRecordID, null, DbID, Login, NonEditableTables, null, true);
                Record.ds = existingDS;
                ShowFiche();
            }
            else
            {
                LoadFiche();
            }
        }

        private string FicheCentralTable()
        {
            // An empty name makes Record.ds.Tables[...] return null, which every caller checks.
            return ficheZones.Rows.Count > 0 ? ficheZones.Rows[0]["dbCentralTable"].ToString() : "";
        }

        /// <summary>Charge la fiche dbRecordID ; une nouvelle fiche reçoit sa ligne de table centrale (&lt;table&gt;ID = dbRecordID).</summary>
        private void LoadFiche()
        {
            // A new record with an empty central table gets one row whose <table>ID is dbRecordID,
            // so Statements emits its insert. The Rows.Count check keeps a second row from being
            // added.
            Record = new DbRecord(dbRecordID, null, DbID, Login, NonEditableTables, null, false);
            DataTable central = Record.ds.Tables[FicheCentralTable()];
            if (IsNewRecord && central != null && central.Rows.Count == 0)
            {
                DataRow row = central.NewRow();
                row[central.TableName + "ID"] = dbRecordID;
                central.Rows.Add(row);
            }
            ShowFiche();
        }

        private void ShowFiche()
        {
            // Both maps point at controls that are rebuilt below, so they are cleared first.
            ficheFields.Clear();
            ficheLists.Clear();
            string central = FicheCentralTable();
            DataTable centralTable = Record.ds.Tables[central];
            // Central inputs bind to the first visible central row. With no row the DataContext is
            // null and the inputs show nothing.
            DataRowView centralRow = centralTable != null && centralTable.DefaultView.Count > 0 ? centralTable.DefaultView[0] : null;
            DataRow coteZone = ficheZones.AsEnumerable().FirstOrDefault(z => z["dbFieldName"].ToString() == "cote" && z["dbTableName"].ToString() == central);
            Cote = coteZone != null && centralRow != null ? centralRow[coteZone["dbZoneName"].ToString()].ToString() : "";
            // The header comes from ficheHeader if given, else from Cote, else from the id. For
            // example, header null with Cote "A-12" gives "A-12"; empty Cote with id 57 gives
            // "Fiche 57".
            ficheHeaderText.Text = ficheHeader ?? (Cote.Length > 0 ? Cote : "Fiche " + dbRecordID);

            StackPanel sections = new StackPanel();
            foreach (DataRow group in ficheGroups.Rows)
            {
                GroupBox section = new GroupBox();
                section.Header = group["dbDCGroupNom"].ToString();
                section.Margin = new Thickness(5);
                StackPanel lines = new StackPanel();
                // Sorting by field position, then field, then zone order lets GroupBy (which keeps
                // first-appearance order) give fields in position order, with their zones in
                // order.
                DataRow[] groupZones = ficheZones.Select("dbFieldDCGroup=" + group["dbDCGroupID"], "dbFieldPosition, dbZoneIDdbField, dbZoneOrderIndbField");
                foreach (IGrouping<string, DataRow> field in groupZones.GroupBy(z => z["dbZoneIDdbField"].ToString()))
                {
                    DataRow[] zones = field.ToArray();
                    // The table comes from the field's first zone. Fields whose table is absent
                    // from ds get no line.
                    DataTable table = Record.ds.Tables[zones[0]["dbTableName"].ToString()];
                    if (table == null)
                    {
                        continue;
                    }
                    DockPanel line = new DockPanel();
                    line.Margin = new Thickness(2);
                    Label label = new Label();
                    label.Content = zones[0]["dbFieldNamePublic"].ToString();
                    label.Width = 180;
                    label.VerticalAlignment = VerticalAlignment.Top;
                    line.Children.Add(label);
                    // Central fields share the central row as DataContext through the WrapPanel.
                    // Any other table becomes a list of entries.
                    if (table.TableName == central)
                    {
                        WrapPanel inputs = new WrapPanel();
                        inputs.DataContext = centralRow;
                        foreach (DataRow zone in zones)
                        {
                            inputs.Children.Add(ZoneControl(zone, table));
                        }
                        line.Children.Add(inputs);
                    }
                    else
                    {
                        line.Children.Add(FicheList(table, zones));
                    }
                    lines.Children.Add(line);
                    ficheFields[field.Key] = line;
                }
                section.Content = lines;
                sections.Children.Add(section);
            }
            ficheContent.Content = sections;
            // After a reload, for example after sending, an open preview is refreshed to show the
            // stored record.
            if (dbExpanderPreview.IsExpanded)
            {
                NavigatePreview();
            }
        }

        /// <summary>La liste des entrées d'une table croisée ; celles d'une sous-table se rattachent à l'entrée choisie dans la liste de sa table parente.</summary>
        private dbDockPanelWithListView FicheList(DataTable table, DataRow[] zones)
        {
            string parent = zones[0]["dbTableParent"].ToString();
            // Entries of a direct cross table hang on the record itself through dbRecordID.
            Func<object> linkValue = () => dbRecordID;
            if (parent.Length > 0)
            {
                // A sub-table entry links to the entry selected in its parent's list. The parent
                // list is looked up when the value is asked for, so it may be built after this
                // one. This returns null when no parent entry is selected, and AddNewEntry then
                // refuses.
                linkValue = () =>
                {
                    dbDockPanelWithListView parentList;
                    DataRowView entry = ficheLists.TryGetValue(parent, out parentList) ? parentList.List.SelectedItem as DataRowView : null;
                    return entry == null ? null : entry[parent + "ID"];
                };
            }
            dbDockPanelWithListView list = new dbDockPanelWithListView(table, zones, DbRecord.LinkColumn(ficheZones, table.TableName), linkValue, ZoneControl);
            // Only the first list per table is registered as a possible parent.
            if (!ficheLists.ContainsKey(table.TableName))
            {
                ficheLists.Add(table.TableName, list);
            }
            return list;
        }

        private static string ColumnName(DataTable table, string name)
        {
            // DataColumnCollection lookups ignore case, so this returns the column's exact
            // spelling for binding paths. Unknown names are returned unchanged.
            return table.Columns.Contains(name) ? table.Columns[name].ColumnName : name;
        }

        /// <summary>
        /// Le contrôle d'une zone, lié à la ligne de son DataContext : case à cocher (dbZoneIsCheckBox), liste de choix des zones
        /// non modifiables (NonEditableTables), sinon texte (les sous-zones en lecture seule) ; une zone dont la liste est la table
        /// centrale d'une base (dbZoneRefDb) a un bouton qui ouvre la fiche désignée dans cette base.
        /// </summary>
        private FrameworkElement ZoneControl(DataRow zone, DataTable table)
        {
            string list = zone["dbZoneTableName"].ToString();
            // Any non-empty dbZoneIsSubZoneOfRefTable marks a sub-zone. Its text is read-only and
            // it gets no open button.
            bool isSubZone = zone["dbZoneIsSubZoneOfRefTable"].ToString().Length > 0;
            string cross = ColumnName(table, DbRecord.CrossColumn(zone));
            FrameworkElement control;
            if (zone["dbZoneIsCheckBox"].ToString() == "1")
            {
                CheckBox check = new CheckBox();
                check.VerticalAlignment = VerticalAlignment.Center;
                check.SetBinding(ToggleButton.IsCheckedProperty, new Binding(ColumnName(table, zone["dbZoneName"].ToString())) { Converter = new CheckBoxValueConverter() });
                control = check;
            }
            else if (list.Length > 0 && !isSubZone && zone["dbZoneBoolIsEditable"].ToString() == "0" && NonEditableTables != null && NonEditableTables.Tables.Contains(list))
            {
                DataTable choices = NonEditableTables.Tables[list];
                ComboBox combo = new ComboBox();
                combo.MinWidth = 150;
                // Several combos can share the same choices DefaultView. Without this, picking in
                // one would move the current item of the others.
                combo.IsSynchronizedWithCurrentItem = false;
                combo.ItemsSource = choices.DefaultView;
                // Zones with a second name display the prepared "Visuel" column of the choices.
                // The selected <list>ID is written to the row's cross column.
                combo.DisplayMemberPath = zone["dbZoneName2"].ToString().Length > 0 ? "Visuel" : ColumnName(choices, zone["dbZoneName"].ToString());
                combo.SelectedValuePath = ColumnName(choices, list + "ID");
                combo.SetBinding(Selector.SelectedValueProperty, new Binding(cross));
                control = combo;
            }
            else
            {
                StackPanel texts = new StackPanel();
                texts.Orientation = Orientation.Horizontal;
                // One text box per non-empty name, so a two-name zone shows two boxes side by
                // side.
                foreach (string name in new[] { zone["dbZoneName"].ToString(), zone["dbZoneName2"].ToString() }.Where(n => n.Length > 0))
                {
                    TextBox text = new TextBox();
                    text.MinWidth = 150;
                    text.IsReadOnly = isSubZone;
                    if (zone["dbZoneBoolIsPlainText"].ToString() == "1")
                    {
                        text.AcceptsReturn = true;
                        text.TextWrapping = TextWrapping.Wrap;
                        text.Width = 500;
                        text.MinHeight = 60;
                    }
                    // TwoWay bindings with PropertyChanged write each keystroke into the row. That
                    // marks it Modified, makes ds.HasChanges true and feeds ResolveTypedZones.
                    text.SetBinding(TextBox.TextProperty, new Binding(ColumnName(table, name))
                    {
                        Mode = isSubZone ? BindingMode.OneWay : BindingMode.TwoWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                    });
                    texts.Children.Add(text);
                }
                control = texts;
            }
            control.ToolTip = zone["dbZoneLabel"].ToString();
            control.Margin = new Thickness(2);
            string refDb = zone["dbZoneRefDb"].ToString();
            // A dbZoneRefDb of "0" means the zone points into no other database, so no open button
            // is added.
            if (refDb == "0" || isSubZone)
            {
                return control;
            }
            Button open = new Button();
            open.Content = "→";
            open.ToolTip = "Ouvrir la fiche liée";
            open.Margin = new Thickness(2);
            open.Click += (s, e) =>
            {
                // The row is read from the button's inherited DataContext when clicked: the
                // central row or the list entry. Empty or "0" ids open nothing.
                DataRowView row = open.DataContext as DataRowView;
                if (row != null && row[cross].ToString().Length > 0 && row[cross].ToString() != "0")
                {
                    torriVan.formEncodage2.OpenAnotherDb(refDb, row[cross].ToString());
                }
            };
            StackPanel linked = new StackPanel();
            linked.Orientation = Orientation.Horizontal;
            linked.Children.Add(control);
            linked.Children.Add(open);
            return linked;
        }

        public void ShowField(string dbFieldID)
        {
            FrameworkElement line;
            // Unknown field ids are ignored.
            if (ficheFields.TryGetValue(dbFieldID, out line))
            {
                line.BringIntoView();
                IInputElement first = FirstFocusable(line);
                if (first != null)
                {
                    Keyboard.Focus(first);
                }
            }
        }

        /// <summary>
        /// Depth-first search over the visual tree. It returns the first enabled, focusable
        /// Control, or null when none is found.
        /// </summary>
        private static IInputElement FirstFocusable(DependencyObject element)
        {
            Control control = element as Control;
            if (control != null && control.Focusable && control.IsEnabled)
            {
                return control;
            }
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                IInputElement found = FirstFocusable(VisualTreeHelper.GetChild(element, i));
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public void MoveToFicheNextGen(int position)
        {
            // A Cancel from the pending-changes prompt leaves the current record displayed.
            if (CheckOnCloseFiche().Values.Contains(MessageBoxResult.Cancel))
            {
                return;
            }
            DataView results = (DataView)SourceLv.ItemsSource;
            // position indexes the results DataView behind SourceLv, whose "id" column gives the
            // record to show.
            dbRecordID = results[position]["id"].ToString();
            SourceLv.SelectedItem = results[position];
            IsNewRecord = false;
            // The new record is not tied to any .daf file, so the file marker is cleared.
            fileSource = null;
            imgFileName.Visibility = Visibility.Collapsed;
            LoadFiche();
        }

        private void NavigatePreview()
        {
            if (PreviewUrl != null && dbRecordID != null)
            {
                // The address appends /records/<DbID>/<id>; for example, database 2 and record 57
                // give /records/2/57.
                fichePreview.Navigate(new Uri(PreviewUrl + "/records/" + DbID + "/" + dbRecordID));
            }
        }

        public void SendToBase()
        {
            SendFiche();
        }

        /// <summary>Envoie les modifications (RecordRules.Statements) en une fois, puis recharge la fiche depuis la base.</summary>
        private bool SendFiche()
        {
            bool sync = ((torriVan.formEncodage2)Window.GetWindow(this)).SyncActivated;
            try
            {
                // Typed list zones are turned into ids before Statements compares row versions, so
                // those ids are written in the same batch. A false return stops the send.
                if (!ResolveTypedZones(sync))
                {
                    return false;
                }
                DataTable central = Record.ds.Tables[FicheCentralTable()];
                // For a new record with an ISAD(G) parent, the parent id is written into the
                // central row before Statements. It then becomes part of the insert.
                if (IsNewRecord && IsadgParentID.Length > 0 && central != null && central.Rows.Count > 0 && central.Columns.Contains("sdDptIDIsadgParent"))
                {
                    central.Rows[0]["sdDptIDIsadgParent"] = IsadgParentID;
                }
                List<string> statements = RecordRules.Statements(Record.ds);
                if (statements.Count > 0)
                {
                    SQL sql = new SQL("AlphaII", false);
                    // All statements are joined with ";\r\n" and sent as one command.
                    sql.CommandText = string.Join(";\r\n", statements);
                    sql.DoDIU(sync, Login.ToString());
                }
            }
            catch (Exception ex)
            {
                // On error nothing is reloaded, so the edits stay in ds and the caller sees false.
                MessageBox.Show("Erreur lors de l'envoi vers la base : " + ex.Message, "dox@ML", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            // After a successful send the record is reloaded from the base. This rebuilds ds and
            // discards its row states.
            IsNewRecord = false;
            LoadFiche();
            return true;
        }

        /// <summary>
        /// Les zones modifiables d'une liste (dbZoneTableName) se tapent : la ligne de la liste qui porte le texte tapé devient
        /// celle de l'entrée (colonne de la zone) ; absente, elle est ajoutée à la liste, sauf si la liste est la table centrale
        /// d'une base (une fiche ne se crée pas ainsi). Une entrée de xdCle prend la sorte (xdCleRefTable) de la zone tapée.
        /// </summary>
        private bool ResolveTypedZones(bool sync)
        {
            SQL sql = new SQL("AlphaII", false);
            foreach (DataRow zone in ficheZones.Rows)
            {
                string list = zone["dbZoneTableName"].ToString();
                DataTable table = Record.ds.Tables[zone["dbTableName"].ToString()];
                string name = zone["dbZoneName"].ToString();
                string name2 = zone["dbZoneName2"].ToString();
                string cross = DbRecord.CrossColumn(zone);
                // Only editable, non-sub-zone list zones whose table holds the name, name2 and
                // cross columns are resolved.
                if (list.Length == 0 || zone["dbZoneIsSubZoneOfRefTable"].ToString().Length > 0 || zone["dbZoneBoolIsEditable"].ToString() != "1"
                    || table == null || !table.Columns.Contains(name) || !table.Columns.Contains(cross) || (name2.Length > 0 && !table.Columns.Contains(name2)))
                {
                    continue;
                }
                string kindColumn = table.TableName + "RefTable";
                // Cross columns ending in IDrefTable are shared by several lists. The
                // <table>RefTable column tells which list the id belongs to.
                bool byKind = cross.EndsWith("IDrefTable", StringComparison.OrdinalIgnoreCase) && table.Columns.Contains(kindColumn);
                foreach (DataRow row in table.Rows)
                {
                    if (row.RowState != DataRowState.Added && row.RowState != DataRowState.Modified)
                    {
                        continue;
                    }
                    string value = row[name].ToString();
                    string value2 = name2.Length > 0 ? row[name2].ToString() : "";
                    // An added row counts when it has any text. A modified row counts when name or
                    // name2 differs from its Original value. For example, an added row with
                    // "Dupont" and "" counts.
                    bool changed = row.RowState == DataRowState.Added ? value.Length + value2.Length > 0
                        : !row[name, DataRowVersion.Original].Equals(row[name]) || (name2.Length > 0 && !row[name2, DataRowVersion.Original].Equals(row[name2]));
                    if (!changed)
                    {
                        continue;
                    }
                    if (value.Length + value2.Length == 0)
                    {
                        // Cleared text sets the cross id to 0. For a shared cross column, this
                        // only happens when the row's kind is this zone's list, so another list's
                        // link survives.
                        if (!byKind || row[kindColumn].ToString() == list)
                        {
                            row[cross] = 0;
                        }
                        continue;
                    }
                    sql.CommandText = RecordRules.ListLookup(list, name, name2, value, value2);
                    DataTable found = sql.GetDataTable();
                    // Missing text is added to the list only when the list is not a database's
                    // central table (dbZoneRefDb "0"). It is then looked up again to get the new
                    // id.
                    if (found.Rows.Count == 0 && zone["dbZoneRefDb"].ToString() == "0")
                    {
                        sql.CommandText = RecordRules.ListInsert(list, name, name2, value, value2);
                        // This insert runs right away, before the record's own statements are
                        // sent.
                        sql.DoDIU(sync, Login.ToString());
                        sql.CommandText = RecordRules.ListLookup(list, name, name2, value, value2);
                        found = sql.GetDataTable();
                    }
                    if (found.Rows.Count == 0)
                    {
                        MessageBox.Show("« " + value + " » ne figure pas dans « " + zone["dbZoneLabel"] + " ».", "dox@ML", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return false;
                    }
                    // ListLookup orders by id, so the lowest matching id is taken.
                    row[cross] = found.Rows[0]["id"];
                    if (byKind)
                    {
                        row[kindColumn] = list;
                    }
                }
            }
            return true;
        }

        private void RefreshFiche()
        {
            // Without a Cancel, the record is reloaded from the base; a No answer thereby drops
            // the edits.
            if (!CheckOnCloseFiche().Values.Contains(MessageBoxResult.Cancel))
            {
                LoadFiche();
            }
        }

        /// <summary>Le fichier .daf tient la fiche (DbRecord), modifications non envoyées comprises.</summary>
        private void SaveFiche(bool saveAs)
        {
            // The dialog only appears on the first save or on Save As. Later saves reuse
            // fileSource.
            if (fileSource == null || saveAs)
            {
                Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
                sfd.Filter = "Fiche|*.daf";
                sfd.InitialDirectory = FolderArchives;
                // Characters not allowed in file names split the name, which is rejoined with "_".
                // For example "A/12" becomes "A_12".
                sfd.FileName = string.Join("_", (Cote.Length > 0 ? Cote : dbRecordID).Split(Path.GetInvalidFileNameChars()));
                if (sfd.ShowDialog() != true)
                {
                    return;
                }
                fileSource = sfd.FileName;
            }
            Record.Save(fileSource);
            imgFileName.Visibility = Visibility.Visible;
            imgFileName.ToolTip = fileSource;
            AddToRecents();
        }

        /// <summary>Modifications non envoyées : Oui les envoie (Annuler si l'envoi échoue), Non les abandonne, Annuler garde l'onglet.</summary>
        private Dictionary<string, MessageBoxResult> CheckOnCloseFiche()
        {
            // Keyed by record id and empty when nothing changed. Callers look for a Cancel among
            // the values.
            Dictionary<string, MessageBoxResult> answers = new Dictionary<string, MessageBoxResult>();
            if (Record != null && Record.ds.HasChanges())
            {
                MessageBoxResult answer = MessageBox.Show("La fiche « " + ficheHeaderText.Text + " » a des modifications qui ne sont pas dans la base. Voulez-vous les envoyer vers la base ?",
                    "dox@ML", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                // A Yes whose send fails is reported as Cancel, so the caller keeps the tab and
                // its edits.
                if (answer == MessageBoxResult.Yes && !SendFiche())
                {
                    answer = MessageBoxResult.Cancel;
                }
                answers.Add(dbRecordID ?? "", answer);
            }
            return answers;
        }
    }

    /// <summary>Case à cocher d'une zone -1/0 (dbZoneIsCheckBox).</summary>
    internal class CheckBoxValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any non-zero value is checked; null and DBNull are unchecked.
            return value != null && value != DBNull.Value && System.Convert.ToInt32(value) != 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Checked writes -1. Unchecked or indeterminate writes 0.
            return (bool?)value == true ? -1 : 0;
        }
    }

    /// <summary>
    /// Les entrées d'une table croisée d'une fiche (une colonne par zone), triées par rang (&lt;table&gt;Rang) quand la table en a un.
    /// </summary>
    public class dbDockPanelWithListView : DockPanel
    {
        public string CrossTableName = "";
        /// <summary>
        /// Empty when the table has no &lt;table&gt;Rang column. The view is then unsorted and
        /// keeps table order.
        /// </summary>
        public string CrossTableRang = "";
        internal ListView List = new ListView();
        private DataTable table;
        private DataRow[] zones;
        private string linkColumn;
        private Func<object> linkValue;

        internal dbDockPanelWithListView(DataTable table, DataRow[] zones, string linkColumn, Func<object> linkValue, Func<DataRow, DataTable, FrameworkElement> cell)
        {
            this.table = table;
            this.zones = zones;
            this.linkColumn = linkColumn;
            this.linkValue = linkValue;
            CrossTableName = table.TableName;
            if (table.Columns.Contains(CrossTableName + "Rang"))
            {
                CrossTableRang = table.Columns[CrossTableName + "Rang"].ColumnName;
            }
            // A view of its own, so this sort does not touch the table's DefaultView used by other
            // bindings.
            DataView entries = new DataView(table);
            entries.Sort = CrossTableRang;

            GridView columns = new GridView();
            foreach (DataRow zone in zones)
            {
                // Each cell hosts a ContentControl, non-focusable so Tab reaches the input inside.
                // Its DataContext is the row's DataRowView from the ListViewItem.
                FrameworkElementFactory host = new FrameworkElementFactory(typeof(ContentControl));
                host.SetValue(FocusableProperty, false);
                DataRow cellZone = zone;
                host.AddHandler(LoadedEvent, new RoutedEventHandler((s, e) =>
                {
                    ContentControl hostControl = (ContentControl)s;
                    // Loaded can fire again when the item re-enters the tree. The null check
                    // builds the zone control only once per cell.
                    if (hostControl.Content == null)
                    {
                        hostControl.Content = cell(cellZone, table);
                    }
                }));
                columns.Columns.Add(new GridViewColumn { Header = zone["dbZoneLabel"].ToString(), CellTemplate = new DataTemplate { VisualTree = host } });
            }
            List.View = columns;
            List.ItemsSource = entries;
            List.SelectionMode = SelectionMode.Single;
            List.MinHeight = 50;
            // L'entrée où l'on tape est l'entrée choisie : les commandes du ruban (monter, descendre, nouvelle entrée) s'y appliquent.
            List.GotKeyboardFocus += (s, e) =>
            {
                // ContainerFromElement finds the item that holds the focused element. Selecting it
                // makes the ribbon commands act on that entry.
                ListViewItem item = ItemsControl.ContainerFromElement(List, (DependencyObject)e.OriginalSource) as ListViewItem;
                if (item != null)
                {
                    item.IsSelected = true;
                }
            };
            MenuItem add = new MenuItem();
            add.Header = "Nouvelle entrée";
            add.Click += (s, e) => AddNewEntry(null);
            MenuItem remove = new MenuItem();
            remove.Header = "Supprimer l'entrée";
            remove.Click += (s, e) =>
            {
                DataRowView entry = List.SelectedItem as DataRowView;
                if (entry != null)
                {
                    // Delete marks a stored row Deleted, so Statements emits a delete; an Added
                    // row is dropped outright. The view no longer lists it either way.
                    entry.Row.Delete();
                }
            };
            List.ContextMenu = new ContextMenu();
            List.ContextMenu.Items.Add(add);
            List.ContextMenu.Items.Add(remove);
            Children.Add(List);
        }

        /// <summary>Les zones de xdCle qui désignent une ligne de la liste nommée par xdCleRefTable (une par liste, dans leur ordre).</summary>
        private List<DataRow> KindZones()
        {
            // One zone per list, in zone order. That order is the left-to-right column order
            // HorizontalMove steps through.
            return zones.Where(z => z["dbZoneTableName"].ToString().Length > 0 && z["dbZoneIsSubZoneOfRefTable"].ToString().Length == 0
                    && DbRecord.CrossColumn(z).EndsWith("IDrefTable", StringComparison.OrdinalIgnoreCase))
                .GroupBy(z => z["dbZoneTableName"].ToString()).Select(g => g.First()).ToList();
        }

        /// <summary>Ajoute une entrée (copie de source, vide si null) à la fin de la liste.</summary>
        public void AddNewEntry(DataRow source)
        {
            // The link is taken when adding. Without a record id or a selected parent entry,
            // nothing is added.
            object link = linkValue();
            if (link == null || link == DBNull.Value)
            {
                MessageBox.Show("Choisissez d'abord l'entrée (déjà envoyée vers la base) à laquelle rattacher la nouvelle.", "dox@ML");
                return;
            }
            DataRow row = table.NewRow();
            if (source != null)
            {
                // A copy takes every column the source table shares by name. The key, link and
                // rank are overwritten below so it becomes a new entry.
                foreach (DataColumn column in table.Columns)
                {
                    if (source.Table.Columns.Contains(column.ColumnName))
                    {
                        row[column] = source[column.ColumnName];
                    }
                }
            }
            else if (table.Columns.Contains(CrossTableName + "RefTable") && KindZones().Count > 0)
            {
                // An empty entry in a table with a kind column starts on the first list.
                row[CrossTableName + "RefTable"] = KindZones()[0]["dbZoneTableName"];
            }
            // A null key is left out of the insert, since Statements only writes non-null columns.
            row[CrossTableName + "ID"] = DBNull.Value;
            row[linkColumn] = link;
            if (CrossTableRang.Length > 0)
            {
                // Example: entries ranked 1, 2 and 5 give the new entry 6. Deleted rows are not
                // counted.
                row[CrossTableRang] = RecordRules.NextRank(table, CrossTableRang);
            }
            table.Rows.Add(row);
            // The new row is found in the sorted view so it can be selected and scrolled to.
            DataRowView added = ((DataView)List.ItemsSource).Cast<DataRowView>().First(v => v.Row == row);
            List.SelectedItem = added;
            List.ScrollIntoView(added);
        }

        public void VerticalMove(int direction)
        {
            // SwapRanks first renumbers duplicate or empty ranks 1..n, then swaps with the
            // neighbour. It returns -1 at either end, and the selection stays put.
            int target = RecordRules.SwapRanks((DataView)List.ItemsSource, List.SelectedIndex, direction, CrossTableRang);
            if (target >= 0)
            {
                List.SelectedIndex = target;
                // The layout is updated so the container at target exists before it is focused.
                List.UpdateLayout();
                ListViewItem item = List.ItemContainerGenerator.ContainerFromIndex(target) as ListViewItem;
                if (item != null)
                {
                    item.Focus();
                }
            }
        }

        /// <summary>
        /// xdCle : chaque entrée désigne (xdCleIDrefTable) une ligne de la liste que nomme xdCleRefTable, une colonne par liste
        /// (sdCle : mot-clé sujet, spNom : personne). Gauche/droite passe l'entrée à la liste de la colonne voisine, sur la ligne
        /// qui y porte le même texte ("Nom, Prénoms") ; sans une telle ligne, l'entrée ne bouge pas.
        /// </summary>
        public void HorizontalMove(int direction)
        {
            DataRowView entry = List.SelectedItem as DataRowView;
            string kindColumn = CrossTableName + "RefTable";
            List<DataRow> kinds = KindZones();
            // -1 when nothing is selected, the table has no kind column, or the entry's kind is
            // none of the kind zones.
            int index = entry == null || !table.Columns.Contains(kindColumn) ? -1 : kinds.FindIndex(z => z["dbZoneTableName"].ToString() == entry[kindColumn].ToString());
            if (index < 0 || index + direction < 0 || index + direction >= kinds.Count)
            {
                return;
            }
            DataRow from = kinds[index];
            DataRow to = kinds[index + direction];
            string[] fromNames = new[] { from["dbZoneName"].ToString(), from["dbZoneName2"].ToString() }.Where(n => n.Length > 0 && table.Columns.Contains(n)).ToArray();
            // The source names are joined with ", ", skipping empty ones. For example, "Dupont"
            // and "Jean" give "Dupont, Jean".
            string text = string.Join(", ", fromNames.Select(n => entry[n].ToString()).Where(v => v.Length > 0));
            string name = to["dbZoneName"].ToString();
            string name2 = to["dbZoneName2"].ToString();
            string value = text;
            string value2 = "";
            // A two-name target splits at the first ", ". For example, "Dupont, Jean" gives
            // "Dupont" and "Jean"; text without ", " stays whole in the first name.
            if (name2.Length > 0 && text.Contains(", "))
            {
                value = text.Substring(0, text.IndexOf(", "));
                value2 = text.Substring(text.IndexOf(", ") + 2);
            }
            SQL sql = new SQL("AlphaII", false);
            sql.CommandText = RecordRules.ListLookup(to["dbZoneTableName"].ToString(), name, name2, value, value2);
            DataTable found = sql.GetDataTable();
            // No match leaves the entry unchanged.
            if (found.Rows.Count == 0)
            {
                MessageBox.Show("« " + text + " » ne figure pas dans « " + to["dbZoneLabel"] + " ».", "dox@ML");
                return;
            }
            // The kind and the target's cross id are set together. The source name columns are
            // cleared and the target's filled, so ResolveTypedZones sees matching text at send
            // time.
            entry.Row[kindColumn] = to["dbZoneTableName"];
            entry.Row[DbRecord.CrossColumn(to)] = found.Rows[0]["id"];
            foreach (string fromName in fromNames)
            {
                entry.Row[fromName] = DBNull.Value;
            }
            if (table.Columns.Contains(name))
            {
                entry.Row[name] = value;
            }
            if (name2.Length > 0 && table.Columns.Contains(name2))
            {
                entry.Row[name2] = value2;
            }
        }
    }
}
