using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Iamlcs
{
    /// <summary>Copie d'une fiche vers une nouvelle fiche, limitée aux champs à dupliquer.</summary>
    public static class RecordDuplication
    {
        /// <summary>
        /// Les tables de la fiche source (une DataTable par table, nommée comme elle) sous le nouvel id.
        /// zones : lignes dbZone (dbZoneIDdbField, dbZoneName, dbZoneName2, dbZoneTableName, dbZoneCrossName,
        /// dbTableName, dbTableIDField). Table centrale : les colonnes d'un champ non dupliqué (faux ou absent de
        /// fieldsToDuplicate, comme cote et encodage) gardent leur valeur par défaut, celles d'aucune zone sont
        /// copiées ; id, cote (si newCote), auteur, date de création et parent ISAD(G) sont remplacés.
        /// Autres tables : une ligne est copiée si un champ qui la porte est à dupliquer (pour les tables à
        /// colonne RefTable comme xdCle, les zones de cette liste), sous le nouvel id et sans son propre id.
        /// </summary>
        public static DataSet Copy(DataSet source, string centralTable, DataTable zones, Dictionary<string, bool> fieldsToDuplicate,
            string newID, string newCote, string isadgParentID, int login)
        {
            Func<DataRow, bool> duplicated = zone =>
            {
                bool isDuplicated;
                return fieldsToDuplicate.TryGetValue(zone["dbZoneIDdbField"].ToString(), out isDuplicated) && isDuplicated;
            };
            DataSet copy = source.Clone();
            foreach (DataTable table in source.Tables)
            {
                DataTable target = copy.Tables[table.TableName];
                DataRow[] tableZones = zones.AsEnumerable().Where(z => z["dbTableName"].ToString() == table.TableName).ToArray();
                if (table.TableName == centralTable)
                {
                    if (table.Rows.Count == 0)
                    {
                        continue;
                    }
                    Dictionary<string, bool> columns = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
                    foreach (DataRow zone in tableZones)
                    {
                        foreach (string column in ZoneColumns(zone))
                        {
                            columns[column] = (columns.ContainsKey(column) && columns[column]) || duplicated(zone);
                        }
                    }
                    DataRow row = target.NewRow();
                    foreach (DataColumn column in table.Columns)
                    {
                        if (!columns.ContainsKey(column.ColumnName) || columns[column.ColumnName])
                        {
                            row[column.ColumnName] = table.Rows[0][column];
                        }
                    }
                    row[centralTable + "ID"] = newID;
                    if (newCote != null && target.Columns.Contains(centralTable + "Cote"))
                    {
                        row[centralTable + "Cote"] = newCote;
                    }
                    if (target.Columns.Contains(centralTable + "Author"))
                    {
                        row[centralTable + "Author"] = login;
                    }
                    if (target.Columns.Contains(centralTable + "DtCreation"))
                    {
                        row[centralTable + "DtCreation"] = DateTime.Now;
                    }
                    if (target.Columns.Contains(centralTable + "IDIsadgParent"))
                    {
                        row[centralTable + "IDIsadgParent"] = isadgParentID.Length > 0 ? isadgParentID : "0";
                    }
                    target.Rows.Add(row);
                    continue;
                }

                string recordColumn = tableZones.Select(z => z["dbTableIDField"].ToString()).FirstOrDefault(f => f.Length > 0)
                    ?? table.TableName + "ID" + centralTable;
                string refTableColumn = table.TableName + "RefTable";
                foreach (DataRow sourceRow in table.Rows)
                {
                    // Une entrée supprimée (pas encore envoyée) n'est pas copiée.
                    if (sourceRow.RowState == DataRowState.Deleted)
                    {
                        continue;
                    }
                    IEnumerable<DataRow> rowZones = tableZones;
                    if (table.Columns.Contains(refTableColumn))
                    {
                        rowZones = tableZones.Where(z => z["dbZoneTableName"].ToString() == sourceRow[refTableColumn].ToString());
                    }
                    if (!rowZones.Any(duplicated))
                    {
                        continue;
                    }
                    DataRow row = target.NewRow();
                    foreach (DataColumn column in table.Columns)
                    {
                        if (column.ColumnName != table.TableName + "ID")
                        {
                            row[column.ColumnName] = sourceRow[column];
                        }
                    }
                    if (target.Columns.Contains(recordColumn))
                    {
                        row[recordColumn] = newID;
                    }
                    target.Rows.Add(row);
                }
            }
            return copy;
        }

        /// <summary>Les colonnes d'une zone dans sa table : son nom (et nom 2), et la colonne qui pointe vers sa liste.</summary>
        private static IEnumerable<string> ZoneColumns(DataRow zone)
        {
            yield return zone["dbZoneName"].ToString();
            if (zone["dbZoneName2"].ToString().Length > 0)
            {
                yield return zone["dbZoneName2"].ToString();
            }
            if (zone["dbZoneTableName"].ToString().Length > 0)
            {
                yield return ListsCorrection.CrossZone(zone);
            }
        }
    }
}
