using System.Data;
using System.Windows;
using Iamlcs;

namespace WPFCustomControls
{
    public partial class dbTabItem
    {
        /// <summary>
        /// Ouvre une nouvelle fiche (onglet de formEncodage2) avec les champs à dupliquer de cette fiche sous le nouvel id
        /// (et la nouvelle cote pour les archives) ; IsadgParentID est écrit avec elle à l'envoi vers la base.
        /// </summary>
        public void executeDuplicate(string newID, string newCote, string isadgParentID)
        {
            SQL sql = new SQL("AlphaII", false);
            sql.CommandText = "select dbTableName from dbTable where dbTableDb=" + DbID + " and dbTableFinalField=1";
            string centralTable = sql.GetDataTable().Rows[0]["dbTableName"].ToString();
            // Sans les zones des sous-tables : leurs lignes désignent une ligne de leur table croisée, pas la fiche ; elles ne sont pas copiées.
            sql.CommandText = @"select dbZoneIDdbField, dbZoneName, dbZoneName2, dbZoneTableName, dbZoneCrossName, dbTableName, dbTableIDField
                from dbZone
                inner join dbField on dbZone.dbZoneIDdbField=dbField.dbFieldID
                inner join dbTable on dbZone.dbZoneIDdbTable=dbTable.dbTableID
                where dbTableIsSubTableOF=0 and dbFieldDb=" + DbID;
            DataTable zones = sql.GetDataTable();

            DataSet copy = RecordDuplication.Copy(Record.ds, centralTable, zones, FieldsToDuplicate, newID, newCote, isadgParentID, Login);
            torriVan.formEncodage2 encodage = Window.GetWindow(this) as torriVan.formEncodage2;
            encodage.AddTab(dbTabItemType.Fiche, PreviewUrl, newID, null, copy, true, isadgParentID);
        }

        /// <summary>Duplication hors archives : le nouvel id vient de riMax (colonne de la table centrale), sans cote.</summary>
        public void dupliquer_Click(object sender, RoutedEventArgs e)
        {
            SQL sql = new SQL("AlphaII", false);
            sql.CommandText = "select dbTableName from dbTable where dbTableDb=" + DbID + " and dbTableFinalField=1";
            string centralTable = sql.GetDataTable().Rows[0]["dbTableName"].ToString();
            // Lu et augmenté en une instruction : deux duplications simultanées n'ont pas le même id.
            sql.CommandText = "update riMax set riMaxID" + centralTable + "=riMaxID" + centralTable + "+1 output inserted.riMaxID" + centralTable + " as newid";
            string newid = sql.GetDataTable().Rows[0]["newid"].ToString();
            // Pour le journal de synchronisation ; ici riMax y est déjà (ou au-delà) et ne recule pas.
            sql.CommandText = "update riMax set riMaxID" + centralTable + "=" + newid + " where riMaxID" + centralTable + "<" + newid;
            sql.DoDIU((Window.GetWindow(this) as torriVan.formEncodage2).SyncActivated, Login.ToString());
            executeDuplicate(newid, null, "");
        }
    }
}
