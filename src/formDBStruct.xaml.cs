/*
 * Shows each database as a radio button and lists the tables in a tree view, filtered to those
 * whose UsedFor holds the selected database's initial.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Iamlcs;
using TreeViewItem = System.Windows.Controls.TreeViewItem;

namespace torriVan
{
    /// <summary>
    /// Interaction logic for formDBStruct.xaml
    /// </summary>
    public partial class formDBStruct
    {
        /// <summary>
        /// This is filled after the buttons are built, but the click handlers read it only when
        /// clicked, and by then it is set.
        /// </summary>
        public List<DBInfo> Tables;

        public formDBStruct()
        {
            InitializeComponent();

            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

            foreach (DataRow dbbase in DbStructure.GetDatabasesInfo().Rows)
            {
                var rb = new RadioButton();
                rb.Margin              = new Thickness(0, 0, 10, 0);
                rb.Content             = dbbase["dbDBaseNom"] + " (" + dbbase["dbDBaseInitiale"] + ")";
                rb.GroupName           = "DBBases";
                // A database with an empty initial starts checked, and clicking it shows all
                // tables, like the unfiltered list set below.
                if (dbbase["dbDBaseInitiale"].ToString().Length == 0)
                {
                    rb.IsChecked       = true;
                }
                rb.Click               += delegate (object sender, RoutedEventArgs e) {
                    if (dbbase["dbDBaseInitiale"].ToString().Length > 0)
                    {
                        // For an initial such as X, only tables whose UsedFor contains X are
                        // shown, and the list is rebuilt on each click.
                        ElementsTV.ItemsSource = Tables.Where(t => t.UsedFor.Contains(dbbase["dbDBaseInitiale"].ToString())).ToList();
                    } else {
                        ElementsTV.ItemsSource = Tables;
                    }
                };
                DBStackPanel.Children.Add(rb);
            }

            Tables = DbStructure.GetTablesInfo().Values.ToList();
            ElementsTV.ItemsSource = Tables;
            
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
        }
    }
}
