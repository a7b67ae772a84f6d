/*
 * Exercises DbRecord and RecordRules on an in-memory archive record: writing and rereading a .daf
 * file, turning pending DataSet changes into SQL, moving entries by rank, and building the select
 * for each table. Archive builds the shared start and accepts its rows, so every later edit counts
 * as a change. RecordRules.Statements works from these row states, which is why each case edits,
 * adds or deletes rows before calling it.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Iamlcs;
using Xunit;

namespace torriVan.Tests
{
    public class DbRecordTests
    {
        // Une fiche d'archives chargée : sdDpt (avec pdSprNom, colonne jointe de sa liste) et xdRsp, 2 entrées de rangs 1 et 2.
        private static DbRecord Archive()
        {
            // The first argument becomes RecordID, as the check on the reopened record shows.
            DbRecord record = new DbRecord("7", null, "2", 0, null, null, true);
            DataTable dpt = record.ds.Tables.Add("sdDpt");
            dpt.Columns.Add("sdDptID", typeof(int));
            dpt.Columns.Add("sdDptCote");
            dpt.Columns.Add("sdDptTitre");
            dpt.Columns.Add("sdDptDtCreation", typeof(DateTime));
            dpt.Columns.Add("pdSprNom");
            dpt.Rows.Add(7, "AML 1/2", "L'affiche", new DateTime(2024, 3, 1), "Papier");
            DataTable rsp = record.ds.Tables.Add("xdRsp");
            rsp.Columns.Add("xdRspID", typeof(int));
            rsp.Columns.Add("xdRspIDsdDpt", typeof(int));
            rsp.Columns.Add("xdRspIDspNom", typeof(int));
            rsp.Columns.Add("xdRspRang", typeof(int));
            rsp.Columns.Add("spNomNomFamille");
            rsp.Rows.Add(40, 7, 100, 1, "Dupont");
            rsp.Rows.Add(41, 7, 101, 2, "Durand");
            // The loaded rows become Unchanged, which is why Statements is empty right after
            // Archive.
            record.ds.AcceptChanges();
            return record;
        }

        [Fact]
        public void A_daf_file_gives_back_the_rows_and_their_unsent_changes()
        {
            DbRecord record = Archive();
            // A changed title and an added entry with no id are still pending when the file is
            // written.
            record.ds.Tables["sdDpt"].Rows[0]["sdDptTitre"] = "Le programme";
            record.ds.Tables["xdRsp"].Rows.Add(null, 7, 102, 3, "Martin");
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".daf");
            try
            {
                record.Save(file);
                DbRecord opened;
                using (Stream stream = File.OpenRead(file))
                {
                    // as formEncodage2.openBinaryFormat reads a .daf file
                    opened = (DbRecord)new BinaryFormatter { Binder = new DbRecordBinder() }.Deserialize(stream);
                }
                // The same file is overwritten with an ArrayList, which is serializable but is not
                // a DbRecord.
                using (Stream stream = File.Create(file))
                {
                    new BinaryFormatter().Serialize(stream, new System.Collections.ArrayList { "7" });
                }
                using (Stream stream = File.OpenRead(file))
                {
                    // a file that holds anything but a record is refused
                    Assert.Throws<SerializationException>(() => new BinaryFormatter { Binder = new DbRecordBinder() }.Deserialize(stream));
                }
                Assert.Equal("7", opened.RecordID);
                // The added Martin row comes back after the two loaded ones.
                Assert.Equal(new[] { "Dupont", "Durand", "Martin" }, opened.ds.Tables["xdRsp"].AsEnumerable().Select(r => r["spNomNomFamille"].ToString()));
                Assert.Equal(new DateTime(2024, 3, 1), opened.ds.Tables["sdDpt"].Rows[0]["sdDptDtCreation"]);
                // Equal statements on both sides show that row states and original values survived
                // the round trip, not only current values.
                Assert.Equal(RecordRules.Statements(record.ds), RecordRules.Statements(opened.ds));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void SendToBase_writes_only_the_changed_own_columns_inserts_new_entries_and_deletes_removed_ones()
        {
            DbRecord record = Archive();
            Assert.Empty(RecordRules.Statements(record.ds));

            DataRow dpt = record.ds.Tables["sdDpt"].Rows[0];
            // A Modified row whose current value matches its original gives no statement.
            dpt["sdDptCote"] = "AML 1/3";
            dpt["sdDptCote"] = "AML 1/2";    // remis à sa valeur : rien à écrire
            dpt["pdSprNom"] = "Carton";      // colonne de la liste jointe : jamais écrite
            Assert.Empty(RecordRules.Statements(record.ds));

            dpt["sdDptTitre"] = "L'affiche d'Anvers";
            dpt["sdDptDtCreation"] = new DateTime(2024, 3, 2, 14, 5, 0);
            DataTable rsp = record.ds.Tables["xdRsp"];
            rsp.Rows[0].Delete();
            rsp.Rows[1]["spNomNomFamille"] = "Durant";
            rsp.Rows.Add(null, 7, 102, 3, "Martin");
            // The main-table update comes first, then the delete, then the insert. Text is written
            // N'...' with quotes doubled and a DateTime in ISO form with milliseconds. The joined
            // columns pdSprNom and spNomNomFamille never appear, and the insert leaves out the
            // null id.
            Assert.Equal(new[]
            {
                "update sdDpt set sdDptTitre=N'L''affiche d''Anvers',sdDptDtCreation='2024-03-02T14:05:00.000' where sdDptID=7",
                "delete from xdRsp where xdRspID=40",
                "insert into xdRsp(xdRspIDsdDpt,xdRspIDspNom,xdRspRang) values(7,102,3)"
            }, RecordRules.Statements(record.ds));
        }

        [Fact]
        public void Rank_moves_swap_with_the_neighbour_and_stop_at_the_ends()
        {
            DataTable rsp = Archive().ds.Tables["xdRsp"];
            rsp.Rows.Add(42, 7, 102, 3, "Martin");
            rsp.AcceptChanges();
            // Sorting by rank gives the indexes SwapRanks uses: 0 is Dupont, 1 Durand, 2 Martin.
            DataView view = new DataView(rsp) { Sort = "xdRspRang" };
            Func<string> order = () => string.Join(",", view.Cast<DataRowView>().Select(v => v["spNomNomFamille"]));

            // Index 0 moved by +1 swaps ranks with index 1 and returns its new index. Only two
            // rank columns change, one update each.
            Assert.Equal(1, RecordRules.SwapRanks(view, 0, 1, "xdRspRang"));
            Assert.Equal("Durand,Dupont,Martin", order());
            Assert.Equal(new[] { "update xdRsp set xdRspRang=2 where xdRspID=40", "update xdRsp set xdRspRang=1 where xdRspID=41" },
                RecordRules.Statements(rsp.DataSet));
            // The first entry moving up, or the last moving down, has no neighbour: -1 comes back
            // and the order stays.
            Assert.Equal(-1, RecordRules.SwapRanks(view, 0, -1, "xdRspRang"));
            Assert.Equal(-1, RecordRules.SwapRanks(view, 2, 1, "xdRspRang"));
            Assert.Equal("Durand,Dupont,Martin", order());
            // After ranks 1 to 3, the next rank is 4.
            Assert.Equal(4, RecordRules.NextRank(rsp, "xdRspRang"));
        }

        [Fact]
        public void Equal_ranks_are_numbered_in_list_order_before_the_move()
        {
            DataTable rsp = Archive().ds.Tables["xdRsp"];
            // Martin shares rank 2 with Durand and Dupont has no rank, so the ranks are no clean
            // sequence.
            rsp.Rows.Add(42, 7, 102, 2, "Martin");
            rsp.Rows[0]["xdRspRang"] = DBNull.Value;
            // Sorting on id as well fixes the order among equal ranks: Dupont (null) first, then
            // Durand 41, then Martin 42.
            DataView view = new DataView(rsp) { Sort = "xdRspRang, xdRspID" };
            // Moving Martin up renumbers the view 1, 2, 3 first, then swaps Martin with Durand, so
            // Martin ends at index 1.
            Assert.Equal(1, RecordRules.SwapRanks(view, 2, -1, "xdRspRang"));
            Assert.Equal("Dupont:1,Martin:2,Durand:3", string.Join(",", view.Cast<DataRowView>().Select(v => v["spNomNomFamille"] + ":" + v["xdRspRang"])));
        }

        [Fact]
        public void The_select_of_a_table_joins_its_lists_and_keeps_xdCle_entries_to_their_kind()
        {
            DataTable zones = new DataTable();
            foreach (string column in new[] { "dbTableName", "dbTableIDField", "dbTableParent", "dbCentralTable", "dbZoneName", "dbZoneName2", "dbZoneTableName", "dbZoneCrossName", "dbZoneIsSubZoneOfRefTable" })
            {
                zones.Columns.Add(column);
            }
            zones.Rows.Add("sdDpt", "", "", "sdDpt", "sdDptTitre", "", "", "", "");
            // pdSprNom comes from the pdSpr list, so sdDpt joins pdSpr on sdDptIDpdSpr.
            zones.Rows.Add("sdDpt", "", "", "sdDpt", "pdSprNom", "", "pdSpr", "", "");
            // pgPayNomFr is a sub-zone of spNom, so its join starts from the spNom alias through
            // spNomIDpgPay, not from xdCle.
            zones.Rows.Add("xdCle", "", "", "sdDpt", "pgPayNomFr", "", "pgPay", "", "spNom");
            // A cross zone adds a condition on xdCleRefTable, so an entry of another kind that has
            // the same id is not joined.
            zones.Rows.Add("xdCle", "", "", "sdDpt", "spNomNomFamille", "spNomPrenoms", "spNom", "xdCleIDrefTable", "");
            zones.Rows.Add("xdAnn", "xdAnnIDxdCle", "xdCle", "sdDpt", "xdAnnTexte", "", "", "", "");

            Assert.Equal("select sdDpt.*, r0.pdSprNom from sdDpt left join pdSpr as r0 on sdDpt.sdDptIDpdSpr=r0.pdSprID where sdDpt.sdDptID=7",
                DbRecord.TableQuery(zones, "sdDpt", "7"));
            Assert.Equal("select xdCle.*, r0.spNomNomFamille, r0.spNomPrenoms, r1.pgPayNomFr from xdCle"
                + " left join spNom as r0 on xdCle.xdCleIDrefTable=r0.spNomID and xdCle.xdCleRefTable='spNom'"
                + " left join pgPay as r1 on r0.spNomIDpgPay=r1.pgPayID where xdCle.xdCleIDsdDpt=7",
                DbRecord.TableQuery(zones, "xdCle", "7"));
            // xdAnn hangs off xdCle, so its rows are chosen by a subquery on the record's xdCle
            // ids.
            Assert.Equal("select xdAnn.* from xdAnn where xdAnn.xdAnnIDxdCle in (select xdCleID from xdCle where xdCleIDsdDpt=7)",
                DbRecord.TableQuery(zones, "xdAnn", "7"));
        }
    }
}
