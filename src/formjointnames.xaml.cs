/*
 * A WPF window for attaching several stNom name rows to one person. Pressing F4 in the search box
 * lists names whose family name starts with the typed text. Double-clicking a listed name adds a
 * checked checkbox tagged with its stNomIDstPer. The association button then sets every checked
 * person ID to the ID of the first checked box.
 */
using Iamlcs;
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace torriVan
{
    public partial class formJoinTNames : Window
    {
        public formJoinTNames()
        {
            InitializeComponent();
        }

        private void TNomSearchNameTB_KeyUp(object sender, KeyEventArgs e)
        {
            // A search runs only on F4 with non-empty text; doubled quotes and the trailing % make
            // a prefix match, e.g. O'B becomes like 'O''B%'.
            if (e.Key == Key.F4)
            {
                if (TNomSearchNameTB.Text.Length > 0)
                {
                    Iamlcs.SQL sql = new Iamlcs.SQL("AlphaII", false);
                    sql.CommandText = "select stNomNomFamille,stNomPrenom,stNomID,stNomIDstPer from stNom" +
                    " where stNomNomFamille like '" + TNomSearchNameTB.Text.Replace("'", "''") + "%' order by stNomNomFamille,stNomPrenom";
                    System.Data.DataTable names = sql.GetDataTable();
                    // Binding the DefaultView makes each list item a DataRowView, which the
                    // double-click handler relies on.
                    SelectedNamesLV.ItemsSource = names.DefaultView;
                }
            }
        }

        private void SelectedNamesLV_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DataRowView drw = SelectedNamesLV.SelectedItem as DataRowView;
            if (drw == null)
            {
                return;
            }
            CheckBox cb = new CheckBox();
            cb.IsChecked = true;
            // Label format, e.g. X, Y (N:7/P:3) for name ID 7 of person 3; double-clicking the
            // same row again adds another box.
            cb.Content = drw["stNomNomFamille"].ToString()+", "+ drw["stNomPrenom"].ToString()+" (N:" + drw["stNomID"].ToString()+"/P:"+ drw["stNomIDstPer"].ToString() + ")";
            // The person ID in Tag is the only value the association step reads.
            cb.Tag = drw["stNomIDstPer"].ToString();
            DoAssociateStp.Children.Add(cb);
        }

        private void DoAssociateBtn_Click(object sender, RoutedEventArgs e)
        {
            // Unchecked boxes stay in the panel but are left out of the update.
            var SelectedPersonNames = DoAssociateStp.Children.OfType<CheckBox>().Where((cb) => cb.IsChecked == true).ToList();
            if (SelectedPersonNames.Count() > 1)
            {
                var WhereINTag = string.Join(",", SelectedPersonNames.Select(cb=>cb.Tag.ToString()).ToArray());
                SQL sql = new SQL("AlphaII", false);
                // The first checked box in panel order is the target; tags 3 and 8 give: update
                // stNom set stNomIDstPer = 3 where stNomIDstPer in (3,8).
                sql.CommandText = "update stNom set stNomIDstPer = " + SelectedPersonNames.First().Tag.ToString() + " where stNomIDstPer in (" + WhereINTag + ")";
                try
                {
                    sql.DoDIU(true, "0");
                    MessageBox.Show("Association réussie");
                }
                catch (Exception ex)
                {
                    // The failing command text is shown with the error message.
                    MessageBox.Show("Erreur d'exécution : "+ex.Message + Environment.NewLine+sql.CommandText);
                }
            }
            else
            {
                MessageBox.Show("Deux noms au moins doivent être sélectionnés pour exécuter une association.");
            }

        }
    }
}
