/*
 * Parses db/AlphaII.sql with the ScriptDom T-SQL 160 parser and requires that it parses without
 * error and creates each table the program reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using Xunit;

namespace torriVan.Tests
{
    public class DatabaseScriptTests
    {
        /// <summary>
        /// Climbs up from the test binaries until a folder holds torriVan.sln. If no ancestor holds
        /// it, dir becomes null and the loop throws.
        /// </summary>
        static string ScriptPath()
        {
            DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "torriVan.sln")))
            {
                dir = dir.Parent;
            }
            return Path.Combine(dir.FullName, "db", "AlphaII.sql");
        }

        [Fact]
        public void AlphaII_script_parses_and_creates_the_tables_the_program_reads()
        {
            IList<ParseError> errors;
            TSqlScript script;
            using (StreamReader reader = new StreamReader(ScriptPath()))
            {
                // The true argument turns quoted identifiers on.
                script = (TSqlScript)new TSql160Parser(true).Parse(reader, out errors);
            }
            // Mapping errors to "line: message" strings makes a failure show where the script
            // breaks.
            Assert.Empty(errors.Select(e => e.Line + ": " + e.Message));

            // Only the base name is kept, so a schema prefix does not matter.
            List<string> tables = script.Batches.SelectMany(b => b.Statements).OfType<CreateTableStatement>()
                .Select(s => s.SchemaObjectName.BaseIdentifier.Value).ToList();
            foreach (string table in new[] { "suGen", "suQuo", "horAir", "conGes", "cgsTyp", "cgsOff", "dbDBase", "dbTable",
                "dbDCGroup", "dbField", "dbZone", "riMax", "SyncJournal", "sdDpt", "Isadg", "nwLtr", "acTus", "Indic" })
            {
                Assert.Contains(table, tables);
            }
        }
    }
}
