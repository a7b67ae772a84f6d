using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace Iamlcs
{
    public enum FormatNotice { Json }

    /// <summary>
    /// Contenu d'un champ (dbField) d'un enregistrement, lu dans dbRecord.ds : une table par table de l'enregistrement,
    /// une colonne par zone (dbZoneName, dbZoneName2) du champ. En Json : une chaîne pour un champ simple,
    /// un tableau (une valeur par ligne de la table croisée) pour un champ multiple.
    /// </summary>
    public class ExportField
    {
        internal const string ZonesQuery = @"select dbZoneIDdbField, dbZoneName, dbZoneName2, dbTableName from dbZone
            inner join dbField on dbZoneIDdbField=dbFieldID inner join dbTable on dbZoneIDdbTable=dbTableID";

        public FormatNotice format;
        public string SpecialUse;
        public DbRecord dbRecord;
        public StringBuilder TxtContent = new StringBuilder();

        public string GetContent(string fieldName, string singleField, string toXml)
        {
            SQL sql = new SQL("AlphaII", false);
            sql.CommandText = ZonesQuery + " where dbFieldName='" + fieldName.Replace("'", "''") + "' order by dbZoneOrderIndbField";
            return GetContent(dbRecord.ds, sql.GetDataTable().Select(), singleField, toXml);
        }

        /// <summary>zones : les dbZone du champ (dbZoneName, dbZoneName2, dbTableName) ; ne comptent que celles dont la table
        /// et la colonne sont dans ds (un même dbFieldName existe dans plusieurs bases). Les zones d'une ligne sont jointes par ", ".</summary>
        public string GetContent(DataSet ds, DataRow[] zones, string singleField, string toXml)
        {
            TxtContent.Clear();
            // SpecialUse "OnlyExp" : seuls les champs exportés dans la notice (dbFieldToXml=1) ont un contenu.
            if (SpecialUse == "OnlyExp" && toXml != "1")
            {
                return "";
            }
            DataTable table = null;
            List<string> columns = new List<string>();
            foreach (DataRow zone in zones)
            {
                DataTable zoneTable = ds.Tables[zone["dbTableName"].ToString()];
                if (zoneTable == null || (table != null && zoneTable != table))
                {
                    continue;
                }
                foreach (string column in new[] { zone["dbZoneName"].ToString(), zone["dbZoneName2"].ToString() })
                {
                    if (column.Length > 0 && zoneTable.Columns.Contains(column))
                    {
                        table = zoneTable;
                        columns.Add(column);
                    }
                }
            }
            List<string> values = table == null ? new List<string>() : table.AsEnumerable()
                .Select(row => JsonString(string.Join(", ", columns.Select(c => row[c].ToString()).Where(v => v.Length > 0)))).ToList();
            if (singleField == "1")
            {
                TxtContent.Append(values.Count > 0 ? values[0] : "\"\"");
            }
            else
            {
                TxtContent.Append("[" + string.Join(", ", values) + "]");
            }
            return TxtContent.ToString();
        }

        private static string JsonString(string text)
        {
            StringBuilder json = new StringBuilder("\"");
            foreach (char c in text)
            {
                if (c == '"' || c == '\\')
                {
                    json.Append('\\').Append(c);
                }
                else if (c < ' ')
                {
                    json.Append("\\u").Append(((int)c).ToString("x4"));
                }
                else
                {
                    json.Append(c);
                }
            }
            return json.Append('"').ToString();
        }
    }

    public static class FusionTools
    {
        // onlyExported (vrai chez formFusion) : ne comparer que les champs exportés dans la notice (dbFieldToXml=1).
        public static DataTable GetAnomaliesBeforeFusion(string cotes, bool onlyExported)
        {
            SQL sql = new SQL("AlphaII", false);
            sql.CommandText = "select dbTableDb from dbTable where dbTableName='sdDpt' and dbTableFinalField=1";
            string dbID = sql.GetDataTable().Rows[0]["dbTableDb"].ToString();
            sql.CommandText = "select dbFieldID, dbFieldSingleField, dbFieldToXml from dbField where dbFieldDb=" + dbID;
            DataTable fields = sql.GetDataTable();
            sql.CommandText = ExportField.ZonesQuery + " where dbFieldDb=" + dbID + " order by dbZoneOrderIndbField";
            DataTable zones = sql.GetDataTable();
            sql.CommandText = "select sdDptID from sdDpt where sdDptCote in (" + cotes + ")";
            List<DataSet> records = sql.GetDataTable().AsEnumerable()
                .Select(r => new DbRecord(r["sdDptID"].ToString(), null, dbID, 0, new DataSet(), null, false).ds).ToList();
            return GetDifferingFields(fields, zones, records, onlyExported);
        }

        /// <summary>Les dbFieldID (colonne casid) des champs dont le contenu Json n'est pas le même dans tous les enregistrements.</summary>
        public static DataTable GetDifferingFields(DataTable fields, DataTable zones, List<DataSet> records, bool onlyExported)
        {
            DataTable anomalies = new DataTable();
            anomalies.Columns.Add("casid");
            ExportField export = new ExportField() { SpecialUse = onlyExported ? "OnlyExp" : "" };
            foreach (DataRow field in fields.Rows)
            {
                DataRow[] fieldZones = zones.Select("dbZoneIDdbField=" + field["dbFieldID"]);
                if (records.Select(ds => export.GetContent(ds, fieldZones, field["dbFieldSingleField"].ToString(), field["dbFieldToXml"].ToString())).Distinct().Count() > 1)
                {
                    anomalies.Rows.Add(field["dbFieldID"]);
                }
            }
            return anomalies;
        }
    }
}
