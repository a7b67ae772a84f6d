/*
 * Checks the rules behind cotes, record duplication and list corrections by giving CoteRules,
 * RecordDuplication and ListsCorrection small in-memory arrays or DataTables and comparing what
 * they return with an exact string, row or SQL text. No database is involved. The Zones helper
 * builds the zone table shared by the duplication and correction cases.
 */
using System.Collections.Generic;
using System.Data;
using Iamlcs;
using Xunit;

namespace torriVan.Tests
{
    public class CoteAndCorrectionsTests
    {
        [Fact]
        public void NextFreeCote_increments_the_trailing_number_and_skips_taken_cotes()
        {
            Assert.Equal("AML 123/5", CoteRules.NextFreeCote("AML 123/4", new string[0]));
            // Taken cotes are compared ignoring case and surrounding spaces, so "aml 123/6 " still
            // blocks /6; from /4 the search passes /5 and /6 and stops at /7.
            Assert.Equal("AML 123/7", CoteRules.NextFreeCote("AML 123/4", new[] { "AML 123/5", "aml 123/6 " }));
            // The width of the number is kept: 009 plus one gives 010, not 10.
            Assert.Equal("AML 010", CoteRules.NextFreeCote("AML 009", new string[0]));
            // A cote with no trailing number gets 1 appended.
            Assert.Equal("AML X1", CoteRules.NextFreeCote("AML X", new string[0]));
        }

        [Fact]
        public void CheckCote_refuses_an_empty_or_taken_cote()
        {
            Assert.Equal("Veuillez saisir une cote.", CoteRules.CheckCote("  ", new string[0]));
            // The cote is trimmed and compared ignoring case, so " AML 1" collides with "aml 1";
            // the message quotes the trimmed cote.
            Assert.Equal("La cote « AML 1 » est déjà attribuée.", CoteRules.CheckCote(" AML 1", new[] { "aml 1" }));
            // Only a whole match counts as taken, so AML 1/2 is free even though it starts with
            // AML 1; null means accepted.
            Assert.Null(CoteRules.CheckCote("AML 1/2", new[] { "AML 1" }));
        }

        [Fact]
        public void CheckCote_of_an_existing_record_accepts_only_a_cote_a_record_carries()
        {
            // With true, the rule is reversed: the cote must already belong to a record. An empty
            // cote still gets the same prompt.
            Assert.Equal("Veuillez saisir une cote.", CoteRules.CheckCote("", new string[0], true));
            Assert.Equal("Aucune fiche ne porte la cote « AML 1/2 ».", CoteRules.CheckCote("AML 1/2 ", new[] { "AML 1" }, true));
            Assert.Null(CoteRules.CheckCote(" AML 1", new[] { "aml 1" }, true));
        }

        [Fact]
        public void DefaultParent_is_the_longest_cote_starting_the_new_one_at_a_separator()
        {
            DataTable candidates = new DataTable();
            candidates.Columns.Add("id");
            candidates.Columns.Add("cote");
            candidates.Rows.Add("1", "AML");
            candidates.Rows.Add("2", "AML 123");
            candidates.Rows.Add("3", "AML 12");
            // AML 12 and AML 123 are both text prefixes of AML 123/5, but only AML 123 is followed
            // by a separator (the slash). It is longer than AML, so row 2 wins.
            Assert.Equal("2", CoteRules.DefaultParent("AML 123/5", candidates)["id"]);
            // AML 12 is followed by 4, not a separator, and AML 123 is no prefix, so only AML is
            // left.
            Assert.Equal("1", CoteRules.DefaultParent("AML 124", candidates)["id"]);
            // The character after AML is X, so no candidate qualifies.
            Assert.Null(CoteRules.DefaultParent("AMLX 1", candidates));
        }

        /// <summary>
        /// Every column is a string column, in a fixed order that each row array must follow.
        /// </summary>
        private static DataTable Zones(params string[][] rows)
        {
            DataTable zones = new DataTable();
            foreach (string column in new[] { "dbZoneIDdbField", "dbZoneName", "dbZoneName2", "dbZoneTableName", "dbZoneCrossName", "dbTableName", "dbTableIDField" })
            {
                zones.Columns.Add(column);
            }
            foreach (string[] row in rows)
            {
                zones.Rows.Add(row);
            }
            return zones;
        }

