/*
 * Covers JSON export of fields, detection of fields whose values differ across records to merge,
 * and the summary of tables per database. Table builds typed DataTables from a comma list of
 * columns. Zones describes the fields, and Record builds a record with one title, any number of
 * keywords and two persons, so the cases differ only in the values they pass.
 */
using System.Collections.Generic;
using System.Data;
using Iamlcs;
using Xunit;

namespace torriVan.Tests
{
    public class FusionAndStructureTests
    {
        static DataTable Table(string name, string columns, params object[][] rows)
        {
            DataTable table = new DataTable(name);
            foreach (string column in columns.Split(','))
            {
                // Id columns are int so that filters such as dbZoneIDdbField=1 compare numbers.
                table.Columns.Add(column, column.EndsWith("ID") || column == "dbZoneIDdbField" ? typeof(int) : typeof(string));
            }
            foreach (object[] row in rows)
            {
                table.Rows.Add(row);
            }
            return table;
        }

        // Zones : 1 titre (sdDpt), 2 mots-clés (table croisée xdCle), 3 personne (xdPer : nom, prénom), 4 titre d'une autre base.
        static readonly DataTable Zones = Table("dbZone", "dbZoneIDdbField,dbZoneName,dbZoneName2,dbTableName",
            new object[] { 1, "sdDptTitre", "", "sdDpt" },
            new object[] { 2, "sdCleTexte", "", "xdCle" },
            new object[] { 3, "sdPerNom", "sdPerPrenom", "xdPer" },
            new object[] { 1, "hdMusTitre", "", "hdMus" });

        static DataSet Record(string titre, params string[] cles)
        {
            DataSet ds = new DataSet();
            ds.Tables.Add(Table("sdDpt", "sdDptID,sdDptTitre", new object[] { 1, titre }));
            DataTable xdCle = Table("xdCle", "xdCleIDsdDpt,sdCleTexte");
            foreach (string cle in cles)
            {
                xdCle.Rows.Add(1, cle);
            }
            ds.Tables.Add(xdCle);
            // Lenoir's first name is empty, for the name-joining case.
            ds.Tables.Add(Table("xdPer", "xdPerIDsdDpt,sdPerNom,sdPerPrenom", new object[] { 1, "Dupont", "Jean" }, new object[] { 1, "Lenoir", "" }));
            return ds;
        }

        static DataRow[] ZonesOf(int field) => Zones.Select("dbZoneIDdbField=" + field);

        [Fact]
        public void GetContent_writes_a_single_field_as_a_json_string_and_a_cross_table_field_as_an_array()
        {
            ExportField export = new ExportField() { format = FormatNotice.Json, SpecialUse = "OnlyExp" };
            DataSet ds = Record("Lettre \"urgente\"\\1", "Guerre", "Paix");

            // The quotes and the backslash in the title are escaped JSON-style.
            Assert.Equal("\"Lettre \\\"urgente\\\"\\\\1\"", export.GetContent(ds, ZonesOf(1), "1", "1"));
            Assert.Equal("\"Lettre \\\"urgente\\\"\\\\1\"", export.TxtContent.ToString());
            // A cross-table field gives a JSON array with one string per row.
            Assert.Equal("[\"Guerre\", \"Paix\"]", export.GetContent(ds, ZonesOf(2), "0", "1"));
            // Name and first name are joined with ", "; an empty first name drops the comma.
            Assert.Equal("[\"Dupont, Jean\", \"Lenoir\"]", export.GetContent(ds, ZonesOf(3), "0", "1"));
            // No keyword rows gives an empty array, not an empty string.
            Assert.Equal("[]", export.GetContent(Record("Titre"), ZonesOf(2), "0", "1"));
            Assert.Equal("", export.GetContent(ds, ZonesOf(1), "1", "0"));
            // With 0 as the last argument nothing is written, and TxtContent is emptied too.
            Assert.Equal("", export.TxtContent.ToString());
        }

        [Fact]
        public void GetDifferingFields_keeps_the_fields_whose_values_differ_and_only_exported_ones_when_asked()
        {
            // Field 1 is single and exported, field 2 cross and exported, field 3 cross and not
            // exported.
            DataTable fields = Table("dbField", "dbFieldID,dbFieldSingleField,dbFieldToXml",
                new object[] { 1, "1", "1" }, new object[] { 2, "0", "1" }, new object[] { 3, "0", "0" });
            DataSet first = Record("Titre", "Guerre", "Paix");
            DataSet second = Record("Titre", "Paix");
            // The second record has one keyword fewer and Lebrun for Lenoir, so fields 2 and 3
            // differ; the titles match, so field 1 never appears.
            second.Tables["xdPer"].Rows[1]["sdPerNom"] = "Lebrun";

            // With true only exported fields count, so field 3 drops out.
            DataTable exported = FusionTools.GetDifferingFields(fields, Zones, new List<DataSet> { first, second, Record("Titre", "Guerre", "Paix") }, true);
            Assert.Equal(new[] { "2" }, Ids(exported));
            Assert.Equal(new[] { "2", "3" }, Ids(FusionTools.GetDifferingFields(fields, Zones, new List<DataSet> { first, second }, false)));
            Assert.Empty(Ids(FusionTools.GetDifferingFields(fields, Zones, new List<DataSet> { first, Record("Titre", "Guerre", "Paix") }, false)));
        }

        static List<string> Ids(DataTable anomalies)
        {
            List<string> ids = new List<string>();
            foreach (DataRow row in anomalies.Rows)
            {
                // Each anomaly row names its field in casid.
                ids.Add(row["casid"].ToString());
            }
            return ids;
        }

        [Fact]
        public void GetTablesInfo_gives_each_table_its_columns_and_the_databases_using_it()
        {
            DataTable tables = Table("dbTable", "dbTableName,dbDBaseInitiale", new object[] { "sdDpt", "A" }, new object[] { "hdMus", "M" }, new object[] { "xdCle", "A" });
            DataTable zones = Table("dbZone", "dbTableName,dbZoneTableName,dbDBaseInitiale",
                new object[] { "sdDpt", "", "A" }, new object[] { "xdCle", "sdCle", "A" }, new object[] { "hdMus", "SDCLE", "M" }, new object[] { "hdMus", "sdCle", "M" });
            DataTable columns = Table("COLUMNS", "TABLE_NAME,COLUMN_NAME",
                new object[] { "sdCle", "sdCleID" }, new object[] { "sdCle", "sdCleTexte" }, new object[] { "sdDpt", "sdDptID" });

            Dictionary<string, DBInfo> infos = DbStructure.GetTablesInfo(tables, zones, columns);

            // Tables from dbTable come first in their order, then tables reached only as zone
            // lists. SDCLE and sdCle end up under a single key.
            Assert.Equal(new[] { "sdDpt", "hdMus", "xdCle", "sdCle" }, infos.Keys);
            // Each database initial appears once, though hdMus refers to sdCle twice.
            Assert.Equal(new[] { "A", "M" }, infos["sdCle"].UsedFor);
            // Columns come from the COLUMNS rows of that table.
            Assert.Equal(new[] { "sdCleID", "sdCleTexte" }, infos["sdCle"].Columns);
            Assert.Equal(new[] { "M" }, infos["hdMus"].UsedFor);
            Assert.Equal("sdCle (A, M) : sdCleID, sdCleTexte", infos["sdCle"].ToString());
        }
    }
}
