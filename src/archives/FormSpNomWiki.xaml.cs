/*
 * Loads name records linked to department rows with sdDptIDpdSpr 12, lets the user edit their
 * spNomIDWikipedia value in a list view, and writes the edits back. The load button builds a data
 * adapter with a select command and a parameterised update command. It fills the table and keeps
 * the adapter and the table in fields. Ctrl+U, or closing the window while changes are pending,
 * sends the changed rows through SendToDb. Both fields stay null until the button has been
 * clicked, so saving is only possible after loading.
 */
using Iamlcs;
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace torriVan
{
    /// <summary>
    /// Interaction logic for formSpNomWiki.xaml
    /// </summary>
    public partial class formSpNomWiki : Window
    {
        SqlDataAdapter sda;
        DataTable spNom;

        public formSpNomWiki()
        {
            InitializeComponent();
        }

        private void LoadSpNomBtn_Click(object sender, RoutedEventArgs e)
        {
            //source
            SQL ma_bdd = new SQL("AlphaII");
            DataSet ds = new DataSet();
            sda = new SqlDataAdapter();
            // distinct removes the repeats that arise when one name is linked to several matching
            // department rows through xdCle.
            sda.SelectCommand = new SqlCommand(@"select distinct spNomID,spNomNomFamille,spNomPrenoms,spNomIDWikipedia from spNom inner join xdCle on spNomID=xdCleIDrefTable and xdCleRefTable='spNom'
            inner join sdDpt on xdCleIDsdDpt=sdDptID and sdDptIDpdSpr=12
            order by spNomNomFamille,spNomPrenoms");
            sda.SelectCommand.Connection = ma_bdd.Connection;
            //Update
            sda.UpdateCommand = new SqlCommand(@"update spNom set spNomIDWikipedia=@spNomIDWikipedia where spNomID=@spNomID");
            SqlParameter param;
            // Both parameters take their values from the current version of each changed row, so
            // the update writes the edited Wikipedia id for the row's own spNomID.
            param = new SqlParameter("@spNomIDWikipedia", SqlDbType.NVarChar);
            param.SourceColumn = "spNomIDWikipedia";
            param.SourceVersion = DataRowVersion.Current;
            sda.UpdateCommand.Parameters.Add(param);
            param = new SqlParameter("@spNomID", SqlDbType.NVarChar);
            param.SourceColumn = "spNomID";
            param.SourceVersion = DataRowVersion.Current;
            sda.UpdateCommand.Parameters.Add(param);
            sda.UpdateCommand.Connection = ma_bdd.Connection;

            sda.Fill(ds, "spNom");
            spNomListView.ItemsSource = ds.Tables["spNom"].DefaultView;
            spNom = ds.Tables["spNom"];
        }

        private void spNomListView_KeyDown(object sender, KeyEventArgs e)
        {
            // The null check stops a save from being attempted before any data has been loaded.
            if (spNom != null && Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.U)
            {
                // Focus moves off the list first, so a bound editor that commits on losing focus
                // has written its value into the table before Update runs.
                LoadSpNomBtn.Focus();
                SendToDb();
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // GetChanges returns null when no row has been modified, so closing without edits
            // makes no database call.
            if ((spNom != null) && (spNom.GetChanges() != null)) SendToDb();
        }
        private void SendToDb()
        {
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                // Update runs the update command only for modified rows. If it fails, the message
                // is shown and the rows that were not written stay marked as changed, so a later
                // save can retry them.
                sda.Update(spNom);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Erreur d'enregistrement : " + ex.Message);
            }
            // The cursor is reset after the try/catch, so it returns to normal on both success and
            // failure.
            Mouse.OverrideCursor = null;
        }
    }
}
