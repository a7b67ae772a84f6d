/*
 * Tests the T-SQL that SqlQueryGeneration.GetSearchStatement builds. Each statement is parsed with
 * ScriptDom and walked by a visitor that collects LIKE patterns and table names and counts NOT and
 * comparison nodes. The arguments, in order, are the central table, its cote column, its title
 * column, a plain text, the zones searched word by word, the zones searched with the whole text,
 * the advanced groups, a raw id query and a filter list of id values. Parsing proves the SQL is a
 * single valid SELECT, and the string checks pin down how the conditions are nested.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Iamlcs;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using Xunit;
using Group = Iamlcs.SqlQueryGeneration.SearchCriterionAdvancedGroup;
using Criterion = Iamlcs.SqlQueryGeneration.SearchCriterionAdvanced;

namespace torriVan.Tests
{
    public class SqlQueryGenerationTests
    {
        // Zones as formEncodage2 fills them: a column of the central table, and a name reached through a cross table.
        static Criterion Titre(string text = null) => new Criterion { SearchedZoneName = "sdDptTitre", SearchedZoneDbType = "nvarchar", SearchedZoneReferenceTable = "",
            SearchedZoneSubTable = "", SearchedZoneCrossTable = "sdDpt", SearchedZoneCrossZone = "sdDptID", SearchedZoneCrossID = "sdDptIDsdDpt", SearchedText = text };
        /// <summary>
        /// Nom matches family name, ", " and first names joined together in spNom. It reaches sdDpt
        /// through the xdRsp cross table, which gives two nested subqueries.
        /// </summary>
        static Criterion Nom(string text = null) => new Criterion { SearchedZoneName = "spNomNomFamille", SearchedZoneName2 = "spNomPrenoms", SearchedZoneDbType = "nvarchar",
            SearchedZoneReferenceTable = "spNom", SearchedZoneSubTable = "", SearchedZoneCrossTable = "xdRsp", SearchedZoneCrossZone = "xdRspIDspNom",
            SearchedZoneCrossID = "xdRspIDsdDpt", SearchedText = text };

        /// <summary>
        /// The cast to StringLiteral means every LIKE in these statements must have a literal
        /// pattern. Likes records the pattern with SQL quoting removed.
        /// </summary>
        class Conditions : TSqlFragmentVisitor
        {
            public List<string> Likes = new List<string>();
            public List<string> Tables = new List<string>();
            public int Nots, Comparisons;
            public override void Visit(LikePredicate node) { Likes.Add(((StringLiteral)node.SecondExpression).Value); }
            public override void Visit(NamedTableReference node) { Tables.Add(node.SchemaObject.BaseIdentifier.Value); }
            public override void Visit(BooleanNotExpression node) { Nots++; }
            public override void Visit(BooleanComparisonExpression node) { Comparisons++; }
        }

        static Conditions Parse(string statement)
        {
            IList<ParseError> errors;
            // The parser is built with quoted identifiers on. The test requires no errors, one
            // batch and exactly one SELECT statement.
            TSqlFragment script = new TSql160Parser(true).Parse(new StringReader(statement), out errors);
            Assert.Empty(errors.Select(e => e.Message));
            Assert.IsType<SelectStatement>(((TSqlScript)script).Batches.Single().Statements.Single());
            Conditions conditions = new Conditions();
            script.Accept(conditions);
            return conditions;
        }

        [Fact]
        public void Plain_text_wants_each_word_in_an_indexed_zone_or_the_whole_text_in_another_zone()
        {
            Criterion cote = Titre();
            cote.SearchedZoneName = "sdDptCote";
            // The text has outer and doubled spaces, and the expected words come out trimmed. The
            // whole-text pattern keeps a single inner space.
            string statement = SqlQueryGeneration.GetSearchStatement("sdDpt", "sdDptCote", "sdDptTitre", " chat  l'ami ",
                new List<Criterion> { Titre(), Nom() }, new List<Criterion> { cote }, null, null, null);

            Conditions conditions = Parse(statement);
            Assert.StartsWith("select sdDptID as id, sdDptCote as cote, sdDptTitre as titre from sdDpt where", statement);
            // Each word is tried against Titre and then Nom, and the whole text against the cote
            // zone last: 2 words × 2 zones + 1 = 5 patterns. The apostrophe in l'ami survives
            // parsing, so it was quoted correctly.
            Assert.Equal(new[] { "%chat%", "%chat%", "%l'ami%", "%l'ami%", "%chat l'ami%" }, conditions.Likes);
            Assert.Contains("((sdDptTitre like N'%chat%' or sdDptID in (select xdRspIDsdDpt from xdRsp where xdRspIDspNom in (select spNomID from spNom where spNomNomFamille + ', ' + spNomPrenoms like N'%chat%'))) and (", statement);
            // The first sdDpt is the main FROM. Each word then adds its own xdRsp and spNom
            // subquery.
            Assert.Equal(new[] { "sdDpt", "xdRsp", "spNom", "xdRsp", "spNom" }, conditions.Tables);
        }

        [Fact]
        public void Plain_text_in_a_number_or_date_zone_is_sought_by_like()
        {
            Criterion number = Titre();
            number.SearchedZoneName = "sdDptIDpdSpr";
            number.SearchedZoneDbType = "int";
            Criterion date = Titre();
            date.SearchedZoneName = "sdDptDtCreation";
            date.SearchedZoneDbType = "datetime";
            // The same text is matched by LIKE in both zones. The int column is used as is, and
            // the datetime is converted with style 103 to an nvarchar(10) day/month/year string.
            string statement = SqlQueryGeneration.GetSearchStatement("sdDpt", "sdDptCote", "sdDptTitre", "2026",
                new List<Criterion>(), new List<Criterion> { number, date }, null, null, null);
            Assert.Equal(new[] { "%2026%", "%2026%" }, Parse(statement).Likes);
            Assert.Contains("where (sdDptIDpdSpr like N'%2026%' or convert(nvarchar(10), sdDptDtCreation, 103) like N'%2026%')", statement);
        }

        [Theory]
        [InlineData(true, "cha%t%", "Dupont%")]
        [InlineData(false, "cha%t", "Dupont")]
        public void Advanced_rows_join_left_to_right_and_compare_dates_without_like(bool ending, string titrePattern, string nomPattern)
        {
            Group first = new Group { Titre("cha*t"), Nom("Dupont") };
            // "et" joins the second criterion to the first with AND inside the group. "sauf" on
            // the second group becomes "and not".
            first[1].PrecedingOperator = "et";
            Criterion date = Titre("10/12/2026");
            date.SearchedZoneName = "sdDptDtCreation";
            date.SearchedZoneDbType = "datetime";
            Group second = new Group { date };
            second.PrecedingOperator = "sauf";
            foreach (Criterion criterion in first.Concat(second))
            {
                criterion.EndingGenericCharacter = ending;
            }

            // The date criterion uses cast-to-date equality with convert style 103 instead of
            // LIKE. That gives two patterns, one comparison and one NOT.
            string statement = SqlQueryGeneration.GetSearchStatement("sdDpt", "sdDptCote", "sdDptTitre", null, null, null, new List<Group> { first, second }, null, null);

            Conditions conditions = Parse(statement);
            Assert.Equal(new[] { titrePattern, nomPattern }, conditions.Likes);
            Assert.Equal(1, conditions.Nots);
            Assert.Equal(1, conditions.Comparisons);
            // Criteria of a group are nested in parentheses inside the group's parentheses, and
            // groups are joined left to right.
            Assert.Contains("where (((sdDptTitre like N'" + titrePattern + "' and sdDptID in (select xdRspIDsdDpt from xdRsp where xdRspIDspNom in (select spNomID from spNom where",
                statement);
            Assert.Contains(") and not cast(sdDptDtCreation as date) = convert(date, '10/12/2026', 103))) order by sdDptCote", statement);
        }

        [Fact]
        public void A_criterion_on_xdCle_keeps_to_the_entries_of_its_list()
        {
            // Because the cross table is xdCle, the subquery also requires xdCleRefTable to equal
            // the reference table. This keeps the match to entries of the sdCle list.
            Criterion cle = new Criterion { SearchedZoneName = "sdCleNom", SearchedZoneDbType = "nvarchar", SearchedZoneReferenceTable = "sdCle", SearchedZoneSubTable = "",
                SearchedZoneCrossTable = "xdCle", SearchedZoneCrossZone = "xdCleIDrefTable", SearchedZoneCrossID = "xdCleIDsdDpt", SearchedText = "Liège" };
            string statement = SqlQueryGeneration.GetSearchStatement("sdDpt", "sdDptCote", "sdDptTitre", null, null, null, new List<Group> { new Group { cle } }, null, null);
            Parse(statement);
            Assert.Contains("where (sdDptID in (select xdCleIDsdDpt from xdCle where xdCleIDrefTable in (select sdCleID from sdCle where sdCleNom like N'Liège') "
                + "and xdCleRefTable='sdCle'))", statement);
        }

        [Fact]
        public void Fonds_numerisation_raw_query_and_filter_restrict_the_ids()
        {
            Group group = new Group { Titre("x") };
            // WithNum keeps ids that appear in xdNum. FondsCote, with its apostrophe doubled, and
            // FondsId go to dbo.GetAllIsadgDescendants. The filter string becomes a VALUES table
            // of ids.
            group.WithNum = true;
            group.FondsCote = "l'ARC";
            group.FondsId = "12";
            string statement = SqlQueryGeneration.GetSearchStatement("sdDpt", "sdDptCote", "sdDptTitre", null, null, null, new List<Group> { group }, null, "(1),(2)");
            Parse(statement);
            Assert.Contains("(sdDptID in (select xdNumIDsdDpt from xdNum)) and (sdDptID in (select id from dbo.GetAllIsadgDescendants(N'l''ARC', 12))) and "
                + "(sdDptID in (select id from (values (1),(2)) as filtre(id)))", statement);

            // An empty current list filters everything out; a database without cote shows an empty one.
            statement = SqlQueryGeneration.GetSearchStatement("stGen", "", "stGenTitre", null, null, null, null, "select stGenID from stGen where stGenID in (3,4)", "");
            Parse(statement);
            Assert.Equal("select stGenID as id, '' as cote, stGenTitre as titre from stGen where (stGenID in (select stGenID from stGen where stGenID in (3,4))) and (1=0) order by stGenTitre", statement);
        }
    }
}
