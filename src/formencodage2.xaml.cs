/*
 * Builds a ribbon window for browsing and editing one database, chosen by dbID. The constructor
 * reads that database's metadata (title, fields, central table, zones) over the "AlphaII"
 * connection and uses it to fill the ribbon menus, the advanced-search grids and the field
 * buttons; later handlers depend on dbZones, centraltable, FieldsToDuplicate and dblct, so the
 * constructor must run first. Searches typed in the quick box or built in the criterion grids
 * become executeSearch calls on a query tab kept in GlobalTC, and each advanced search is stored
 * in ExecutedSearches so it can be replayed. The criterion grids are addressed only by (row,
 * column), with each criterion taking an operator, zone and text column three apart, so handlers
 * find neighbours by column offsets. Other handlers review duplicate groups (sdDbl) and cr groups
 * (crGrp), open and save .dal/.daf files, keep a recent-files list in settings and create or
 * duplicate records.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Iamlcs;
using System.Windows.Controls.Ribbon;
using WPFCustomControls;
using SearchCriterionAdvancedGroup = Iamlcs.SqlQueryGeneration.SearchCriterionAdvancedGroup;
using SearchCriterionAdvanced = Iamlcs.SqlQueryGeneration.SearchCriterionAdvanced;

namespace torriVan
{
    /// <summary>
    /// Logique d'interaction pour formEncodage2.xaml
    /// </summary>
    public partial class formEncodage2 : RibbonWindow
    {
        /// <summary>
        /// Set to true in the constructor and handed to dblct, to the cote validator and to DoDIU
        /// in newFCommand, so they all share one value.
        /// </summary>
        public bool SyncActivated;
        public string UserGroup;
        /// <summary>
        /// Read as text; dblct receives true only when the value is exactly "1".
        /// </summary>
        public string EncodageLevel;

        /// <summary>
        /// Filled only when dbID is "2" or "10". For any other database it stays null and is passed
        /// unchanged to every tab that AddTab creates.
        /// </summary>
        public string previewUrl = null;
        /// <summary>
        /// Name of the table flagged dbTableFinalField=1. It is also used to build the riMax
        /// counter column for new records and the fallback cross-ID column name in advanced search.
        /// </summary>
        public string centraltable = "";
        /// <summary>
        /// Inserted directly into the SQL text of many queries, so it must be a bare numeric ID
        /// such as "2".
        /// </summary>
        public string dbID = "";

        /// <summary>
        /// Zone metadata loaded in the constructor. It is the item source of every zone selector
        /// and the table that RefillTextCb looks up by dbZoneID.
        /// </summary>
        public DataTable dbZones = new DataTable();
        /// <summary>
        /// Maps dbFieldID to true when dbFieldIsDuplicatedByDefault is "1"; every new tab receives
        /// this same dictionary.
        /// </summary>
        public Dictionary<string, bool> FieldsToDuplicate = null;

        /// <summary>
        /// History of advanced searches, in the order they ran. The Tags of previousSearch and
        /// nextSearch hold indexes into this list.
        /// </summary>
        public List<List<SearchCriterionAdvancedGroup>> ExecutedSearches = new List<List<SearchCriterionAdvancedGroup>>();

        /// <summary>
        /// One lists-correction tool for the whole window. It is wired to ribbon controls in the
        /// constructor and shared with every tab and with the validations popup.
        /// </summary>
        public dbListsCorrectionsTool dblct = null;

        /// <summary>
        /// Lookup tables for the non-editable zones, keyed by table name. Non-editable zone
        /// criteria use them as item source, and record tabs and the fusion form receive them too.
        /// </summary>
        public DataSet DataSetOfNonEditableDataTables = null;

        /// <summary>
        /// Query tab used to show the current duplicate group. It is reused while it is still in
        /// GlobalTC and recreated after the user closes it.
        /// </summary>
        public dbTabItem TabForDbls = null;

        /// <summary>
        /// dbrecordIDParameter opens that record in a tab at startup, and requeteext runs that
        /// query text in a new query tab.
        /// </summary>
        public formEncodage2(string dbIDParameter = "2", string dbrecordIDParameter = null, string requeteext = null)
        {
            InitializeComponent();
            // Starts the recent-files setting at "" so the Split calls in ActualiserRecents never
            // run on null.
            if (Properties.Settings.Default.previousTabItem == null)
            {
                Properties.Settings.Default.previousTabItem = "";
            }
            // Resets the query-tab counter that AddTab increments. It lives in application-wide
            // properties, so building a new window restarts numbering for every window.
            Application.Current.Properties["Requete"] = 0;
            dbID = dbIDParameter;
            // Both properties must be set before the window is built; a missing key returns null
            // and ToString throws.
            UserGroup = Application.Current.Properties["droits_db"].ToString();
            EncodageLevel = Application.Current.Properties["enclev"].ToString();
            SyncActivated = true;

            // The stored colour string goes through BrushConverter, so an unparsable setting
            // throws here and the window is never built.
            this.Background = (Brush)new BrushConverter().ConvertFromString(Properties.Settings.Default.BackGroundColor);
            ApplicationRibbon.Background = (Brush)new BrushConverter().ConvertFromString(Properties.Settings.Default.BackGroundColor);
            GlobalTC.Background = Brushes.Transparent;

            // One SQL object serves every query in the constructor; each query only replaces
            // CommandText before reading.
            SQL sql = new SQL("AlphaII", false);
            // The numeric-search stack and the duplicates ribbon tab are hidden for every database
            // except "2".
            if (dbID != "2")
            {
                stpAvNum.Visibility = Visibility.Hidden;
                dblRibbonTab.Visibility = Visibility.Hidden;
            }

            // Only "2" and "10" get a preview URL. "10" also hides the encoding tab, shows the cr
            // tab and fills its level menu.
            switch (dbID)
            {
                case "2":
                    previewUrl = ExtensionsMethods.GetWebServerName();
                    break;
                case "10":
                    EncodageTab.Visibility = Visibility.Collapsed;
                    previewUrl = ExtensionsMethods.GetWebServerName();
                    crRibbonTab.Visibility = Visibility.Visible;
                    // Builds one menu entry per group level, highest first. For example, a level
                    // 80 with 12 groups becomes the header "80% (12)" with Tag "80", and
                    // DisplayInfoForCrGroup later uses that Tag in its query.
                    sql.CommandText = "select crGrpLevel,COUNT(*) as compte from crGrp group by crGrpLevel order by crGrpLevel desc";
                    DataTable crLevels = sql.GetDataTable();
                    foreach (DataRow levelRow in crLevels.Rows)
                    {
                        RibbonMenuItem crLevel = new RibbonMenuItem();
                        crLevel.Header = levelRow["crGrpLevel"].ToString() + "% (" + levelRow["compte"].ToString() + ")";
                        crLevel.Tag = levelRow["crGrpLevel"].ToString();
                        // crLevel is declared inside the loop, so each handler refers to its own
                        // item. Unchecking every item first keeps exactly one level checked, and
                        // its header is copied into the crGroupLevel label.
                        crLevel.Click += (s, args) =>
                        {
                            foreach (RibbonMenuItem levelItem in crProbSplitButton.Items)
                            {
                                levelItem.IsChecked = false;
                            }
                            crGroupLevel.Content = crLevel.Header;
                            crLevel.IsChecked = true;
                        };
                        crProbSplitButton.Items.Add(crLevel);
                    }
                    break;
            }

            // Rows[0] throws if dbID is not in dbDBase. Otherwise the title reads as name followed
            // by the initial in parentheses.
            sql.CommandText = "select dbDBaseNom, dbDBaseInitiale from dbDBase where dbDBaseID=" + dbID;
            DataRow dbaseRow = sql.GetDataTable().Rows[0];
            this.Title = dbaseRow["dbDBaseNom"].ToString() + " (" + dbaseRow["dbDBaseInitiale"].ToString() + ")";

            // Only fields in a DC group above 0 are kept, and the 'cote' and 'encodage' fields are
            // left out.
            sql.CommandText = @"select dbFieldPosition,dbFieldNamePublic,dbFieldSpecialField,dbFieldGroup,dbFieldID,dbFieldIsDuplicatedByDefault from dbField 
                where dbFieldDb=" + dbID + @" and dbFieldDcGroup>0 and dbFieldName not in ('cote','encodage')
                order by dbFieldPosition";
            // ToDictionary throws if a dbFieldID appears twice. A field's value is true only when
            // its flag reads exactly "1".
            FieldsToDuplicate = sql.GetDataTable().AsEnumerable()
                .ToDictionary(row => row["dbFieldID"].ToString(), row => row["dbFieldIsDuplicatedByDefault"].ToString() == "1");

            sql.CommandText = "select dbTable.dbTableName from dbTable where dbTableDb=" + dbID + " and dbTableFinalField=1";
            // If several tables carry the final-field flag, the first row returned is used; with
            // none, Rows[0] throws.
            centraltable = sql.GetDataTable().Rows[0]["dbTableName"].ToString();

            // This check-all entry has no Tag. Handlers use that to tell it apart from zone
            // entries, whose Tag holds the dbZoneID.
            RibbonMenuItem allIndexZones = new RibbonMenuItem();
            allIndexZones.Header = "Tous cocher/décocher";
            allIndexZones.IsCheckable = true;
            allIndexZones.Click += (s, args) =>
            {
                // Keeps the menu open and copies the check-all entry's own new state to every
                // tagged zone entry.
                ribCbPlainText.IsDropDownOpen = true;
                foreach (RibbonMenuItem zoneItem in ribCbPlainText.Items.OfType<RibbonMenuItem>())
                {
                    if (zoneItem.Tag != null)
                    {
                        zoneItem.IsChecked = allIndexZones.IsChecked;
                    }
                }
            };
            ribCbPlainText.Items.Add(allIndexZones);
            // The Separator is not a RibbonMenuItem, so every OfType<RibbonMenuItem> loop over
            // this menu skips it.
            ribCbPlainText.Items.Add(new Separator());

            // Same check-all entry for the second menu, which lists zones without a words index.
            RibbonMenuItem allNoIndexZones = new RibbonMenuItem();
            allNoIndexZones.Header = "Tous cocher/décocher";
            allNoIndexZones.IsCheckable = true;
            allNoIndexZones.Click += (s, args) =>
            {
                ribCb2PlainText.IsDropDownOpen = true;
                foreach (RibbonMenuItem zoneItem in ribCb2PlainText.Items.OfType<RibbonMenuItem>())
                {
                    if (zoneItem.Tag != null)
                    {
                        zoneItem.IsChecked = allNoIndexZones.IsChecked;
                    }
                }
            };
            ribCb2PlainText.Items.Add(allNoIndexZones);
            ribCb2PlainText.Items.Add(new Separator());

            // The first branch selects zones of this database's fields. The second adds sub-zones:
            // a zone whose dbZoneIsSubZoneOfRefTable names another zone's table takes that zone's
            // field for ordering and gets an empty dbTableName. The result is sorted by field
            // position, then by order within the field.
            sql.CommandText = @"select dbZone.dbZoneLabel, dbZoneID, dbZoneName, dbZoneBoolIsEditable,
                dbZoneTableName,dbTableName, dbZoneWithListOnTheFly, dbZoneName2, dbZoneNameNaked as ZoneNameNaked, dbZoneBoolIsPlainText,
                dbField.dbFieldPosition,dbZone.dbZoneOrderIndbField, dbZoneLabel + ' (' + dbFieldNamePublic + ')' as visuellabel,
                dbZoneIsCheckBox,dbZoneSupZonesInSelect,dbZoneOrderInComboBox,dbZoneHasWordsIndex
                from dbZone
                inner join dbField on dbZone.dbZoneIDdbField=dbField.dbFieldID
                inner join dbTable on dbZone.dbZoneIDdbTable=dbTable.dbTableID
                inner join dbDCGroup on dbField.dbFieldDCGroup=dbDCGroup.dbDCGroupID
                where dbZoneIsExcluded=0 and dbFieldDb=" + dbID + @" union
                select a.dbZoneLabel, a.dbZoneID, a.dbZoneName, a.dbZoneBoolIsEditable,
                a.dbZoneTableName, '' as dbTableName, a.dbZoneWithListOnTheFly, a.dbZoneName2, a.dbZoneNameNaked as ZoneNameNaked, a.dbZoneBoolIsPlainText,
                dbField.dbFieldPosition,a.dbZoneOrderIndbField, a.dbZoneLabel  + ' (' + dbFieldNamePublic + ')' as visuellabel,
                a.dbZoneIsCheckBox,a.dbZoneSupZonesInSelect,a.dbZoneOrderInComboBox,a.dbZoneHasWordsIndex
                from dbZone as a
                inner join dbZone as b on a.dbZoneIsSubZoneOfRefTable=b.dbZoneTableName and LEN(a.dbZoneIsSubZoneOfRefTable)>0
                inner join dbField on b.dbZoneIDdbField=dbField.dbFieldID
                inner join dbDCGroup on dbField.dbFieldDCGroup=dbDCGroup.dbDCGroupID
                where a.dbZoneIsExcluded=0 and dbFieldDb=" + dbID + " order by dbField.dbFieldPosition,dbZone.dbZoneOrderIndbField";
            dbZones = sql.GetDataTable();
            // Only rows with dbZoneBoolIsEditable=0 go into the lookup data set.
            DataSetOfNonEditableDataTables = ExtensionsMethods.GetDataSetOfNonEditableDataTables(dbZones.Select("dbZoneBoolIsEditable=0"));

            // Zones with a words index go into the first menu, checked. Zones with no index but a
            // non-empty ZoneNameNaked go into the second menu, unchecked. A zone with index 0 and
            // an empty naked name appears in neither menu.
            foreach (DataRow zoneRow in dbZones.Rows)
            {
                if (Convert.ToInt32(zoneRow["dbZoneHasWordsIndex"]) > 0 || zoneRow["ZoneNameNaked"].ToString().Length > 0)
                {
                    RibbonMenuItem zoneItem = new RibbonMenuItem();
                    zoneItem.Header = zoneRow["dbZoneLabel"].ToString();
                    zoneItem.IsCheckable = true;
                    zoneItem.Tag = zoneRow["dbZoneID"].ToString();
                    if (Convert.ToInt32(zoneRow["dbZoneHasWordsIndex"]) > 0)
                    {
                        // Reopening the drop-down after each click lets the user tick several
                        // zones in a row.
                        zoneItem.Click += (s, args) => { ribCbPlainText.IsDropDownOpen = true; };
                        zoneItem.IsChecked = true;
                        ribCbPlainText.Items.Add(zoneItem);
                    }
                    else
                    {
                        zoneItem.Click += (s, args) => { ribCb2PlainText.IsDropDownOpen = true; };
                        zoneItem.IsChecked = false;
                        ribCb2PlainText.Items.Add(zoneItem);
                    }
                }
            }

            // Builds the Recents menu from the saved setting without adding an entry.
            ActualiserRecents();

            // dblct is given this window's tab control, ribbon tab and validation button, and its
            // own button and grids are placed in the ribbon groups. The validation button is
            // refreshed only after all of this wiring is done.
            dblct = new dbListsCorrectionsTool(dbID, EncodageLevel == "1");
            dblct.UserID = Application.Current.Properties["login"].ToString();
            dblct.GlobalTC = GlobalTC;
            dblct.ListesRibbonTab = clRibbonTab;
            dblct.CentralTableName = centraltable;
            dblct.clValidationOpenButton = clValidationOpenButton;
            dblct.SyncActivated = SyncActivated;
            clExecutionGroup.Items.Add(dblct.clExecutionButton);
            clSelectionGroup.Items.Add(dblct.clSelectionGrid);
            clCorrectionGroup.Items.Add(dblct.clCorrectionGrid);
            dblct.RefreshValidationOpenButton();

            if (dbID != "10")
            {
                clFusionGroup.Visibility = Visibility.Hidden;
            }

            // Thirty columns fit ten criteria of three columns each; AddCriterionGroup stops at
            // column 27, whose text sits in column 29. The main grid gets 3 rows and the popup 7.
            // doSearch treats popup rows as rows 3 to 9.
            for (int i = 0; i < 30; i++)
            {
                GrdAdvancedSearch.ColumnDefinitions.Add(new ColumnDefinition());
                ASpopupGrd.ColumnDefinitions.Add(new ColumnDefinition());
            }
            for (int i = 0; i < 3; i++)
            {
                GrdAdvancedSearch.RowDefinitions.Add(new RowDefinition());
            }
            for (int i = 3; i < 10; i++)
            {
                ASpopupGrd.RowDefinitions.Add(new RowDefinition());
            }

            // The asterisk toggle sits at row 0, column 0 of the main grid, so AddCriterionGroup
            // puts no operator there. It starts checked, and doSearch copies its state into
            // EndingGenericCharacter for every criterion.
            RibbonToggleButton asteriskButton = new RibbonToggleButton();
            Grid.SetColumn(asteriskButton, 0);
            Grid.SetRow(asteriskButton, 0);
            asteriskButton.IsChecked = true;
            // If building the image throws, a message is shown and the button is still added,
            // without an icon.
            try
            {
                asteriskButton.SmallImageSource = new BitmapImage(new Uri("../../images/asterisque.png", UriKind.Relative));
            }
            catch
            {
                MessageBox.Show("image introuvable");
            }
            asteriskButton.ToolTip = "Astérique automatique en fin de critère";
            GrdAdvancedSearch.Children.Add(asteriskButton);

            // Each row starts with one criterion at column 0, followed by a trailing "+" operator
            // at column 3.
            for (int i = 0; i < 3; i++)
            {
                AddCriterionGroup(GrdAdvancedSearch, 0, i, null);
            }
            for (int i = 0; i < 7; i++)
            {
                AddCriterionGroup(ASpopupGrd, 0, i, null);
            }

            // doSearch picks quick search over advanced search by checking whether this box has
            // focus, so it gets focus at startup.
            ribTBUniqueSearch.Focus();
            Keyboard.Focus(ribTBUniqueSearch);

            // The setting holds hidden group IDs separated by '#', which are turned into an SQL
            // list; for example "3#7" becomes "3,7". "0" stands in when nothing is hidden so the
            // "not in (...)" list is never empty.
            string hiddenGroups = Properties.Settings.Default.ongletsMasques.Replace('#', ',');
            if (hiddenGroups.Length == 0)
            {
                hiddenGroups = "0";
            }
            sql.CommandText = @"select dbDCGroupID,dbDCGroupNom from dbDCGroup 
            where dbDCGroupID not in(" + hiddenGroups + ") and dbDCGroupID not in (49,50,51) and dbDCGroupIDdb=" + dbID + " order by dbDCGroupID";
            DataTable dcGroups = sql.GetDataTable();
            foreach (DataRow dcGroupRow in dcGroups.Rows)
            {
                RibbonGroup fieldsGroup = new RibbonGroup();
                // Only the first DC group is stored in GlobalTC.Tag, as a two-item list of its
                // name and false.
                if (dcGroups.Rows.IndexOf(dcGroupRow) == 0)
                {
                    List<object> firstGroup = new List<object>();
                    firstGroup.Add(dcGroupRow["dbDCGroupNom"].ToString());
                    firstGroup.Add(false);
                    GlobalTC.Tag = firstGroup;
                }
                fieldsGroup.Header = dcGroupRow["dbDCGroupNom"].ToString();
                sql.CommandText = @"select dbFieldPosition,dbFieldNamePublic,dbFieldID from dbField 
                where dbFieldDb=" + dbID + " and dbFieldDcGroup=" + dcGroupRow["dbDCGroupID"].ToString() + " order by dbFieldPosition";
                DataTable fields = sql.GetDataTable();
                foreach (DataRow fieldRow in fields.Rows)
                {
                    // Each button's Tag holds the dbFieldID, which fieldbtn_Click passes to
                    // ShowField on the active record tab.
                    Button fieldbtn = new Button();
                    fieldbtn.Content = fieldRow["dbFieldNamePublic"].ToString();
                    fieldbtn.Tag = fieldRow["dbFieldID"].ToString();
                    fieldbtn.Margin = new Thickness(3);
                    fieldbtn.Padding = new Thickness(3);
                    fieldbtn.Click += fieldbtn_Click;
                    fieldsGroup.Items.Add(fieldbtn);
                }
                EncodageTab.Items.Add(fieldsGroup);
            }

            if (dbID == "2")
            {
                // Only database "2" gets the fonds combo. doSearch reads the "cote" and "id"
                // columns of the selected row from this data.
                DataTable fonds = IsadgDB.GetFonds();
                cbBelongsToFonds.ItemsSource = fonds.DefaultView;
            }
            else
            {
                labelFonds.Visibility = Visibility.Hidden;
                cbBelongsToFonds.Visibility = Visibility.Hidden;
            }

            if (dbrecordIDParameter != null)
            {
                // AddTab selects the new tab, so the record opens in front.
                AddTab(dbTabItemType.Fiche, previewUrl, dbrecordIDParameter);
            }

            if (requeteext != null)
            {
                // AddTab leaves the new query tab selected, which is why SelectedItem is the tab
                // that runs the external query text.
                AddTab(dbTabItemType.Requete, previewUrl, dbrecordIDParameter);
                dbTabItem RequeteTab = GlobalTC.SelectedItem as dbTabItem;
                RequeteTab.executeSearch(null, null, null, requeteext, null);
            }
        }

        #region EventHandlers / Delegates

        /// <summary>
        /// dblGroupID.Tag holds the current group's 1-based index. Previous and next pass index -1
        /// or +1, and MoveAndDisplayGroup rejects an index out of range.
        /// </summary>
        private void PrevDblGrp_Click(object sender, RoutedEventArgs e)
        {
            int GroupIDindex = Convert.ToInt32(dblGroupID.Tag);
            MoveAndDisplayGroup(GroupIDindex - 1);
        }

        private void NextDblGrp_Click(object sender, RoutedEventArgs e)
        {
            int GroupIDindex = Convert.ToInt32(dblGroupID.Tag);
            MoveAndDisplayGroup(GroupIDindex + 1);
        }

        private void MoveAndDisplayGroup(int aimedgrp)
        {
            SQL sql = new SQL("AlphaII", false);
            // Lists the distinct duplicate-group IDs whose sdDblConfirmed equals the current mode
            // value, "0" or "1", in ascending order.
            sql.CommandText = "select distinct sdDblGroupID from sdDbl where sdDblConfirmed=" + GetFusionMode() + " order by sdDblGroupID";
            DataTable tableofgroups = sql.GetDataTable();

            if (tableofgroups.Rows.Count > 0)
            {
                // aimedgrp is 1-based. For example, with 3 groups, aimedgrp 4 or 0 only shows the
                // out-of-range message; aimedgrp 2 shows row 1 and a label like "Groupe 2/3
                // (ID:57)".
                if (aimedgrp <= tableofgroups.Rows.Count && aimedgrp >= 1)
                {
                    DataRow selgroup = tableofgroups.Rows[aimedgrp - 1];
                    string groupid = selgroup["sdDblGroupID"].ToString();
                    dblGroupID.Content = "Groupe " + aimedgrp + "/" + tableofgroups.Rows.Count + " (ID:" + groupid + ")";
                    dblGroupID.Tag = aimedgrp;

                    // A new query tab is made if the duplicates tab was never created or has been
                    // closed; AddTab selects it, so SelectedItem is that new tab.
                    if (TabForDbls == null || !GlobalTC.Items.Contains(TabForDbls))
                    {
                        AddTab(dbTabItemType.Requete, previewUrl);
                        TabForDbls = GlobalTC.SelectedItem as dbTabItem;
                    }
                    // Loads into the duplicates tab the sdDpt records whose cote belongs to the
                    // chosen group.
                    TabForDbls.executeSearch(null, null, null, "select sdDptID from sdDpt inner join sdDbl on sdDptCote=sdDlbCote where sdDblGroupID=" + groupid, null);
                }
                else
                {
                    MessageBox.Show("Index du groupe hors limite.");
                }
            }
            else
            {
                MessageBox.Show("Aucun groupe à confirmer.");
            }
        }

        private string GetFusionMode()
        {
            // IsChecked is a nullable bool, so comparing with true also handles null. Regroup mode
            // maps to "0" and every other state to "1".
            if (dblRegroupRadio.IsChecked == true)
            {
                return "0";
            }
            else
            {
                return "1";
            }
        }

        private string GetSelectedCotes()
        {
            string condition = "";

            // Returns a list only while the duplicates tab is open and selected and lists more
            // than one row. For example, rows with cotes O'A and B give "'O''A','B'"; otherwise
            // the result is "", which ManageGrp reads as no group selected.
            if (TabForDbls != null && GlobalTC.Items.Contains(TabForDbls) && TabForDbls.IsSelected == true)
            {
                DataView dv = (DataView)TabForDbls.dbListView.ItemsSource;
                DataTable table = dv.ToTable();
                if (table.Rows.Count > 1)
                {
                    condition = string.Join(",", table.AsEnumerable().Select(row => "'" + row["cote"].ToString().Replace("'", "''") + "'"));
                }
            }

            return condition;
        }

        private List<string> GetSelectedIDs()
        {
            List<string> ids = new List<string>();

            // Uses the same conditions as GetSelectedCotes, so with one row or fewer the list
            // comes back empty.
            if (TabForDbls != null && GlobalTC.Items.Contains(TabForDbls) && TabForDbls.IsSelected == true)
            {
                DataView dv = (DataView)TabForDbls.dbListView.ItemsSource;
                DataTable table = dv.ToTable();
                if (table.Rows.Count > 1)
                {
                    ids.AddRange(table.AsEnumerable().Select(row => row["id"].ToString()));
                }
            }

            return ids;
        }

        private void dblRegroupRadio_Click(object sender, RoutedEventArgs e)
        {
            // Changing mode changes the group list, so browsing restarts at group 1.
            MoveAndDisplayGroup(1);
        }

        private void dblFusionRadio_Click(object sender, RoutedEventArgs e)
        {
            MoveAndDisplayGroup(1);
        }

        private void ApproveDblGrp_Click(object sender, RoutedEventArgs e)
        {
            // In regroup mode, approval confirms the shown cotes directly. In fusion mode it opens
            // formFusion with the cotes, ids and lookup tables of the shown group.
            if (GetFusionMode() == "0")
            {
                ManageGrp(true);
            }
            else
            {
                formFusion frmFusion = new formFusion(GetSelectedCotes(), GetSelectedIDs(), DataSetOfNonEditableDataTables);
                frmFusion.Show();
            }
        }

        private void RejectDblGrp_Click(object sender, RoutedEventArgs e)
        {
            ManageGrp(false);
        }

        /// <summary>
        /// Approval writes status 1 and rejection writes -1, but rejection first needs a Yes
        /// answer. Example: group 12 holds A, B and C and the tab shows A and B; the new ID is
        /// max+1, say 40; A and B move to 40 with the status; C, now alone in 12, also moves to 40
        /// with -1.
        /// </summary>
        private void ManageGrp(bool IsApproved)
        {
            bool keepgoing = true;
            string confirmed = "1";

            if (IsApproved == false)
            {
                confirmed = "-1";
                keepgoing = MessageBox.Show("Voulez-vous vraiment rejeter ce groupe ?", "torriVan", MessageBoxButton.YesNo) == MessageBoxResult.Yes;
            }

            if (keepgoing)
            {
                string condition = GetSelectedCotes();
                if (condition.Length > 0)
                {
                    try
                    {
                        SQL sql = new SQL("AlphaII", false);
                        sql.CommandText = "select distinct sdDblGroupID from sdDbl where sdDlbCote in (" + condition + ")";
                        // Only the first group found for the shown cotes is treated as the old
                        // group.
                        string oldid = sql.GetDataTable().Rows[0]["sdDblGroupID"].ToString();
                        sql.CommandText = "select max(sdDblGroupID) + 1 as newid from sdDbl";
                        string newid = sql.GetDataTable().Rows[0]["newid"].ToString();

                        sql.CommandText = "update sdDbl set sdDblGroupID=" + newid + ", sdDblConfirmed=" + confirmed + " where sdDlbCote in (" + condition + ")";
                        sql.DoDIU(true, "0");

                        sql.CommandText = "select sdDlbCote from sdDbl where sdDblGroupID=" + oldid;
                        DataTable dataTable = sql.GetDataTable();

                        // Handles a lone cote left behind in the old group after the shown cotes
                        // have moved out.
                        if (dataTable.Rows.Count == 1)
                        {
                            sql.CommandText = "update sdDbl set sdDblGroupID = " + newid + ", sdDblConfirmed = -1 where sdDblGroupID=" + oldid;
                            sql.DoDIU(true, "0");
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show("Erreur d'exécution : " + ex.Message);
                    }
                    // The handled group's status no longer matches the current mode, so it leaves
                    // the list, and reloading the same index shows the next group. If it was the
                    // last one, the out-of-range message appears. This also runs after an error.
                    int GroupIDindex = Convert.ToInt32(dblGroupID.Tag);
                    MoveAndDisplayGroup(GroupIDindex);
                }
                else
                {
                    System.Windows.MessageBox.Show("Il ne semble pas y avoir de groupe sélectionné.");
                }
            }
        }

        public void OpenIsadg(string IDparameter, string Coteparameter)
        {
            // Opens the form without blocking this window.
            formIsadg2 frmIsadg = new formIsadg2(IDparameter, Coteparameter);
            frmIsadg.Show();
        }

        private void _root_Loaded(object sender, RoutedEventArgs e)
        {
            // Makes the advanced-search group fill the primary screen width left by the other two
            // groups, less 20. For example, a 1920 screen with groups of 300 and 200 gives 1400,
            // with the header at 1390, the scroll viewer at 1388 and the popup at 1400.
            double Swidth = SystemParameters.PrimaryScreenWidth;
            RGrpAS.Width = Swidth - RGrpBtn.ActualWidth - RGrpSS.ActualWidth - 20;
            GrdHeaderAS.Width = RGrpAS.Width - 10;
            SVAs.Width = RGrpAS.Width - 12;
            PopupSVAs.Width = RGrpAS.Width;
        }

        private void _root_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Every size change puts the window back to maximized.
            _root.WindowState = WindowState.Maximized;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Each tab's CheckOnClose is asked in turn. The first one returning a Cancel value
            // stops closing, and the remaining tabs are not asked.
            foreach (dbTabItem c in GlobalTC.Items)
            {
                if (c.CheckOnClose().Values.Contains(MessageBoxResult.Cancel))
                {
                    e.Cancel = true;
                    break;
                }
            }
        }

        /// <summary>
        /// At column c this places an operator at c, the zone selector at c+1, the text at c+2 and
        /// a trailing "+" at c+3. The operator is left out at main grid (0,0), where the asterisk
        /// toggle sits, and the trailing "+" only when c is at most 24. For example, c=27 fills
        /// columns 28 and 29 with no trailing "+", and c above 27 adds nothing.
        /// </summary>
        private void AddCriterionGroup(System.Windows.Controls.Grid asgrid, int column, int row, string operatorSelected)
        {
            if (column <= 27)
            {
                if (column != 0 || row != 0 || asgrid == ASpopupGrd)
                {
                    AddOperatorCombobox(asgrid, column, row, operatorSelected);
                }
                AddCriterionZoneSelectorCombobox(asgrid, column + 1, row);
                AddCriterionTextCombobox(asgrid, column + 2, row);

                if (column <= 24)
                {
                    AddOperatorCombobox(asgrid, column + 3, row, "+");
                }

                if (column != 0)
                {
                    // The zone selector at c+1 was added just above, so First always finds it.
                    // Focus moves there for every criterion except one at column 0.
                    ComboBox cb = asgrid.Children.Cast<UIElement>()
                        .First(c => Grid.GetRow(c) == row && Grid.GetColumn(c) == column + 1) as ComboBox;
                    cb.Focus();
                }
            }
        }

        private void AddCriterionZoneSelectorCombobox(System.Windows.Controls.Grid asgrid, int column, int row)
        {
            ComboBox ZoneSelector = new ComboBox();
            ZoneSelector.Tag = "ZoneSelector";
            Grid.SetColumn(ZoneSelector, column);
            Grid.SetRow(ZoneSelector, row);
            // The value is the dbZoneID and the display is visuellabel, which reads as "label
            // (field name)". The Tag "ZoneSelector" tells Reinit to keep this combo's item source.
            ZoneSelector.SelectedValuePath = "dbZoneID";
            ZoneSelector.DisplayMemberPath = "visuellabel";
            ZoneSelector.ItemsSource = dbZones.DefaultView;
            ZoneSelector.IsEditable = true;
            ZoneSelector.IsTextSearchEnabled = true;
            ZoneSelector.Width = 150;
            ZoneSelector.SelectionChanged += ZoneSelector_SelectionChanged;
            asgrid.Children.Add(ZoneSelector);
        }

        private void ZoneSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Reconfigures the text combo at the next column to match the chosen zone: fixed
            // Oui/Non for checkbox zones, a bound lookup list for non-editable zones, or free
            // editable text.
            ComboBox zs = sender as ComboBox;
            if (zs.SelectedIndex != -1)
            {
                int ischeckbox = Convert.ToInt32(((DataRowView)zs.SelectedItem)["dbZoneIsCheckBox"]);
                int iseditable = Convert.ToInt32(((DataRowView)zs.SelectedItem)["dbZoneBoolIsEditable"]);
                Grid criterionGrid = zs.Parent as Grid;
                int row = Grid.GetRow(zs);
                int column = Grid.GetColumn(zs);
                ComboBox Text = criterionGrid.Children.Cast<UIElement>()
                    .First(c => Grid.GetRow(c) == row && Grid.GetColumn(c) == column + 1) as ComboBox;
                // Items.Clear throws while an ItemsSource is attached, so a previous binding is
                // removed first and the combo goes back to ComboBoxItems whose value is their Tag.
                if (Text.ItemsSource != null)
                {
                    Text.ItemsSource = null;
                    Text.DisplayMemberPath = null;
                    Text.SelectedValuePath = "Tag";
                }
                Text.Items.Clear();
                if (ischeckbox == 1)
                {
                    Text.Text = "";
                    Text.IsEditable = false;
                    // Creates exactly two items: i=-1 gives "Oui" with Tag "-1", and i=0 gives
                    // "Non" with Tag "0".
                    for (int i = -1; i < 1; i++)
                    {
                        ComboBoxItem cb = new ComboBoxItem();
                        cb.Tag = i.ToString();
                        if (i == -1)
                        {
                            cb.Content = "Oui";
                        }
                        else
                        {
                            cb.Content = "Non";
                        }
                        Text.Items.Add(cb);
                    }
                }
                else if (iseditable == 0)
                {
                    string zoneTableName = ((DataRowView)zs.SelectedItem)["dbZoneTableName"].ToString();
                    string zoneName = ((DataRowView)zs.SelectedItem)["dbZoneName"].ToString();
                    string zoneName2 = ((DataRowView)zs.SelectedItem)["dbZoneName2"].ToString();
                    // When the zone has a second name part, the lookup table is shown and matched
                    // through its "Visuel" column instead of dbZoneName.
                    string visuelName = zoneName;
                    if (zoneName2.Length > 0)
                    {
                        visuelName = "Visuel";
                    }
                    Text.Text = "";
                    Text.IsEditable = false;
                    // The lookup data set must hold a table named after the zone's
                    // dbZoneTableName; the name indexer returns null otherwise, and .DefaultView
                    // then throws.
                    Text.ItemsSource = DataSetOfNonEditableDataTables.Tables[zoneTableName].DefaultView;
                    Text.DisplayMemberPath = visuelName;
                    Text.SelectedValuePath = visuelName;
                }
                else
                {
                    Text.IsEditable = true;
                }
            }
        }

        private void AddCriterionTextCombobox(System.Windows.Controls.Grid asgrid, int column, int row)
        {
            // The Tag "Text" is how doSearch and Reinit find criterion texts. Values are read from
            // the item Tag, which RefillTextCb fills with the same text as the content.
            ComboBox Text = new ComboBox();
            Text.Tag = "Text";
            Grid.SetColumn(Text, column);
            Grid.SetRow(Text, row);
            Text.DropDownOpened += Text_DropDownOpened;
            Text.IsEditable = true;
            Text.IsTextSearchEnabled = true;
            Text.StaysOpenOnEdit = true;
            Text.Width = 250;
            Text.SelectedValuePath = "Tag";
            Text.SelectionChanged += Text_SelectionChanged;
            Text.KeyUp += Text_KeyUp;
            asgrid.Children.Add(Text);
        }

        private void Text_KeyUp(object sender, KeyEventArgs e)
        {
            // Opening the drop-down with F4 raises DropDownOpened, which refills the list for the
            // typed text.
            if (e.Key == Key.F4)
            {
                ComboBox TextCb = sender as ComboBox;
                TextCb.IsDropDownOpen = true;
            }
        }

        /// <summary>
        /// The zone selector is always one column to the left. The list is refilled only when text
        /// is typed, a zone is chosen and that zone is editable and has a table or a list built on
        /// the fly; otherwise only the tooltip is updated.
        /// </summary>
        private void RefillTextCb(ComboBox Text)
        {
            Grid criterionGrid = Text.Parent as Grid;
            ComboBox zs = criterionGrid.Children.Cast<UIElement>()
                .First(c => Grid.GetRow(c) == Grid.GetRow(Text) && Grid.GetColumn(c) == Grid.GetColumn(Text) - 1) as ComboBox;

            if (Text.Text.Length > 0 && zs.SelectedValue != null)
            {
                DataRow[] zsdr = dbZones.Select("dbZoneID=" + zs.SelectedValue.ToString());
                if ((zsdr[0]["dbZoneTableName"].ToString().Length > 0 || zsdr[0]["dbZoneWithListOnTheFly"].ToString() == "1")
                    && zsdr[0]["dbZoneBoolIsEditable"].ToString() == "1")
                {
                    SQL sql = new SQL("AlphaII", false);
                    string query = "select ";
                    if (zsdr[0]["dbZoneWithListOnTheFly"].ToString() == "1")
                    {
                        // For lists built on the fly the values come from the data table itself,
                        // so distinct removes repeats.
                        query += " distinct ";
                    }
                    query += zsdr[0]["dbZoneName"].ToString();

                    if (zsdr[0]["dbZoneName2"].ToString().Length > 0)
                    {
                        query = query + " + ', ' + " + zsdr[0]["dbZoneName2"].ToString();
                    }
                    query += " as zone from ";
                    if (zsdr[0]["dbZoneTableName"].ToString().Length > 0)
                    {
                        query += zsdr[0]["dbZoneTableName"].ToString();
                    }
                    else
                    {
                        // dbTableName is used when the zone has no table of its own, as with lists
                        // built on the fly.
                        query += zsdr[0]["dbTableName"].ToString();
                    }
                    query = query + " where " + zsdr[0]["dbZoneName"].ToString();
                    if (zsdr[0]["dbZoneName2"].ToString().Length > 0)
                    {
                        query = query + " + ', ' + " + zsdr[0]["dbZoneName2"].ToString();
                    }
                    // Quotes are doubled, "*" becomes "%" and "[" becomes "[[]" so it matches
                    // literally in LIKE, and "%" is appended. For example, zone nom with second
                    // part prenom and text "du*" gives "nom + ', ' + prenom like 'du%%'".
                    query = query + " like '" + Text.Text.Replace("'", "''").Replace("*", "%").Replace("[", "[[]") + "%' ";

                    // Reference tables other than sdDpt carry a column named after the table plus
                    // "Deprecated", and only rows with 0 there are offered.
                    if (zsdr[0]["dbZoneBoolIsEditable"].ToString() == "1" && zsdr[0]["dbZoneWithListOnTheFly"].ToString() == "0" && zsdr[0]["dbZoneTableName"].ToString() != "sdDpt")
                    {
                        query = query + " and " + zsdr[0]["dbZoneTableName"].ToString() + "Deprecated=0 ";
                    }

                    // For sdCle zones, names from spNom whose "family, given names" text matches
                    // the same pattern are added to the list, with deprecated rows left out.
                    if (zsdr[0]["dbZoneTableName"].ToString() == "sdCle")
                    {
                        query = query + @"
                    union
                    select 
                    spNomNomFamille+ ', ' + spNomPrenoms as zone
                    from spNom
                    inner join pgPay on spNom.spNomIDpgPay=pgPay.pgPayID
                    where spNomDeprecated=0 and spNomNomFamille + ', ' + spNomPrenoms like '" + 
                        Text.Text.Replace("'", "''").Replace("*", "%").Replace("[", "[[]") + "%' ";
                    }

                    // The union and both branches share the "zone" alias, so the whole result can
                    // be ordered by it.
                    query += "order by zone";

                    sql.CommandText = query;
                    Text.Items.Clear();
                    DataTable table = sql.GetDataTable();
                    for (int k = 0; k < table.Rows.Count; k++)
                    {
                        // Content and Tag get the same text, so SelectedValue through the "Tag"
                        // path returns the displayed value.
                        ComboBoxItem cb = new ComboBoxItem();
                        cb.Content = table.Rows[k]["zone"].ToString();
                        cb.Tag = table.Rows[k]["zone"].ToString();
                        Text.Items.Add(cb);
                    }
                }
            }
            else
            {
                Text.ToolTip = Text.Text;
            }
        }

        private void Text_DropDownOpened(object sender, EventArgs e)
        {
            RefillTextCb(sender as ComboBox);
        }

        private void Text_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            if (cb.SelectedValue != null)
            {
                // The selected value becomes the tooltip, so a value too long for the 250-wide box
                // can still be read.
                cb.ToolTip = cb.SelectedValue.ToString();
            }
        }

        private void AddOperatorCombobox(System.Windows.Controls.Grid asgrid, int column, int row, string operatorSelected = null)
        {
            ComboBox OperatorComboBox = new ComboBox();
            OperatorComboBox.Tag = "OperatorComboBox";
            OperatorComboBox.SelectedValuePath = "Tag";
            // Column 0 holds the row-joining operator, which gets no background; operators inside
            // the row are white.
            if (column != 0)
            {
                OperatorComboBox.Background = Brushes.White;
            }
            else
            {
                OperatorComboBox.Background = null;
            }
            Grid.SetColumn(OperatorComboBox, column);
            Grid.SetRow(OperatorComboBox, row);
            string operatorsToCreate = "";
            // operatorsToCreate holds the keys left out. With null, both "+" and "-" are left out,
            // as for a row's leading operator. With "+", only "-" is left out, which gives the
            // trailing add operator. Any other value leaves out "+", so a connector offers "-" to
            // remove its criterion.
            if (operatorSelected == null)
            {
                operatorsToCreate = "+-";
            }
            else if (operatorSelected == "+")
            {
                operatorsToCreate = "-";
            }
            else
            {
                operatorsToCreate = "+";
            }
            foreach (KeyValuePair<string, string> operatorK in Iamlcs.SqlQueryGeneration.operatorsList())
            {
                if (!operatorsToCreate.Contains(operatorK.Key))
                {
                    ComboBoxItem cb = new ComboBoxItem();
                    cb.Content = operatorK.Key;
                    cb.Tag = operatorK.Key;
                    OperatorComboBox.Items.Add(cb);
                    // The requested operator is selected, or the first item added when none
                    // matches.
                    if (operatorK.Key == operatorSelected || OperatorComboBox.Items.IndexOf(cb) == 0)
                    {
                        cb.IsSelected = true;
                    }
                }
            }
            // The handler is attached after the initial selection, so building the combo does not
            // trigger an add or a removal.
            OperatorComboBox.SelectionChanged += OperatorComboBox_SelectionChanged;
            asgrid.Children.Add(OperatorComboBox);
        }

        private void OperatorComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            Grid criterionGrid = cb.Parent as Grid;
            int col = Grid.GetColumn(cb);
            int row = Grid.GetRow(cb);
            string selectedoperator = cb.SelectedValue.ToString();
            // "-" removes this operator with the zone and text after it, then shifts every later
            // combo in the row three columns left. For example, with criteria at 0, 3 and 6,
            // removing at 3 moves the operator from 6 to 3 and the zone from 7 to 4. An operator
            // moving from 3 to 0 loses its background like other leading operators.
            if (selectedoperator == "-")
            {
                criterionGrid.Children.Remove(cb);
                ComboBox zs = criterionGrid.Children.Cast<UIElement>()
                    .First(c => Grid.GetRow(c) == row && Grid.GetColumn(c) == col + 1) as ComboBox;
                criterionGrid.Children.Remove(zs);
                ComboBox TextCb = criterionGrid.Children.Cast<UIElement>()
                    .First(c => Grid.GetRow(c) == row && Grid.GetColumn(c) == col + 2) as ComboBox;
                criterionGrid.Children.Remove(TextCb);
                foreach (ComboBox op in criterionGrid.Children.OfType<ComboBox>())
                {
                    if (Grid.GetRow(op) == row && Grid.GetColumn(op) > col)
                    {
                        if (Grid.GetColumn(op) == 3)
                        {
                            op.Background = null;
                        }
                        Grid.SetColumn(op, Grid.GetColumn(op) - 3);
                    }
                }
            }
            else
            {
                bool addnewcriterion = true;
                // First throws when no element follows. A gap after the operator means it is the
                // trailing one and a new criterion should be added; otherwise it only joins two
                // existing criteria.
                try
                {
                    criterionGrid.Children.Cast<UIElement>()
                        .First(c => Grid.GetRow(c) == row && Grid.GetColumn(c) == col + 1);
                    addnewcriterion = false;
                }
                catch
                {
                    addnewcriterion = true;
                }

                // Adding is refused while the criterion to the left has no zone or no text, and
                // the operator goes back to "+".
                if (col > 2)
                {
                    ComboBox cbz = criterionGrid.Children.Cast<UIElement>()
                        .First(c => Grid.GetRow(c) == row && Grid.GetColumn(c) == col - 2) as ComboBox;
                    ComboBox cbt = criterionGrid.Children.Cast<UIElement>()
                        .First(c => Grid.GetRow(c) == row && Grid.GetColumn(c) == col - 1) as ComboBox;

                    if (cbz.SelectedValue == null || cbt.Text.Length == 0)
                    {
                        addnewcriterion = false;
                        cb.SelectedValue = "+";
                    }
                }

                if (addnewcriterion)
                {
                    // The trailing operator is replaced by a full criterion group at the same
                    // column, with the chosen operator preselected and a new "+" three columns
                    // further on.
                    criterionGrid.Children.Remove(cb);
                    AddCriterionGroup(criterionGrid, col, row, selectedoperator);
                }
            }
        }

        private void dblRechercheAvancee_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ASpopup.IsOpen = !ASpopup.IsOpen;
            // Places the popup under the ribbon, aligned with the advanced-search group's left
            // edge on screen.
            ASpopup.HorizontalOffset = RGrpAS.PointToScreen(new Point(0, 0)).X - 2;
            ASpopup.VerticalOffset = ApplicationRibbon.ActualHeight;
            ASpopup.Visibility = Visibility.Visible;
        }

        private void ASpopup_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Return inside the popup runs a normal search, not the filter on existing
                // results.
                doSearch(false);
            }
        }

        private void doSearch(bool IsFilterOnExistingResults = false)
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            // The selected tab is reused only if it is a query tab that was not loaded from a
            // file; otherwise AddTab creates a new query tab and selects it.
            if (GlobalTC.SelectedItem == null || ((dbTabItem)GlobalTC.SelectedItem).Type == dbTabItemType.Fiche || ((dbTabItem)GlobalTC.SelectedItem).fileSource != null)
            {
                AddTab(dbTabItemType.Requete, previewUrl);
            }

            dbTabItem RequeteTab = GlobalTC.SelectedItem as dbTabItem;

            string queryfilter = null;
            // Builds the list of ids currently shown in the tab; for example ids 5 and 9 give
            // "(5),(9)". This is passed as queryfilter.
            if (IsFilterOnExistingResults)
            {
                System.Text.StringBuilder str = new System.Text.StringBuilder("");
                DataView dv = (DataView)RequeteTab.dbListView.ItemsSource;
                DataTable table = dv.ToTable();
                foreach (DataRow dr in table.Rows)
                {
                    str.Append("(" + dr["id"].ToString() + ")");
                    if (table.Rows.IndexOf(dr) < table.Rows.Count - 1)
                    {
                        str.Append(",");
                    }
                }
                queryfilter = str.ToString();
            }

            // Focus decides the mode: quick text search while the text box or either zone menu has
            // focus, advanced search from the grids otherwise.
            if (ribTBUniqueSearch.IsFocused || ribCbPlainText.IsFocused || ribCb2PlainText.IsFocused)
            {
                Dictionary<int, bool> SearchedZones = new Dictionary<int, bool>();
                // When all indexed zones are checked, SearchedZones stays empty; otherwise it maps
                // each checked indexed zone to true. Checked zones from the second menu are added
                // with false. An empty result is passed as null.
                if (ribCbPlainText.Items.OfType<RibbonMenuItem>().Where(mi => mi.Tag != null).Count() != ribCbPlainText.Items.OfType<RibbonMenuItem>().Where(mi => mi.Tag != null && mi.IsChecked).Count())
                {
                    SearchedZones = ribCbPlainText.Items.OfType<RibbonMenuItem>().Where(mi => mi.Tag != null && mi.IsChecked)
                        .ToDictionary(mi => Convert.ToInt32(mi.Tag), mi => true);
                }
                if (ribCb2PlainText.Items.OfType<RibbonMenuItem>().Where(mi => mi.Tag != null && mi.IsChecked).Count() > 0)
                {
                    foreach (RibbonMenuItem item in ribCb2PlainText.Items.OfType<RibbonMenuItem>().Where(mi => mi.Tag != null && mi.IsChecked))
                    {
                        SearchedZones.Add(Convert.ToInt32(item.Tag), false);
                    }
                }
                if (SearchedZones.Count == 0)
                {
                    SearchedZones = null;
                }
                RequeteTab.executeSearch(ribTBUniqueSearch.Text, SearchedZones, null, null, queryfilter);
            }
            else
            {
                ASpopup.IsOpen = false;
                SQL sql = new SQL("AlphaII", false);
                // The asterisk toggle is the only RibbonToggleButton in the main grid.
                RibbonToggleButton tb = GrdAdvancedSearch.Children.OfType<RibbonToggleButton>().First();
                List<SearchCriterionAdvancedGroup> SearchedCriteriaGroups = new List<SearchCriterionAdvancedGroup>();
                List<Grid> lstAsGrids = new List<Grid>();
                lstAsGrids.Add(GrdAdvancedSearch);
                lstAsGrids.Add(ASpopupGrd);
                foreach (Grid asgrid in lstAsGrids)
                {
                    foreach (ComboBox TextCb in asgrid.Children.OfType<ComboBox>())
                    {
                        if (TextCb.Tag != null && TextCb.Tag.ToString() == "Text" && TextCb.Text.Length > 0)
                        {
                            int row = Grid.GetRow(TextCb);
                            int rowForCriteriaGroup = row;
                            // Popup rows are shifted by 3, so the main grid's rows 0 to 2 and the
                            // popup's 0 to 6 become group rows 0 to 9.
                            if (asgrid == ASpopupGrd)
                            {
                                rowForCriteriaGroup = rowForCriteriaGroup + 3;
                            }
                            int column = Grid.GetColumn(TextCb);
                            ComboBox zs = asgrid.Children.Cast<UIElement>()
                                .First(c => Grid.GetRow(c) == row && Grid.GetColumn(c) == column - 1) as ComboBox;
                            // A criterion with text but no chosen zone is skipped.
                            if (zs.SelectedValue != null)
                            {
                                SearchCriterionAdvancedGroup currentGroup = new SearchCriterionAdvancedGroup();
                                currentGroup.WithNum = chkbAvNum.IsChecked.Value;
                                if (cbBelongsToFonds.SelectedItem != null)
                                {
                                    DataRowView drv = (DataRowView)cbBelongsToFonds.SelectedItem;
                                    currentGroup.FondsCote = drv["cote"].ToString();
                                    currentGroup.FondsId = drv["id"].ToString();
                                }

                                // One group per row: the first criterion found in a row creates
                                // it, with the row's column-0 operator. Main grid row 0 has no
                                // such operator, so its group gets "". Later criteria in the row
                                // join that group.
                                if (SearchedCriteriaGroups.Find(grp => grp.Row == rowForCriteriaGroup) == null)
                                {
                                    currentGroup.Row = rowForCriteriaGroup;
                                    string precedingOperator = "";
                                    if (row > 0 || asgrid == ASpopupGrd)
                                    {
                                        ComboBox precedingoperatorCb = asgrid.Children.Cast<UIElement>()
                                            .First(c => Grid.GetRow(c) == row && Grid.GetColumn(c) == 0) as ComboBox;
                                        precedingOperator = precedingoperatorCb.SelectedValue.ToString();
                                    }
                                    currentGroup.PrecedingOperator = precedingOperator;
                                    SearchedCriteriaGroups.Add(currentGroup);
                                }
                                else
                                {
                                    currentGroup = SearchedCriteriaGroups.Find(grp => grp.Row == rowForCriteriaGroup);
                                }

                                SearchCriterionAdvanced currentSearchCriterion = new SearchCriterionAdvanced();

                                currentSearchCriterion.SearchedZoneID = zs.SelectedValue.ToString();

                                #region get criterion name and table - retrieved from criterion selector

                                // Looks up the zone's column in INFORMATION_SCHEMA to get its SQL
                                // type and resolves the reference, cross and sub-table names. For
                                // a sub-zone the parent zone's tables are preferred. Rows[0]
                                // throws if no matching column exists outside tables starting with
                                // 'opc'.
                                sql.CommandText = @"select a.dbZoneName,a.dbZoneName2,a.dbZoneTableName,a.dbZoneIDdbTable,a.dbZoneIsCheckBox,
case when len(d.dbTableName)>0 then d.dbTableName else b.dbTableName end as dbTableName,
case when len(d.dbTableIDField)>0 then d.dbTableIDField else b.dbTableIDField end as dbTableIDField,
case when len(c.dbZoneCrossName)>0 then c.dbZoneCrossName else a.dbZoneCrossName end as dbZoneCrossName, 
DATA_TYPE as dbtype, a.dbZoneIsSubZoneOfRefTable as szrt,e.dbTableName as CrossTableForSubsetTable
from INFORMATION_SCHEMA.COLUMNS
inner join dbZone as a on COLUMN_NAME=a.dbZoneName
left join dbTable as b on a.dbZoneIDdbTable=b.dbTableID 
left join dbZone as c on a.dbZoneIsSubZoneOfRefTable=c.dbZoneTableName 
and LEN(a.dbZoneIsSubZoneOfRefTable)>0
left join dbTable as d on c.dbZoneIDdbTable=d.dbTableID
LEFT join dbTable as e on b.dbTableIsSubTableOF=e.dbTableID
where TABLE_NAME not like 'opc%' 
and a.dbZoneID=" + currentSearchCriterion.SearchedZoneID;
                                DataRow dr = sql.GetDataTable().Rows[0];

                                currentSearchCriterion.SearchedZoneDbType = dr["dbtype"].ToString();
                                currentSearchCriterion.SearchedZoneName = dr["dbZoneName"].ToString();
                                currentSearchCriterion.SearchedZoneName2 = dr["dbZoneName2"].ToString();
                                // A sub-zone uses its parent table as reference table and its own
                                // table as sub-table. Any other zone uses its own table as
                                // reference, with no sub-table.
                                if (dr["szrt"].ToString().Length > 0)
                                {
                                    currentSearchCriterion.SearchedZoneReferenceTable = dr["szrt"].ToString();
                                    currentSearchCriterion.SearchedZoneSubTable = dr["dbZoneTableName"].ToString();
                                }
                                else
                                {
                                    currentSearchCriterion.SearchedZoneReferenceTable = dr["dbZoneTableName"].ToString();
                                    currentSearchCriterion.SearchedZoneSubTable = "";
                                }
                                currentSearchCriterion.SearchedZoneCrossTable = dr["dbTableName"].ToString();
                                currentSearchCriterion.SearchedZoneCrossTableForSubsetTable = dr["CrossTableForSubsetTable"].ToString();
                                if (dr["dbZoneCrossName"].ToString().Length > 0)
                                {
                                    currentSearchCriterion.SearchedZoneCrossZone = dr["dbZoneCrossName"].ToString();
                                }
                                else
                                {
                                    // Default cross column is cross table + "ID" + reference
                                    // table; for example cross table xdCle and reference sdCle
                                    // give "xdCleIDsdCle".
                                    currentSearchCriterion.SearchedZoneCrossZone = currentSearchCriterion.SearchedZoneCrossTable + "ID" + currentSearchCriterion.SearchedZoneReferenceTable;
                                }
                                if (dr["dbTableIDField"].ToString().Length > 0)
                                {
                                    currentSearchCriterion.SearchedZoneCrossID = dr["dbTableIDField"].ToString();
                                }
                                else
                                {
                                    // Default cross ID is cross table + "ID" + the central table
                                    // name.
                                    currentSearchCriterion.SearchedZoneCrossID = currentSearchCriterion.SearchedZoneCrossTable + "ID" + centraltable;
                                }
                                #endregion

                                #region search criterion of selected criterion
                                // A picked item gives its value: the "-1" or "0" Tag for checkbox
                                // zones, otherwise the Tag or the bound Visuel/name column. With
                                // no selection, the typed text is used as is.
                                if (TextCb.SelectedValue != null)
                                {
                                    if (dr["dbZoneIsCheckBox"].ToString() == "1")
                                    {
                                        currentSearchCriterion.SearchedText = ((ComboBoxItem)TextCb.SelectedItem).Tag.ToString();
                                    }
                                    else
                                    {
                                        currentSearchCriterion.SearchedText = TextCb.SelectedValue.ToString();
                                    }
                                }
                                else
                                {
                                    currentSearchCriterion.SearchedText = TextCb.Text;
                                }
                                currentSearchCriterion.EndingGenericCharacter = tb.IsChecked.Value;

                                currentSearchCriterion.PrecedingOperator = "";
                                // A criterion whose text is at column c+2 takes the connector at
                                // column c; for example text at 5 reads the operator at 3. The
                                // first criterion of a row has no preceding operator.
                                if (column > 2)
                                {
                                    ComboBox precedingoperatorCb = asgrid.Children.Cast<UIElement>()
                                        .First(c => Grid.GetRow(c) == row && Grid.GetColumn(c) == column - 2) as ComboBox;

                                    currentSearchCriterion.PrecedingOperator = precedingoperatorCb.SelectedValue.ToString();
                                }
                                #endregion
                                currentGroup.Add(currentSearchCriterion);
                            }
                        }
                    }
                }
                // The search is added to history after it runs. Once two or more exist, the
                // previous arrow points to the second-to-last entry (index 1 out of 3, for
                // example) and the next arrow is hidden.
                RequeteTab.executeSearch(null, null, SearchedCriteriaGroups, null, queryfilter);
                ExecutedSearches.Add(SearchedCriteriaGroups);
                if (ExecutedSearches.Count > 1)
                {
                    stpExecSearches.Visibility = Visibility.Visible;
                    previousSearch.Tag = ExecutedSearches.Count - 2;
                    previousSearch.Visibility = Visibility.Visible;
                    nextSearch.Visibility = Visibility.Hidden;
                }
            }
            Mouse.OverrideCursor = null;
        }

        private void saveAsBinaryFormat(object sender, ExecutedRoutedEventArgs e)
        {
            dbTabItem activeTI = GlobalTC.SelectedItem as dbTabItem;
            // The save itself belongs to the tab, which receives false here and true in
            // saveAsBinaryFormatAs.
            activeTI.doSave(false);
        }

        private void saveAsBinaryFormatAs(object sender, ExecutedRoutedEventArgs e)
        {
            dbTabItem activeTI = GlobalTC.SelectedItem as dbTabItem;
            activeTI.doSave(true);
        }

        private void openBinaryFormatDialog(object sender, ExecutedRoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
            // Offers result lists (.dal) and single records (.daf); the extension later decides
            // how the file is opened.
            ofd.Filter = "Liste de résultats|*.dal|Fiche|*.daf";
            ofd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            ofd.ShowDialog();

            // A cancelled dialog leaves FileName empty, so nothing is opened.
            if (ofd.FileName != null && ofd.FileName.Length > 0)
            {
                openBinaryFormat(ofd.FileName);
            }
        }

        private void openBinaryFormat(string filename)
        {
            #region handle .dal
            // GetExtension keeps the file name's case, so only a lower-case ".dal" opens as a
            // result list; every other file is read as a record.
            if (System.IO.Path.GetExtension(filename) == ".dal")
            {
                AddTab(dbTabItemType.Requete, previewUrl);
                dbTabItem activeTI = GlobalTC.SelectedItem as dbTabItem;
                activeTI.openBF(filename);
            }
            #endregion handle .dal
            else
            {
                #region handle .daf
                BinaryFormatter bf = new BinaryFormatter();
                // The deserializer resolves types through DbRecordBinder, and the result must cast
                // to DbRecord.
                bf.Binder = new DbRecordBinder();

                using (System.IO.Stream openFileStream = System.IO.File.OpenRead(filename))
                {
                    DbRecord ur = (DbRecord)bf.Deserialize(openFileStream);
                    AddTab(dbTabItemType.Fiche, previewUrl, ur.RecordID, null, ur.ds);
                    dbTabItem activeTI = GlobalTC.SelectedItem as dbTabItem;
                    activeTI.imgFileName.Visibility = Visibility.Visible;
                    activeTI.imgFileName.ToolTip = filename;
                    // A non-null fileSource makes doSearch and DisplayInfoForCrGroup open a new
                    // query tab instead of reusing this one.
                    activeTI.fileSource = filename;
                }
                #endregion handle .daf
            }
        }

        private void allrec_Click(object sender, RoutedEventArgs e)
        {
        }

        private void toggleRibbonCommand(object sender, ExecutedRoutedEventArgs e)
        {
            ApplicationRibbon.IsMinimized = !ApplicationRibbon.IsMinimized;
        }

        private void ApplicationRibbon_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged also bubbles up from controls inside the ribbon, so the popup
            // closes only when the ribbon's own tab selection changes.
            if (e.OriginalSource == ApplicationRibbon)
            {
                ASpopup.IsOpen = false;
            }
        }

        private void showSearch(object sender, ExecutedRoutedEventArgs e)
        {
            ApplicationRibbon.SelectedItem = RechercheTab;
            // Showing the search tab always starts from a cleared form.
            Reinit();
        }

        private void Reinit()
        {
            // Restores the startup state: no fonds, empty quick text, every indexed zone checked
            // with the check-all entry unchecked, and nothing checked in the second menu.
            cbBelongsToFonds.SelectedItem = null;
            ribTBUniqueSearch.Text = "";

            foreach (RibbonMenuItem rmi in ribCbPlainText.Items.OfType<RibbonMenuItem>())
            {
                if (rmi.Tag != null)
                {
                    rmi.IsChecked = true;
                }
                else
                {
                    rmi.IsChecked = false;
                }
            }

            foreach (RibbonMenuItem rmi in ribCb2PlainText.Items.OfType<RibbonMenuItem>())
            {
                rmi.IsChecked = false;
            }

            chkbAvNum.IsChecked = false;
            List<ComboBox> lstcb = new List<ComboBox>();

            List<Grid> lstAsGrids = new List<Grid>();
            lstAsGrids.Add(GrdAdvancedSearch);
            lstAsGrids.Add(ASpopupGrd);

            foreach (Grid asgrid in lstAsGrids)
            {
                foreach (ComboBox cb in asgrid.Children.OfType<ComboBox>())
                {
                    // Everything beyond the first criterion, including the trailing "+" at column
                    // 3, is collected and removed after the loop, because Children cannot change
                    // while it is being enumerated.
                    if (Grid.GetColumn(cb) > 2)
                    {
                        lstcb.Add(cb);
                    }
                    else if (cb.Tag == null || cb.Tag.ToString() != "OperatorComboBox")
                    {
                        cb.Text = "";
                        // Text combos lose any bound lookup list and become editable again. Zone
                        // selectors only get their text cleared and keep dbZones as item source.
                        if (cb.Tag != null && cb.Tag.ToString() != "ZoneSelector")
                        {
                            if (cb.ItemsSource != null)
                            {
                                cb.ItemsSource = null;
                                cb.DisplayMemberPath = null;
                                cb.SelectedValuePath = "Tag";
                            }
                            cb.IsEditable = true;
                        }
                    }
                    else if (cb.Tag.ToString() == "OperatorComboBox")
                    {
                        // Leading operators go back to their first item.
                        cb.SelectedItem = cb.Items[0];
                    }
                }
            }
            foreach (ComboBox cb in lstcb)
            {
                ((Grid)cb.Parent).Children.Remove(cb);
            }

            foreach (Grid asgrid in lstAsGrids)
            {
                foreach (RowDefinition rd in asgrid.RowDefinitions)
                {
                    // Every row gets a fresh trailing "+" at column 3, which rebuilds one
                    // criterion per row.
                    AddOperatorCombobox(asgrid, 3, asgrid.RowDefinitions.IndexOf(rd), "+");
                }
            }

            RibbonToggleButton tb = GrdAdvancedSearch.Children.OfType<RibbonToggleButton>().First();
            tb.IsChecked = true;
        }

        private void dbl_me(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Image dbl = sender as Image;
            // The image swaps to the activated icon on mouse enter and back on mouse leave.
            dbl.Source = new BitmapImage(new Uri("../../images/dblActivated.png", UriKind.Relative));
        }

        private void dbl_ml(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Image dbl = sender as Image;
            dbl.Source = new BitmapImage(new Uri("../../images/dbl.png", UriKind.Relative));
        }

        private void BtnDoSearch_Click(object sender, RoutedEventArgs e)
        {
            Button but = sender as Button;
            // The search runs only when keyboard focus is inside the ribbon or the mouse is over
            // the button; a click raised otherwise is ignored.
            if (ApplicationRibbon.IsKeyboardFocusWithin || but.IsMouseOver)
            {
                doSearch();
            }
        }

        private void BtnFilter_Click(object sender, RoutedEventArgs e)
        {
            // Filter mode limits the new search to the ids already listed in the current query
            // tab.
            doSearch(true);
        }

        #region torriVan actions
        /// <summary>
        /// The setting stores file paths joined by '£'. An added path moves to the end and removes
        /// its earlier copy; if more than four remain, the oldest is dropped. For example,
        /// "a£b£c£d£e" plus "f" gives "b£c£d£e£f".
        /// </summary>
        public void ActualiserRecents(string stringToAdd = null)
        {
            if (stringToAdd != null)
            {
                // Splitting "" gives one empty entry, so the first added path is saved as "£x";
                // empty entries are skipped when the menu is built.
                List<string> tempList = Properties.Settings.Default.previousTabItem.Split('£').ToList();
                if (tempList.Contains(stringToAdd))
                {
                    tempList.Remove(stringToAdd);
                }
                if (tempList.Count > 4)
                {
                    tempList.RemoveAt(0);
                }
                tempList.Add(stringToAdd);
                Properties.Settings.Default.previousTabItem = string.Join("£", tempList.ToArray());
                Properties.Settings.Default.Save();
            }
            Recents.Items.Clear();
            List<string> templist = Properties.Settings.Default.previousTabItem.Split('£').ToList();
            // Reversed so the newest path appears first; each item shows only the file name and
            // keeps the full path in its Tag.
            templist.Reverse();
            foreach (string s in templist)
            {
                if (s.Length > 0)
                {
                    RibbonApplicationMenuItem PreviousRAMI = new RibbonApplicationMenuItem();
                    PreviousRAMI.Header = System.IO.Path.GetFileName(s);
                    PreviousRAMI.ImageSource = new BitmapImage(new Uri("../../images/torrivan.ico", UriKind.Relative));
                    PreviousRAMI.Tag = s;
                    // PreviousRAMI is declared inside the loop, so each click reopens its own path
                    // through openBinaryFormat.
                    PreviousRAMI.Click += (c, e) => { openBinaryFormat(PreviousRAMI.Tag.ToString()); };
                    Recents.Items.Add(PreviousRAMI);
                }
            }
        }

        private void MoveUpCommand(object sender, ExecutedRoutedEventArgs e)
        {
            this.ListViewItemMove(Orientation.Vertical, -1);
        }

        private void MoveDownCommand(object sender, ExecutedRoutedEventArgs e)
        {
            this.ListViewItemMove(Orientation.Vertical, +1);
        }

        /// <summary>
        /// Database "2" moves left in the focused list, database "10" calls changercrearepr_Click
        /// on a selected query tab, and other databases do nothing.
        /// </summary>
        private void MoveLeftCommand(object sender, ExecutedRoutedEventArgs e)
        {
            if (dbID == "2")
            {
                this.ListViewItemMove(Orientation.Horizontal, -1);
            }
            else if (dbID == "10")
            {
                dbTabItem CurrentTabItem = GlobalTC.SelectedItem as dbTabItem;
                if (CurrentTabItem != null && CurrentTabItem.Type == dbTabItemType.Requete)
                {
                    CurrentTabItem.changercrearepr_Click(null, null);
                }
            }
        }

        private void MoveRightCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Unlike moving left, moving right does not depend on dbID.
            this.ListViewItemMove(Orientation.Horizontal, 1);
        }

        private void AddNewEntryCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // A direction of 0 means a new entry is added instead of a move.
            this.ListViewItemMove();
        }

        private void ListViewItemMove(Orientation? orientation = null, int direction = 0)
        {
            dbTabItem activeTI = GlobalTC.SelectedItem as dbTabItem;
            DependencyObject bindingListView = (DependencyObject)FocusManager.GetFocusedElement(this);
            if (bindingListView != null)
            {

                // Walks up the visual tree from the focused element to the nearest ListView,
                // stopping at the root if there is none.
                while (!(bindingListView is System.Windows.Controls.ListView) && VisualTreeHelper.GetParent(bindingListView) != null)
                {
                    bindingListView = VisualTreeHelper.GetParent(bindingListView);
                }
                // Acts only on a record tab, with a list that has a selected item, inside a
                // dbDockPanelWithListView parent.
                if (activeTI != null && activeTI.Type == dbTabItemType.Fiche && bindingListView is System.Windows.Controls.ListView)
                {
                    System.Windows.Controls.ListView listView = bindingListView as System.Windows.Controls.ListView;
                    dbDockPanelWithListView panel = listView.Parent as dbDockPanelWithListView;
                    if (listView.SelectedItem != null)
                    {
                        if (direction == 0)
                        {
                            panel.AddNewEntry(null);
                        }
                        else if (panel.CrossTableRang.Length > 0)
                        {
                            if (orientation == Orientation.Vertical)
                            {
                                panel.VerticalMove(direction);
                            }
                            else if (panel.CrossTableName == "xdCle")
                            {
                                panel.HorizontalMove(direction);
                            }
                        }
                    }
                }
            }
        }

        private void fieldbtn_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Button btn = sender as System.Windows.Controls.Button;
            if (GlobalTC != null && GlobalTC.SelectedItem != null)
            {
                dbTabItem activeTI = GlobalTC.SelectedItem as dbTabItem;
                // Field buttons do nothing on query tabs.
                if (activeTI.Type == dbTabItemType.Fiche)
                {
                    activeTI.ShowField(btn.Tag.ToString());
                }
            }
        }

        private void newFCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // For database "2", a new record needs a cote from the validator first. The validator
            // is shown without blocking, and the tab opens only when it fires OnValidation.
            if (dbID == "2")
            {
                dbCoteValidator cotevalid = new dbCoteValidator();
                cotevalid.GenerationMode = CoteGenerationMode.Manual;
                cotevalid.Login = System.Windows.Application.Current.Properties["login"].ToString();
                cotevalid.SyncActivated = SyncActivated;
                cotevalid.Show();

                cotevalid.OnValidation += (c, r) =>
                {
                    // Builds an empty record for the validated ID, adds an sdDpt row with that ID,
                    // the cote, the current login as author, the current time and a fixed
                    // sdDptIDpdSpr, then opens it as a new record tab under the validator's parent
                    // ID.
                    DbRecord urtemp = new DbRecord(cotevalid.NewID, null, "2", Convert.ToInt32(Application.Current.Properties["login"]), DataSetOfNonEditableDataTables, null, false);
                    DataRow newdptrow = urtemp.ds.Tables["sdDpt"].NewRow();
                    newdptrow["sdDptID"] = cotevalid.NewID;
                    newdptrow["sdDptCote"] = cotevalid.NewCote;
                    newdptrow["sdDptAuthor"] = Convert.ToInt32(Application.Current.Properties["login"]);
                    newdptrow["sdDptDtCreation"] = DateTime.Now;
                    newdptrow["sdDptIDpdSpr"] = 7;
                    urtemp.ds.Tables["sdDpt"].Rows.Add(newdptrow);
                    AddTab(dbTabItemType.Fiche, previewUrl, cotevalid.NewID, null, urtemp.ds, true, cotevalid.IsadgParentID);
                };
            }
            else
            {
                SQL sql = new SQL("AlphaII", false);
                // Lu et augmenté en une instruction : deux nouvelles fiches simultanées n'ont pas le même id.
                sql.CommandText = "update riMax set riMaxID" + centraltable + "=riMaxID" + centraltable + "+1 output inserted.riMaxID" + centraltable + " as newid";
                // Reads the value that the increment returned; for example a counter at 41 gives
                // newid "42".
                string newid = sql.GetDataTable().Rows[0]["newid"].ToString();
                // Pour le journal de synchronisation ; ici riMax y est déjà (ou au-delà) et ne recule pas.
                sql.CommandText = "update riMax set riMaxID" + centraltable + "=" + newid + " where riMaxID" + centraltable + "<" + newid;
                sql.DoDIU(SyncActivated, Application.Current.Properties["login"].ToString());

                // No data set is given, so the tab opens as a new record identified only by newid.
                AddTab(dbTabItemType.Fiche, previewUrl, newid, null, null, true);
            }
        }

        private void duplicateCommand(object sender, ExecutedRoutedEventArgs e)
        {
            if (GlobalTC != null && GlobalTC.SelectedItem != null)
            {
                dbTabItem activeTI = GlobalTC.SelectedItem as dbTabItem;
                if (activeTI.Type == dbTabItemType.Fiche)
                {
                    // Database "2" needs a new cote offered from the source cote; the copy is made
                    // only after validation, with the new ID, cote and parent. Other databases
                    // duplicate straight away through the tab.
                    if (dbID == "2")
                    {
                        dbCoteValidator cotevalid = new dbCoteValidator();
                        cotevalid.GenerationMode = CoteGenerationMode.Offer;
                        cotevalid.Login = System.Windows.Application.Current.Properties["login"].ToString();
                        cotevalid.SyncActivated = SyncActivated;
                        cotevalid.SourceCote = activeTI.Cote;
                        cotevalid.Show();
                        cotevalid.OnValidation += (c, r) =>
                        {
                            activeTI.executeDuplicate(cotevalid.NewID, cotevalid.NewCote, cotevalid.IsadgParentID);
                        };
                    }
                    else
                    {
                        activeTI.dupliquer_Click(null, null);
                    }
                }
            }
        }

        private void sendtobaseCommand(object sender, ExecutedRoutedEventArgs e)
        {
            dbTabItem activeTI = GlobalTC.SelectedItem as dbTabItem;
            if (activeTI != null && activeTI.Type == dbTabItemType.Fiche)
            {
                // Only record tabs can be sent to the base.
                activeTI.SendToBase();
            }
        }

        public dbTabItem AddTab(dbTabItemType Type, string previewUrl, string dbRecordID = null, string header = null, DataSet existingDS = null, bool isnewrecord = false, string IsadgParentIDparam = "")
        {
            int index = 0;
            dbTabItem newTi = null;
            // Query tabs take a number from the application-wide "Requete" counter as header, and
            // record tabs use the given header. Only record tabs receive the existing data set,
            // the new-record flag, the lookup tables and the Isadg parent.
            if (Type == dbTabItemType.Requete)
            {
                index = Convert.ToInt32(System.Windows.Application.Current.Properties["Requete"]);
                index++;
                Application.Current.Properties["Requete"] = index;

                newTi = new dbTabItem(Type, Convert.ToInt32(Application.Current.Properties["login"]), previewUrl, Properties.Settings.Default.folderArchives,
                    null, index.ToString(), FieldsToDuplicate, dbRecordID, null, dbID,
                    null, Properties.Settings.Default.ongletsMasques, dblct, 0, false, null);
            }
            else
            {
                newTi = new dbTabItem(Type, Convert.ToInt32(Application.Current.Properties["login"]), previewUrl, Properties.Settings.Default.folderArchives,
                    null, header, FieldsToDuplicate, dbRecordID, existingDS, dbID, null,
                    Properties.Settings.Default.ongletsMasques, dblct, 0, isnewrecord, DataSetOfNonEditableDataTables);
                newTi.IsadgParentID = IsadgParentIDparam;
            }
            GlobalTC.Items.Add(newTi);
            // The new tab is selected before returning, and many callers read
            // GlobalTC.SelectedItem right after this call to reach it.
            GlobalTC.SelectedItem = newTi;
            return newTi;
        }

        private void RefreshTab(object sender, ExecutedRoutedEventArgs e)
        {
            if (GlobalTC != null && GlobalTC.SelectedItem != null)
            {
                dbTabItem activeTI = GlobalTC.SelectedItem as dbTabItem;
                activeTI.Refresh();
            }
        }

        private void newTabCommand(object sender, ExecutedRoutedEventArgs e)
        {
            AddTab(dbTabItemType.Requete, previewUrl);
        }

        private void exitCommand(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }

        private void ShowHidePreviewCommand(object sender, ExecutedRoutedEventArgs e)
        {
            if (GlobalTC != null && GlobalTC.SelectedItem != null)
            {
                dbTabItem activeTI = GlobalTC.SelectedItem as dbTabItem;
                // Toggles the preview pane of the tab in front.
                activeTI.dbExpanderPreview.IsExpanded = !activeTI.dbExpanderPreview.IsExpanded;
            }
        }

        private void previousSearch_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The Tag holds the index of the history entry to show.
            int index = Convert.ToInt32(previousSearch.Tag);
            RefreshMoveSearchsButtons(index);
        }

        private void nextSearch_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            int index = Convert.ToInt32(nextSearch.Tag);
            RefreshMoveSearchsButtons(index);
        }

        private void RefreshMoveSearchsButtons(int position)
        {
            // Shows the entry, then points the arrows at its neighbours. For example, with 3
            // entries, position 1 sets previous to 0 and next to 2; position 0 hides previous.
            ShowSearch(position);
            if ((position - 1) >= 0)
            {
                previousSearch.Tag = position - 1;
                previousSearch.Visibility = Visibility.Visible;
            }
            else
            {
                previousSearch.Visibility = Visibility.Hidden;
            }
            if ((position + 1) <= (ExecutedSearches.Count - 1))
            {
                nextSearch.Tag = position + 1;
                nextSearch.Visibility = Visibility.Visible;
            }
            else
            {
                nextSearch.Visibility = Visibility.Hidden;
            }
        }

        private void ShowSearch(int index)
        {
            // Rebuilds the grids from a stored search, starting from a cleared form. Errors are
            // shown as a message.
            Reinit();
            try
            {
                int row;
                RibbonToggleButton tb = GrdAdvancedSearch.Children.OfType<RibbonToggleButton>().First();
                List<SearchCriterionAdvancedGroup> lstscag = ExecutedSearches[index];
                // More than three groups must use a popup row, so the popup opens. A smaller
                // search that uses only popup rows leaves it closed.
                if (lstscag.Count > 3)
                {
                    ASpopup.IsOpen = true;
                }
                else
                {
                    ASpopup.IsOpen = false;
                }
                foreach (SearchCriterionAdvancedGroup scag in lstscag)
                {
                    // These two settings are copied from each group in turn, so the last group
                    // processed decides the numeric check box. The asterisk toggle is set from
                    // each group's first criterion.
                    chkbAvNum.IsChecked = scag.WithNum;
                    Grid currentasgrid;
                    if (scag.Row < 3)
                    {
                        currentasgrid = GrdAdvancedSearch;
                        row = scag.Row;
                    }
                    else
                    {
                        currentasgrid = ASpopupGrd;
                        row = scag.Row - 3;
                    }
                    // Group row 0 is the main grid's first row, which has no operator in column 0.
                    if (scag.Row > 0)
                    {
                        ComboBox precedingoperatorCb = currentasgrid.Children.Cast<UIElement>()
                            .First(c => Grid.GetRow(c) == row && Grid.GetColumn(c) == 0) as ComboBox;
                        precedingoperatorCb.SelectedValue = scag.PrecedingOperator;
                    }
                    foreach (SearchCriterionAdvanced sca in scag)
                    {
                        // Criterion k after the first replaces the "+" at column 3k with a full
                        // group that uses the stored operator; for example k=1 puts the operator
                        // at 3, the zone at 4, the text at 5 and a new "+" at 6.
                        if (scag.IndexOf(sca) > 0)
                        {
                            ComboBox zscb = currentasgrid.Children.Cast<UIElement>()
                            .First(c => Grid.GetRow(c) == row && Grid.GetColumn(c) == scag.IndexOf(sca) * 3) as ComboBox;
                            currentasgrid.Children.Remove(zscb);
                            AddCriterionGroup(currentasgrid, scag.IndexOf(sca) * 3, row, sca.PrecedingOperator);
                        }
                        else
                        {
                            tb.IsChecked = sca.EndingGenericCharacter;
                        }
                        ComboBox cbz = currentasgrid.Children.Cast<UIElement>()
                            .First(c => Grid.GetRow(c) == row && Grid.GetColumn(c) == scag.IndexOf(sca) * 3 + 1) as ComboBox;
                        // The zone is set before the text, because its SelectionChanged handler
                        // clears and reconfigures the text combo.
                        cbz.SelectedValue = sca.SearchedZoneID;
                        ComboBox cbt = currentasgrid.Children.Cast<UIElement>()
                            .First(c => Grid.GetRow(c) == row && Grid.GetColumn(c) == scag.IndexOf(sca) * 3 + 2) as ComboBox;
                        cbt.Text = sca.SearchedText;
                    }
                }
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show("Erreur d'exécution : " + e.Message);
            }
        }

        private void clValidationOpenButton_Click(object sender, RoutedEventArgs e)
        {
            // The validations popup opens only while the lists-correction tab is selected.
            if (clRibbonTab.IsSelected)
            {
                ShowWaitingValidations();
            }
        }

        private void ShowWaitingValidations()
        {
            // Centred on this window and sharing the window's dblct; the list is filled after the
            // popup opens.
            dbPopupForListsCorrectionsValidations dblcv = new dbPopupForListsCorrectionsValidations(Application.Current.Properties["login"].ToString());
            dblcv.Placement = PlacementMode.Center;
            dblcv.PlacementTarget = this;
            dblcv.dblct = dblct;
            dblcv.IsOpen = true;
            dblcv.FillListView();
        }

        public static void OpenAnotherDb(string dbid, string dbrecordid = null)
        {
            // Opens the other database in a separate window, optionally on a given record.
            formEncodage2 FE2 = new formEncodage2(dbid, dbrecordid);
            FE2.Show();
        }

        /// <summary>
        /// Moves by an offset from the current record's row in the tab's source list; for example,
        /// with 10 rows and the current one at index 9, +1 gives 10 and nothing happens. The
        /// current ID must be in that list, or Select finds no row and [0] throws.
        /// </summary>
        private void MovingToPosition(int movement)
        {
            dbTabItem CurrentTab = GlobalTC.SelectedItem as dbTabItem;
            if (CurrentTab == null || CurrentTab.SourceLv == null)
            {
                return;
            }
            DataView dv = CurrentTab.SourceLv.ItemsSource as DataView;
            DataTable dt = dv.ToTable();
            DataRow drCurrent = dt.Select("id=" + CurrentTab.dbRecordID)[0];
            int pos = dt.Rows.IndexOf(drCurrent) + movement;

            if (pos > -1 && pos < dt.Rows.Count)
            {
                CurrentTab.MoveToFicheNextGen(pos);
            }
        }

        private void NextFicheCommand(object sender, ExecutedRoutedEventArgs e)
        {
            MovingToPosition(1);
        }

        private void PrevFicheCommand(object sender, ExecutedRoutedEventArgs e)
        {
            MovingToPosition(-1);
        }

        private void SelectCRGrp_Click(object sender, RoutedEventArgs e)
        {
            DisplayInfoForCrGroup();
        }

        private void DisplayInfoForCrGroup()
        {
            // The level click handler keeps one item checked, so this acts on that level. Its
            // groups are taken in ID order, and the lowest ID becomes the current one.
            foreach (RibbonMenuItem item in crProbSplitButton.Items)
            {
                if (item.IsChecked)
                {
                    SQL sql = new SQL("AlphaII", false);
                    sql.CommandText = "select crGrpID,crGrpIDstGen from crGrp where crGrpLevel=" + item.Tag.ToString() + " order by crGrpID";
                    DataTable table = sql.GetDataTable();
                    // When the level has no groups left, the label and both Tags keep their
                    // earlier values.
                    if (table.Rows.Count > 0)
                    {
                        string groupid = table.Rows[0]["crGrpID"].ToString();
                        crGroupDetails.Content = table.Rows.Count.ToString() + " groupes à vérifier - en cours : n°" + groupid;
                        crGroupDetails.Tag = groupid;
                        string cotes = table.Rows[0]["crGrpIDstGen"].ToString();
                        // crGrpIDstGen is placed as is inside "in (...)", so it must be a
                        // comma-separated list of stGenIDs.
                        ApproveCRGrp.Tag = cotes;
                        Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                        // Reuses the selected tab under the same rules as doSearch, or opens a new
                        // query tab.
                        if (GlobalTC.SelectedItem == null || ((dbTabItem)GlobalTC.SelectedItem).Type == dbTabItemType.Fiche || ((dbTabItem)GlobalTC.SelectedItem).fileSource != null)
                        {
                            AddTab(dbTabItemType.Requete, previewUrl);
                        }

                        dbTabItem RequeteTab = GlobalTC.SelectedItem as dbTabItem;

                        RequeteTab.executeSearch(null, null, null, "select stGenID from stGen where stGenID in (" + cotes + ")", null);
                        Mouse.OverrideCursor = null;
                    }
                }
            }
        }

        private void RemoveCrGroup()
        {
            SQL sql = new SQL("AlphaII", false);
            // Deletes the current group by the ID kept in the label's Tag, then shows the next
            // remaining group of the same level.
            sql.CommandText = "delete from crGrp where crGrpID=" + crGroupDetails.Tag.ToString();
            sql.DoDIU(true, "0");
            DisplayInfoForCrGroup();
        }

        private void RejectCRGrp_Click(object sender, RoutedEventArgs e)
        {
            RemoveCrGroup();
        }

        private void ApproveCRGrp_Click(object sender, RoutedEventArgs e)
        {
            // Among the group's stGen rows, the one with the earliest stGenSaison gets stGenIDCrea
            // -1 and every other gets that row's stGenID. For example, with rows 5, 8 and 9 where
            // 8 is earliest, 8 gets -1 and 5 and 9 get 8. The group is then removed.
            if (ApproveCRGrp.Tag != null && ApproveCRGrp.Tag.ToString().Length > 0)
            {
                string cotes = ApproveCRGrp.Tag.ToString();
                SQL sql = new SQL("AlphaII", false);
                sql.CommandText = @"update stGen set stGenIDCrea=
                case when stGenID = (select top(1) stGenID from stGen where stGenID in (" + cotes + @") order by stGenSaison) then -1 
                else (select top(1) stGenID from stGen where stGenID in (" + cotes + @") order by stGenSaison) end
                from stGen 
                where stGenID in (" + cotes + ")";
                sql.DoDIU(true, "0");
                RemoveCrGroup();
            }
        }

        private void TNomsAssociationBtn_Click(object sender, RoutedEventArgs e)
        {
            // Opens the form without blocking this window.
            formJoinTNames f = new formJoinTNames();
            f.Show();
        }
        
        #endregion

        #endregion
    }
}
