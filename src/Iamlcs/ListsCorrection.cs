using System.Collections.Generic;
using System.Data;

namespace Iamlcs
{
    /// <summary>Instructions d'une correction de liste : remplacer une valeur erronée par la bonne partout où elle sert.</summary>
    public static class ListsCorrection
    {
        /// <summary>La colonne qui pointe vers la liste : dbZoneCrossName, sinon table + "ID" + liste (sdDptIDpdSpr).</summary>
        public static string CrossZone(DataRow zone)
        {
            string crossName = zone["dbZoneCrossName"].ToString();
            return crossName.Length > 0 ? crossName : zone["dbTableName"].ToString() + "ID" + zone["dbZoneTableName"].ToString();
        }

        /// <summary>
        /// zones : les lignes dbZone (dbTableName, dbZoneCrossName, dbZoneTableName) des zones de toutes les bases
        /// dont la liste est listTable. Une mise à jour par table et colonne (les tables croisées à colonne
        /// IDrefTable, comme xdCle, limitées aux lignes de cette liste), puis la valeur erronée passe dépréciée.
        /// </summary>
        public static List<string> Statements(string listTable, DataTable zones, string wrongID, string rightID)
        {
            List<string> statements = new List<string>();
            foreach (DataRow zone in zones.Rows)
            {
                string table = zone["dbTableName"].ToString();
                string crossZone = CrossZone(zone);
                string statement = "update " + table + " set " + crossZone + "=" + rightID + " where " + crossZone + "=" + wrongID;
                if (crossZone == table + "IDrefTable")
                {
                    statement += " and " + table + "RefTable='" + listTable + "'";
                }
                if (!statements.Contains(statement))
                {
                    statements.Add(statement);
                }
            }
            statements.Add("update " + listTable + " set " + listTable + "Deprecated=-1 where " + listTable + "ID=" + wrongID);
            return statements;
        }

        /// <summary>La correction mise en attente de validation (table dbListsCorrections).</summary>
        public static string WaitingStatement(string zoneID, string wrongID, string rightID, string wrongValue, string rightValue, string login)
        {
            return @"insert into dbListsCorrections(dbListsCorrectionsIDdbZone,dbListsCorrectionsWrongID,dbListsCorrectionsRightID,
                dbListsCorrectionsWrongValue,dbListsCorrectionsRightValue,dbListsCorrectionsLogin,dbListsCorrectionsDate) values("
                + zoneID + "," + wrongID + "," + rightID + ",'" + wrongValue.Replace("'", "''") + "','" + rightValue.Replace("'", "''") + "',"
                + login + ",getdate())";
        }
    }
}