        [Fact]
        public void Copy_keeps_only_the_fields_to_duplicate_under_the_new_id_and_skips_deleted_entries()
        {
            DataSet source = new DataSet();
            DataTable sdDpt = source.Tables.Add("sdDpt");
            // A column's case may differ from its zone's name (sdAdrIdpgPay for sdAdrIDpgPay): sdDptSOURCE is still the zone sdDptSource.
            foreach (string column in new[] { "sdDptID", "sdDptCote", "sdDptTitre", "sdDptSOURCE", "sdDptIDpdSpr", "sdDptIDIsadgParent", "sdDptAuthor" })
            {
                sdDpt.Columns.Add(column);
            }
            // In column order: id 10, cote, title, source, pdSpr link 12, parent 5, author 3.
            sdDpt.Rows.Add("10", "AML 1", "Titre", "Source", "12", "5", "3");
            DataTable xdCle = source.Tables.Add("xdCle");
            foreach (string column in new[] { "xdCleID", "xdCleIDsdDpt", "xdCleRefTable", "xdCleIDrefTable" })
            {
                xdCle.Columns.Add(column);
            }
            xdCle.Rows.Add("100", "10", "sdCle", "7");
            xdCle.Rows.Add("101", "10", "spNom", "8");
            xdCle.Rows.Add("102", "10", "spNom", "9");
            // AcceptChanges makes the rows Unchanged, so the Delete below marks a row Deleted
            // instead of removing an Added row outright.
            source.AcceptChanges();
            // An entry deleted but not yet sent is not copied.
            xdCle.Rows[2].Delete();
            // Zones 1 to 3 are columns of sdDpt. Zones 4 and 5 are entries of the cross table
            // xdCle, told apart by dbZoneTableName.
            DataTable zones = Zones(
                new[] { "1", "sdDptCote", "", "", "", "sdDpt", "" },
                new[] { "2", "sdDptTitre", "", "", "", "sdDpt", "" },
                new[] { "3", "sdDptSource", "", "", "", "sdDpt", "" },
                new[] { "4", "sdCleTexte", "", "sdCle", "xdCleIDrefTable", "xdCle", "" },
                new[] { "5", "spNomNomFamille", "spNomPrenoms", "spNom", "xdCleIDrefTable", "xdCle", "" });
            // Keys are dbZoneIDdbField values; true marks a field to duplicate. Zone 1, the cote,
            // is absent because the new cote is passed on its own.
            Dictionary<string, bool> fields = new Dictionary<string, bool> { { "2", true }, { "3", false }, { "4", false }, { "5", true } };

            DataSet copy = RecordDuplication.Copy(source, "sdDpt", zones, fields, "20", "AML 2", "", 9);

            DataRow row = copy.Tables["sdDpt"].Rows[0];
            // Id and cote are replaced, the title is kept, the source becomes DBNull, 12 is kept,
            // the parent becomes 0 and the author 9.
            Assert.Equal(new object[] { "20", "AML 2", "Titre", System.DBNull.Value, "12", "0", "9" }, row.ItemArray);
            // Only the spNom 8 entry survives: zone 4 (sdCle) is not duplicated and the spNom 9
            // row was deleted.
            Assert.Equal(1, copy.Tables["xdCle"].Rows.Count);
            Assert.Equal(new object[] { System.DBNull.Value, "20", "spNom", "8" }, copy.Tables["xdCle"].Rows[0].ItemArray);
        }

        [Fact]
        public void A_list_correction_updates_every_referencing_column_then_deprecates_the_wrong_value()
        {
            DataTable zones = Zones(
                new[] { "", "", "", "spNom", "xdCleIDrefTable", "xdCle", "" },
                new[] { "", "", "", "spNom", "", "sdDpt", "" },
                new[] { "", "", "", "spNom", "", "sdDpt", "" });
            // For a cross-table column the update also filters on xdCleRefTable. A direct column
            // is named sdDptIDspNom. The two identical sdDpt zones give a single update, and the
            // wrong value 7 is finally marked with -1.
            Assert.Equal(new[]
            {
                "update xdCle set xdCleIDrefTable=8 where xdCleIDrefTable=7 and xdCleRefTable='spNom'",
                "update sdDpt set sdDptIDspNom=8 where sdDptIDspNom=7",
                "update spNom set spNomDeprecated=-1 where spNomID=7"
            }, ListsCorrection.Statements("spNom", zones, "7", "8"));
        }

        [Fact]
        public void A_waiting_correction_is_one_insert_with_quoted_texts()
        {
            // Texts are quoted with single quotes doubled, so d'Arc becomes 'd''Arc'; numbers stay
            // unquoted.
            string statement = ListsCorrection.WaitingStatement("15", "7", "8", "d'Arc", "Jeanne", "3");
            Assert.StartsWith("insert into dbListsCorrections(", statement);
            Assert.EndsWith("values(15,7,8,'d''Arc','Jeanne',3,getdate())", statement);
        }
    }
}
