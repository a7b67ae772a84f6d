/*
 * Builds a window that shows, for each field flagged by the pre-fusion anomaly check on the given
 * cotes, every record's value of that field as a clickable button. The constructor gets the
 * anomalies, loads the matching dbField rows, builds one DbRecord per id, and only then creates
 * one panel per field row. The records must be loaded before any panel is built, because
 * FieldPanel reads DbRecords. Clicking a button only changes colours to mark it as chosen within
 * its panel.
 */
using Iamlcs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace torriVan
{
    /// <summary>
    /// Interaction logic for FormFusion.xaml
    /// </summary>
    public partial class formFusion : Window
    {
        /// <summary>
        /// Holds one DbRecord per id, in the order the ids were given, so the nth button in every
        /// panel belongs to the nth id.
        /// </summary>
        List<Iamlcs.DbRecord> DbRecords = new List<Iamlcs.DbRecord>();
        public formFusion(string cotes, List<string> ids, DataSet DataSetOfNonEditableDataTables)
        {
            InitializeComponent();
            // Single quotes are removed only for the title, e.g. 'A1' becomes A1; the anomaly
            // lookup gets the unchanged string.
            this.Title = "Fusion " + cotes.Replace("'", "");
            Mouse.OverrideCursor = Cursors.Wait;
            var AnoFusion = Iamlcs.FusionTools.GetAnomaliesBeforeFusion(cotes, true);
            // The casid value of each anomaly row is joined into a comma-separated list, which is
            // used as the IN list of the query below.
            var casids = string.Join(",", AnoFusion.AsEnumerable().Select(r => r["casid"].ToString()));
            SQL sql = new SQL("AlphaII", false);
            sql.CommandText = "select * from dbField where dbFieldID in (" + casids + ")";
            // Select() with no filter returns every row; the same array is passed to each record
            // and used to build the panels.
            var FilteredDataRows = sql.GetDataTable().Select();
            foreach (var id in ids)
                DbRecords.Add(new Iamlcs.DbRecord(id, null, "2", 0, DataSetOfNonEditableDataTables, FilteredDataRows, false));
            foreach (DataRow r in FilteredDataRows)
            {
                Border b = FieldPanel(r);
                this.ContentWP.Children.Add(b);
            }
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Builds a two-row grid with the field's public name on top and a vertical stack of
        /// buttons below, one per record, each showing that record's content for this field
        /// exported as JSON.
        /// </summary>
        public Border FieldPanel(DataRow row)
        {
            var border = new Border() { Margin = new Thickness(10), BorderThickness = new Thickness(1), BorderBrush = Brushes.Black, Padding = new Thickness(10) };
            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            var label = new Label();
            Grid.SetColumn(label, 0);
            Grid.SetRow(label, 0);
            label.Content = row["dbFieldNamePublic"].ToString();
            label.FontSize = 20;
            label.FontWeight = FontWeights.Bold;
            label.HorizontalAlignment = HorizontalAlignment.Center;
            grid.Children.Add(label);
            var stp = new StackPanel();
            Grid.SetColumn(stp, 0);
            Grid.SetRow(stp, 1);
            stp.Orientation = Orientation.Vertical;
            foreach (Iamlcs.DbRecord dbr in DbRecords)
            {
                var exportField = new Iamlcs.ExportField();
                exportField.format = Iamlcs.FormatNotice.Json;
                exportField.SpecialUse = "OnlyExp";
                exportField.dbRecord = dbr;
                exportField.GetContent(row["dbFieldName"].ToString(), row["dbFieldSingleField"].ToString(), row["dbFieldToXml"].ToString());

                Button btn = new Button();
                btn.Width = 400;
                btn.Margin = new Thickness(10);
                btn.Background = Brushes.White;
                TextBlock tb = new TextBlock();
                tb.TextWrapping = TextWrapping.Wrap;
                tb.FontSize = 14;
                tb.Text = exportField.TxtContent.ToString();
                tb.Padding = new Thickness(10);
                tb.Foreground = Brushes.RoyalBlue;
                btn.Content = tb;
                // Resets every button in this panel's stack and then highlights the clicked one,
                // so at most one button per panel is highlighted; other panels are not affected.
                btn.Click += (object c, RoutedEventArgs e) =>
                {
                    foreach (Button cbt in stp.Children.OfType<Button>())
                    {
                        cbt.Background = Brushes.White;
                        TextBlock ctb = cbt.Content as TextBlock;
                        ctb.Foreground = Brushes.RoyalBlue;
                    }
                    btn.Background = Brushes.RoyalBlue;
                    tb.Foreground = Brushes.White;
                };
                stp.Children.Add(btn);
            }
            grid.Children.Add(stp);
            border.Child = grid;
            return border;
        }

    }
}
