using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace Iamlcs
{
    /// <summary>Règles d'une fiche (DbRecord.ds) sans accès à la base : ce qu'envoie SendToBase, les rangs des listes, les listes de référence.</summary>
    public static class RecordRules
    {
        /// <summary>
        /// Les instructions qui écrivent les modifications de ds : delete des lignes supprimées, insert des nouvelles
        /// (colonnes non vides), update des seules colonnes changées des lignes modifiées (rien si aucune n'a changé).
        /// Une table n'écrit que ses propres colonnes (celles qui commencent par son nom : sdDptCote, xdRspIDspNom),
        /// pas celles de ses listes jointes ; sa clé est &lt;table&gt;ID.
        /// </summary>
        public static List<string> Statements(DataSet ds)
        {
            List<string> statements = new List<string>();
            foreach (DataTable table in ds.Tables)
            {
                string key = table.Columns[table.TableName + "ID"].ColumnName;
                List<DataColumn> own = table.Columns.Cast<DataColumn>()
                    .Where(c => c.ColumnName.StartsWith(table.TableName, StringComparison.OrdinalIgnoreCase)).ToList();
                foreach (DataRow row in table.Rows)
                {
                    if (row.RowState == DataRowState.Deleted)
                    {
                        statements.Add("delete from " + table.TableName + " where " + key + "=" + SqlValue(row[key, DataRowVersion.Original]));
                    }
                    else if (row.RowState == DataRowState.Added)
                    {
                        List<DataColumn> filled = own.Where(c => row[c] != DBNull.Value).ToList();
                        statements.Add("insert into " + table.TableName + "(" + string.Join(",", filled.Select(c => c.ColumnName)) + ") values("
                            + string.Join(",", filled.Select(c => SqlValue(row[c]))) + ")");
                    }
                    else if (row.RowState == DataRowState.Modified)
                    {
                        List<DataColumn> changed = own.Where(c => !row[c, DataRowVersion.Original].Equals(row[c])).ToList();
                        if (changed.Count > 0)
                        {
                            statements.Add("update " + table.TableName + " set " + string.Join(",", changed.Select(c => c.ColumnName + "=" + SqlValue(row[c])))
                                + " where " + key + "=" + SqlValue(row[key, DataRowVersion.Original]));
                        }
                    }
                }
            }
            return statements;
        }

        public static string SqlValue(object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return "null";
            }
            if (value is string)
            {
                return "N'" + ((string)value).Replace("'", "''") + "'";
            }
            if (value is DateTime)
            {
                return "'" + ((DateTime)value).ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture) + "'";
            }
            if (value is bool)
            {
                return (bool)value ? "1" : "0";
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Échange le rang (colonne rank) de l'entrée index de la vue, triée par rang, avec celui de sa voisine
        /// (direction -1 : celle du dessus, +1 : celle du dessous). Des rangs en double ou vides sont d'abord renumérotés
        /// 1..n dans l'ordre de la vue. Rend la nouvelle position de l'entrée, -1 si elle n'a pas de voisine de ce côté.
        /// </summary>
        public static int SwapRanks(DataView view, int index, int direction, string rank)
        {
            int target = index + direction;
            if (index < 0 || target < 0 || target >= view.Count)
            {
                return -1;
            }
            List<DataRow> rows = view.Cast<DataRowView>().Select(v => v.Row).ToList();
            if (rows.Select(r => r[rank]).Distinct().Count() < rows.Count || rows.Any(r => r[rank] == DBNull.Value))
            {
                for (int i = 0; i < rows.Count; i++)
                {
                    rows[i][rank] = i + 1;
                }
            }
            object moved = rows[index][rank];
            rows[index][rank] = rows[target][rank];
            rows[target][rank] = moved;
            return target;
        }

        /// <summary>Le rang d'une nouvelle entrée : après la dernière.</summary>
        public static int NextRank(DataTable table, string rank)
        {
            return table.AsEnumerable().Where(r => r.RowState != DataRowState.Deleted && r[rank] != DBNull.Value)
                .Select(r => Convert.ToInt32(r[rank])).DefaultIfEmpty(0).Max() + 1;
        }

        /// <summary>L'id (colonne id) de la ligne d'une liste dont la colonne name (et name2 s'il y en a une) vaut le texte donné.</summary>
        public static string ListLookup(string list, string name, string name2, string value, string value2)
        {
            return "select top(1) " + list + "ID as id from " + list + " where " + name + "=" + SqlValue(value)
                + (name2.Length > 0 ? " and isnull(" + name2 + ",'')=" + SqlValue(value2) : "") + " order by " + list + "ID";
        }

        public static string ListInsert(string list, string name, string name2, string value, string value2)
        {
            return "insert into " + list + "(" + name + (name2.Length > 0 ? "," + name2 : "") + ") values(" + SqlValue(value)
                + (name2.Length > 0 ? "," + SqlValue(value2) : "") + ")";
        }
    }
}
