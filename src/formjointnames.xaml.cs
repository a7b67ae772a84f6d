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
            if (e.Key == Key.F4)
            {
                if (TNomSearchNameTB.Text.Length > 0)
                {
                    Iamlcs.SQL SQL1 = new Iamlcs.SQL("AlphaII", false);
                    SQL1.CommandText = "select stNomNomFamille,stNomPrenom,stNomID,stNomIDstPer from stNom" +
                    " where stNomNomFamille like '" + TNomSearchNameTB.Text.Replace("'", "''") + "%' order by stNomNomFamille,stNomPrenom";
                    System.Data.DataTable dt1 = SQL1.GetDataTable();
                    SelectedNamesLV.ItemsSource = dt1.DefaultView;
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
            cb.Content = drw["stNomNomFamille"].ToString()+", "+ drw["stNomPrenom"].ToString()+" (N:" + drw["stNomID"].ToString()+"/P:"+ drw["stNomIDstPer"].ToString() + ")";
            cb.Tag = drw["stNomIDstPer"].ToString();
            DoAssociateStp.Children.Add(cb);
        }

        private void DoAssociateBtn_Click(object sender, RoutedEventArgs e)
        {
            var SaelectedPersonNames = DoAssociateStp.Children.OfType<CheckBox>().Where((cb) => cb.IsChecked == true).ToList();
            if (SaelectedPersonNames.Count() > 1)
            {
                var WhereINTag = string.Join(",", SaelectedPersonNames.Select(cb=>cb.Tag.ToString()).ToArray());
                SQL SQL1 = new SQL("AlphaII", false);
                SQL1.CommandText = "update stNom set stNomIDstPer = " + SaelectedPersonNames.First().Tag.ToString() + " where stNomIDstPer in (" + WhereINTag + ")";
                try
                {
                    SQL1.DoDIU(true, "0");
                    MessageBox.Show("Association réussie");
                }
                catch (Exception EX1)
                {
                    MessageBox.Show("Erreur d'exécution : "+EX1.Message + Environment.NewLine+SQL1.CommandText); ;
                }
            }
            else
            {
                MessageBox.Show("Deux noms au moins doivent être sélectionnés pour exécuter une association.");
            }

        }
    }
}
