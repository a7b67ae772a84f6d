/*
 * Shows a results list in a tab and keeps it in step with a database query. InitRequete looks up
 * the central table, its cote column and title expression, and builds an ID/Cote/Titre grid over
 * an empty table; these three values must be set before executeSearch can build a statement.
 * executeSearch stores the generated SQL in lastQuery, and RefreshRequete runs it against the
 * "AlphaII" connection and replaces the list contents. SaveRequete writes the listed ids to a
 * file, and OpenRequete reads them back and feeds them to executeSearch as a filter.
 * Double-clicking a row opens that record in a Fiche tab linked to this list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Iamlcs;
using SearchCriterionAdvancedGroup = Iamlcs.SqlQueryGeneration.SearchCriterionAdvancedGroup;
using SearchCriterionAdvanced = Iamlcs.SqlQueryGeneration.SearchCriterionAdvanced;

namespace WPFCustomControls
{
    public partial class dbTabItem
    {
        /// <summary>
        /// ItemsSource is always a DataView, first over an empty table and then over query results,
        /// which is what SaveRequete casts it to.
        /// </summary>
        public ListView dbListView;

        private string centralTable;
        private string coteColumn;
        private string titleExpression;
        /// <summary>
        /// Stays null until the first executeSearch, so RefreshRequete does nothing before a search
        /// has run.
        /// </summary>
        private string lastQuery;

        private void InitRequete(string header)
        {
            centralTable = SqlQueryGeneration.GetCentralTable(DbID, out coteColumn, out titleExpression);

            SetHeader(new TextBlock { Text = header });

            GridView columns = new GridView();
            columns.Columns.Add(new GridViewColumn { Header = "ID", DisplayMemberBinding = new Binding("id") });
            // An empty coteColumn leaves the Cote column out of the grid; the bindings expect
            // result columns named id, cote and titre.
            if (coteColumn.Length > 0)
            {
                columns.Columns.Add(new GridViewColumn { Header = "Cote", DisplayMemberBinding = new Binding("cote") });
            }
            columns.Columns.Add(new GridViewColumn { Header = "Titre", DisplayMemberBinding = new Binding("titre") });
            dbListView = new ListView();
            dbListView.View = columns;
            dbListView.SelectionMode = SelectionMode.Extended;
            // The empty table has the same columns as a result, so the bindings and the DataView
            // cast in SaveRequete work before any search.
            DataTable empty = new DataTable();
            empty.Columns.Add("id", typeof(int));
            empty.Columns.Add("cote");
            empty.Columns.Add("titre");
            dbListView.ItemsSource = empty.DefaultView;
            dbListView.MouseDoubleClick += (s, e) =>
            {
                // SelectedItem is null when nothing is selected, and then no tab is opened.
                DataRowView result = dbListView.SelectedItem as DataRowView;
                if (result != null)
                {
                    // The hosting window must be a formEncodage2; the new tab gets the row id and
                    // keeps this list in SourceLv.
                    dbTabItem fiche = ((torriVan.formEncodage2)Window.GetWindow(this)).AddTab(dbTabItemType.Fiche, PreviewUrl, result["id"].ToString());
                    fiche.SourceLv = dbListView;
                }
            };
            // Only lists with DbID "10" get a context menu.
            if (DbID == "10")
            {
                MenuItem creaRepr = new MenuItem();
                creaRepr.Header = "Changer création/reprise";
                creaRepr.Click += changercrearepr_Click;
                dbListView.ContextMenu = new ContextMenu();
                dbListView.ContextMenu.Items.Add(creaRepr);
            }
            Content = dbListView;
        }

        public void executeSearch(string plainText, Dictionary<int, bool> searchedZones, List<SearchCriterionAdvancedGroup> criteriaGroups, string rawQuery, string queryFilter)
        {
            List<SearchCriterionAdvanced> indexedZones = null;
            List<SearchCriterionAdvanced> otherZones = null;
            // Zone lookup runs only for a plain-text search; otherwise both zone lists are passed
            // as null.
            if (plainText != null)
            {
                SqlQueryGeneration.GetPlainTextZones(DbID, centralTable, searchedZones, out indexedZones, out otherZones);
            }
            lastQuery = SqlQueryGeneration.GetSearchStatement(centralTable, coteColumn, titleExpression, plainText, indexedZones, otherZones, criteriaGroups, rawQuery, queryFilter);
            RefreshRequete();
        }

        private void RefreshRequete()
        {
            if (lastQuery != null)
            {
                SQL sql = new SQL("AlphaII");
                sql.CommandText = lastQuery;
                // Each refresh replaces ItemsSource with a new view, so the current selection is
                // lost.
                dbListView.ItemsSource = sql.GetDataTable().DefaultView;
            }
        }

        /// <summary>Un fichier .dal tient les ids de la liste, un par ligne.</summary>
        private void SaveRequete(bool saveAs)
        {
            // Asks for a file name only when no file is linked or for "save as"; cancelling
            // returns before anything is written.
            if (fileSource == null || saveAs)
            {
                Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
                sfd.Filter = "Liste de résultats|*.dal";
                sfd.InitialDirectory = FolderArchives;
                if (sfd.ShowDialog() != true)
                {
                    return;
                }
                fileSource = sfd.FileName;
            }
            // One id per line, in the order the view currently shows.
            File.WriteAllLines(fileSource, ((DataView)dbListView.ItemsSource).Cast<DataRowView>().Select(row => row["id"].ToString()));
            imgFileName.Visibility = Visibility.Visible;
            imgFileName.ToolTip = fileSource;
            AddToRecents();
        }

        private void OpenRequete(string fileName)
        {
            // Blank lines are skipped, and "12", "", "7" becomes "(12),(7)"; a non-numeric line
            // makes Convert.ToInt32 throw before the search or the file link changes.
            string ids = string.Join(",", File.ReadAllLines(fileName).Where(line => line.Trim().Length > 0).Select(line => "(" + Convert.ToInt32(line) + ")"));
            executeSearch(null, null, null, null, ids);
            // Set after the search, so a failed read keeps the previous file link.
            fileSource = fileName;
            imgFileName.Visibility = Visibility.Visible;
            imgFileName.ToolTip = fileName;
        }

        /// <summary>Une liste n'a rien à enregistrer : rien à demander à la fermeture.</summary>
        private Dictionary<string, MessageBoxResult> CheckOnCloseRequete()
        {
            return new Dictionary<string, MessageBoxResult>();
        }

        public void changercrearepr_Click(object sender, RoutedEventArgs e)
        {
            // Ids of all selected rows, for example "3,8"; with no selection no statement is run.
            string ids = string.Join(",", dbListView.SelectedItems.Cast<DataRowView>().Select(row => row["id"].ToString()));
            if (ids.Length > 0)
            {
                SQL sql = new SQL("AlphaII");
                sql.CommandText = SqlQueryGeneration.CreationRepriseStatement(ids);
                sql.DoDIU(true, Login.ToString());
            }
        }
    }
}
