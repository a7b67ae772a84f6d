using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Iamlcs
{
    /// <summary>
    /// Instructions T-SQL des recherches de formEncodage2 : elles rendent id, cote et titre des fiches de la table
    /// centrale (dbTableFinalField=1), dont l'id est la colonne &lt;table&gt;ID (sdDptID, stGenID...).
    /// </summary>
    public class SqlQueryGeneration
    {
        /// <summary>
        /// These are INFORMATION_SCHEMA DATA_TYPE names. Any other type is searched as text.
        /// </summary>
        private static readonly string[] NumberTypes = { "int", "bigint", "smallint", "tinyint", "bit", "decimal", "numeric", "float", "real", "money" };
        private static readonly string[] DateTypes = { "date", "datetime", "datetime2", "smalldatetime" };

        /// <summary>Opérateurs des listes de la recherche avancée : + ajoute un critère, - en retire un, les autres lient les critères.</summary>
        public static List<KeyValuePair<string, string>> operatorsList()
        {
            return new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("+", ""),
                new KeyValuePair<string, string>("-", ""),
                new KeyValuePair<string, string>("et", "and"),
                new KeyValuePair<string, string>("ou", "or"),
                new KeyValuePair<string, string>("sauf", "and not"),
            };
        }

        /// <summary>
        /// L'instruction d'une recherche : texte libre (chaque mot dans l'une des zones indexées, ou le texte entier dans
        /// l'une des autres zones), groupes de critères avancés, requête brute d'ids, filtre sur les ids de la liste
        /// actuelle ("(1),(2)"). Les parties données s'ajoutent par "and" ; aucune : toutes les fiches.
        /// </summary>
        public static string GetSearchStatement(string centralTable, string coteColumn, string titleExpression, string plainText,
            List<SearchCriterionAdvanced> indexedZones, List<SearchCriterionAdvanced> otherZones,
            List<SearchCriterionAdvancedGroup> criteriaGroups, string rawQuery, string queryFilter)
        {
            string id = centralTable + "ID";
            List<string> conditions = new List<string>();
            if (plainText != null && plainText.Trim().Length > 0)
            {
                string[] words = plainText.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                // Each other zone is matched against the whole text, rejoined with single spaces.
                // For example, "ab  cd" gives like N'%ab cd%'.
                List<string> alternatives = otherZones.Select(z => Condition(z, centralTable, "*" + string.Join(" ", words), true)).ToList();
                if (indexedZones.Count > 0)
                {
                    // Each word must appear in at least one indexed zone, for example ((w1 in z1
                    // or z2) and (w2 in z1 or z2)). This group is inserted first among the
                    // alternatives.
                    alternatives.Insert(0, "(" + string.Join(" and ", words.Select(word => "(" + string.Join(" or ", indexedZones.Select(z => Condition(z, centralTable, "*" + word, true))) + ")")) + ")");
                }
                conditions.Add(string.Join(" or ", alternatives));
            }
            if (criteriaGroups != null && criteriaGroups.Count > 0)
            {
                string all = "";
                foreach (SearchCriterionAdvancedGroup group in criteriaGroups)
                {
                    string groupCondition = "";
                    foreach (SearchCriterionAdvanced criterion in group)
                    {
                        // The first criterion's operator is never used, because Join returns right
                        // when left is empty.
                        groupCondition = Join(groupCondition, criterion.PrecedingOperator, Condition(criterion, centralTable, criterion.SearchedText, criterion.EndingGenericCharacter));
                    }
                    all = Join(all, group.PrecedingOperator, groupCondition);
                }
                conditions.Add(all);
                // « Avec numérisation » : la fiche a au moins une ligne de numérisation (table xdNum).
                if (criteriaGroups[0].WithNum)
                {
                    conditions.Add(id + " in (select xdNumID" + centralTable + " from xdNum)");
                }
                if (criteriaGroups[0].FondsId != null)
                {
                    // Convert.ToInt32 throws FormatException on a non-numeric FondsId.
                    conditions.Add(id + " in (select id from dbo.GetAllIsadgDescendants(N'" + (criteriaGroups[0].FondsCote ?? "").Replace("'", "''") + "', "
                        + Convert.ToInt32(criteriaGroups[0].FondsId) + "))");
                }
            }
            if (rawQuery != null)
            {
                conditions.Add(id + " in (" + rawQuery + ")");
            }
            if (queryFilter != null)
            {
                // An empty filter means an empty current list and gives no rows, not all of them.
                // For example, "(1),(2)" gives values (1),(2) as filtre(id).
                conditions.Add(queryFilter.Length > 0 ? id + " in (select id from (values " + queryFilter + ") as filtre(id))" : "1=0");
            }
            // Without a cote column, cote is '' and rows sort by title.
            return "select " + id + " as id, " + (coteColumn.Length > 0 ? coteColumn : "''") + " as cote, " + titleExpression + " as titre from " + centralTable
                + " where " + (conditions.Count > 0 ? string.Join(" and ", conditions.Select(c => "(" + c + ")")) : "1=1")
                + " order by " + (coteColumn.Length > 0 ? coteColumn : titleExpression);
        }

        /// <summary>Les conditions s'enchaînent de gauche à droite : ((a ou b) sauf c).</summary>
        private static string Join(string left, string operatorKey, string right)
        {
            if (left.Length == 0)
            {
                return right;
            }
            // For an unknown key, FirstOrDefault returns a pair with a null Value. Both that case
            // and the empty values of + and - fall back to "and".
            string sqlOperator = operatorsList().FirstOrDefault(o => o.Key == operatorKey).Value;
            // For example, a ou b sauf c gives "((a or b) and not c)".
            return "(" + left + " " + (string.IsNullOrEmpty(sqlOperator) ? "and" : sqlOperator) + " " + right + ")";
        }

        /// <summary>
        /// Condition sur l'id de la fiche centrale : la zone est une colonne de la table centrale ou d'une table croisée
        /// (SearchedZoneCrossID y désigne la fiche), éventuellement par une liste de référence (SearchedZoneCrossZone y pointe)
        /// et une sous-liste (&lt;référence&gt;ID&lt;sous-liste&gt;). Une table croisée sous une autre (CrossTableForSubsetTable)
        /// désigne par SearchedZoneCrossID la ligne de celle-ci, qui désigne la fiche par &lt;parent&gt;ID&lt;table centrale&gt;.
        /// Nombres et dates se comparent par =, les textes par like (* et l'astérisque final : %) ; avec un * (le texte libre
        /// en met un en tête), nombres et dates aussi, par like, les dates lues en jj/mm/aaaa.
        /// </summary>
        private static string Condition(SearchCriterionAdvanced c, string centralTable, string text, bool endingGenericCharacter)
        {
            // Two names are searched as one text, "name1, name2".
            string column = c.SearchedZoneName + (string.IsNullOrEmpty(c.SearchedZoneName2) ? "" : " + ', ' + " + c.SearchedZoneName2);
            string value = (text ?? "").Replace("'", "''");
            string condition;
            if (NumberTypes.Contains(c.SearchedZoneDbType) && !value.Contains("*"))
            {
                condition = column + " = '" + value + "'";
            }
            else if (DateTypes.Contains(c.SearchedZoneDbType) && !value.Contains("*"))
            {
                // Style 103 reads dd/mm/yyyy. Casting to date drops the time, so any time on that
                // day matches.
                condition = "cast(" + column + " as date) = convert(date, '" + value + "', 103)";
            }
            else
            {
                condition = (DateTypes.Contains(c.SearchedZoneDbType) ? "convert(nvarchar(10), " + column + ", 103)" : column) + " like N'" + value.Replace("[", "[[]").Replace("*", "%") + (endingGenericCharacter ? "%" : "") + "'";
            }
            if (!string.IsNullOrEmpty(c.SearchedZoneSubTable))
            {
                // Conditions are wrapped from the inside out: sub-list, then reference list, then
                // cross table, then parent table.
                condition = c.SearchedZoneReferenceTable + "ID" + c.SearchedZoneSubTable + " in (select " + c.SearchedZoneSubTable + "ID from " + c.SearchedZoneSubTable + " where " + condition + ")";
            }
            if (!string.IsNullOrEmpty(c.SearchedZoneReferenceTable))
            {
                condition = c.SearchedZoneCrossZone + " in (select " + c.SearchedZoneReferenceTable + "ID from " + c.SearchedZoneReferenceTable + " where " + condition + ")";
                // xdCleIDrefTable désigne une ligne de la liste que nomme xdCleRefTable (comme DbRecord.TableQuery).
                if (c.SearchedZoneCrossZone.EndsWith("IDrefTable", StringComparison.OrdinalIgnoreCase))
                {
                    condition += " and " + c.SearchedZoneCrossTable + "RefTable='" + c.SearchedZoneReferenceTable + "'";
                }
            }
            if (c.SearchedZoneCrossTable == centralTable)
            {
                return condition;
            }
            string rows = "select " + c.SearchedZoneCrossID + " from " + c.SearchedZoneCrossTable + " where " + condition;
            string parent = c.SearchedZoneCrossTableForSubsetTable;
            if (!string.IsNullOrEmpty(parent))
            {
                // The rows of the sub-table first point to rows of their parent table, and those
                // rows point to the record through <parent>ID<central>.
                rows = "select " + parent + "ID" + centralTable + " from " + parent + " where " + parent + "ID in (" + rows + ")";
            }
            return centralTable + "ID in (" + rows + ")";
        }

        /// <summary>Les critères des zones de la recherche en texte libre (vrai : zone indexée, faux : autre zone cherchée telle quelle) ; zones null ou
        /// sans zone indexée (formEncodage2 n'en liste aucune quand toutes sont cochées) : toutes les zones indexées, plus les autres zones données.</summary>
        public static void GetPlainTextZones(string dbID, string centralTable, Dictionary<int, bool> zones,
            out List<SearchCriterionAdvanced> indexedZones, out List<SearchCriterionAdvanced> otherZones)
        {
            // With zones given, only those zones are read, plus every indexed zone of the base
            // when none of them is marked true.
            SQL sql = new SQL("AlphaII");
            // Même lecture que formEncodage2.doSearch pour un critère avancé, pour plusieurs zones.
            sql.CommandText = @"select distinct a.dbZoneID,a.dbZoneName,a.dbZoneName2,a.dbZoneNameNaked,a.dbZoneTableName,
case when len(d.dbTableName)>0 then d.dbTableName else b.dbTableName end as dbTableName,
case when len(d.dbTableIDField)>0 then d.dbTableIDField else b.dbTableIDField end as dbTableIDField,
case when len(c.dbZoneCrossName)>0 then c.dbZoneCrossName else a.dbZoneCrossName end as dbZoneCrossName, 
DATA_TYPE as dbtype, a.dbZoneIsSubZoneOfRefTable as szrt,e.dbTableName as CrossTableForSubsetTable
from INFORMATION_SCHEMA.COLUMNS
inner join dbZone as a on COLUMN_NAME=a.dbZoneName
left join dbTable as b on a.dbZoneIDdbTable=b.dbTableID 
left join dbZone as c on a.dbZoneIsSubZoneOfRefTable=c.dbZoneTableName 
and LEN(a.dbZoneIsSubZoneOfRefTable)>0
left join dbTable as d on c.dbZoneIDdbTable=d.dbTableID
LEFT join dbTable as e on b.dbTableIsSubTableOF=e.dbTableID
where TABLE_NAME not like 'opc%' and "
                + (zones == null || zones.Count == 0 ? "a.dbZoneHasWordsIndex>0 and a.dbZoneIsExcluded=0 and coalesce(d.dbTableDb, b.dbTableDb)=" + dbID
                    : "(a.dbZoneID in (" + string.Join(",", zones.Keys) + ")" + (zones.ContainsValue(true) ? ""
                        : " or a.dbZoneHasWordsIndex>0 and a.dbZoneIsExcluded=0 and coalesce(d.dbTableDb, b.dbTableDb)=" + dbID) + ")");
            indexedZones = new List<SearchCriterionAdvanced>();
            otherZones = new List<SearchCriterionAdvanced>();
            foreach (DataRow dr in sql.GetDataTable().Rows)
            {
                SearchCriterionAdvanced criterion = ZoneCriterion(dr, centralTable);
                bool isIndexed;
                // A zone is indexed when zones is null, when the zone was added by the
                // indexed-zone clause (absent from zones), or when it is marked true.
                if (zones == null || !zones.TryGetValue(Convert.ToInt32(dr["dbZoneID"]), out isIndexed) || isIndexed)
                {
                    indexedZones.Add(criterion);
                }
                else
                {
                    // An other zone is searched by dbZoneNameNaked alone.
                    criterion.SearchedZoneName = dr["dbZoneNameNaked"].ToString();
                    criterion.SearchedZoneName2 = "";
                    otherZones.Add(criterion);
                }
            }
        }

        /// <summary>Le critère d'une zone, rempli comme formEncodage2.doSearch le fait.</summary>
        private static SearchCriterionAdvanced ZoneCriterion(DataRow dr, string centralTable)
        {
            SearchCriterionAdvanced c = new SearchCriterionAdvanced();
            c.SearchedZoneID = dr["dbZoneID"].ToString();
            c.SearchedZoneDbType = dr["dbtype"].ToString();
            c.SearchedZoneName = dr["dbZoneName"].ToString();
            c.SearchedZoneName2 = dr["dbZoneName2"].ToString();
            bool isSubZone = dr["szrt"].ToString().Length > 0;
            // For a sub-zone, the reference table is the parent list and the sub-table is the
            // zone's own list.
            c.SearchedZoneReferenceTable = isSubZone ? dr["szrt"].ToString() : dr["dbZoneTableName"].ToString();
            c.SearchedZoneSubTable = isSubZone ? dr["dbZoneTableName"].ToString() : "";
            c.SearchedZoneCrossTable = dr["dbTableName"].ToString();
            c.SearchedZoneCrossTableForSubsetTable = dr["CrossTableForSubsetTable"].ToString();
            // For example, cross table xdCle and list spNom give "xdCleIDspNom".
            c.SearchedZoneCrossZone = dr["dbZoneCrossName"].ToString().Length > 0 ? dr["dbZoneCrossName"].ToString() : c.SearchedZoneCrossTable + "ID" + c.SearchedZoneReferenceTable;
            // For example, cross table xdCle and central table sdDpt give "xdCleIDsdDpt".
            c.SearchedZoneCrossID = dr["dbTableIDField"].ToString().Length > 0 ? dr["dbTableIDField"].ToString() : c.SearchedZoneCrossTable + "ID" + centralTable;
            return c;
        }

        /// <summary>
        /// Table centrale d'une base, colonne de sa cote (zone du champ « cote », vide sans cote) et expression de son titre
        /// (zones du champ « titre » de la table centrale, jointes par une espace).
        /// </summary>
        public static string GetCentralTable(string dbID, out string coteColumn, out string titleExpression)
        {
            SQL sql = new SQL("AlphaII");
            sql.CommandText = "select dbTableID, dbTableName from dbTable where dbTableDb=" + dbID + " and dbTableFinalField=1";
            // Rows[0] throws when the base has no central table.
            DataRow table = sql.GetDataTable().Rows[0];
            sql.CommandText = @"select dbFieldName, dbZoneName from dbZone inner join dbField on dbZoneIDdbField=dbFieldID
                where dbFieldDb=" + dbID + " and dbZoneIDdbTable=" + table["dbTableID"] + " and dbFieldName in ('cote','titre') order by dbZoneOrderIndbField";
            DataRow[] zones = sql.GetDataTable().Select();
            // The first cote zone by zone order is used; with none, the result is "".
            coteColumn = zones.Where(z => z["dbFieldName"].ToString() == "cote").Select(z => z["dbZoneName"].ToString()).FirstOrDefault() ?? "";
            titleExpression = TitleExpression(zones.Where(z => z["dbFieldName"].ToString() == "titre").Select(z => z["dbZoneName"].ToString()).ToList());
            return table["dbTableName"].ToString();
        }

        private static string TitleExpression(List<string> columns)
        {
            if (columns.Count < 2)
            {
                // With no zone the result is '', so the select stays valid; a single zone is used
                // as is, so null stays null.
                return columns.Count == 1 ? columns[0] : "''";
            }
            // For example, a and b give ltrim(isnull(a, '') + ' ' + isnull(b, '')); ltrim drops
            // the leading space when the first part is empty.
            return "ltrim(" + string.Join(" + ' ' + ", columns.Select(c => "isnull(" + c + ", '')")) + ")";
        }

        /// <summary>
        /// Aspasia : parmi les fiches stGen données, celle de la plus ancienne saison devient la création (stGenIDCrea=-1),
        /// les autres ses reprises (la règle de formEncodage2.ApproveCRGrp_Click).
        /// </summary>
        public static string CreationRepriseStatement(string ids)
        {
            // ids is a comma-separated list of stGen ids. The oldest season gets -1, and the
            // others get its id.
            return @"update stGen set stGenIDCrea=
                case when stGenID = (select top(1) stGenID from stGen where stGenID in (" + ids + @") order by stGenSaison) then -1 
                else (select top(1) stGenID from stGen where stGenID in (" + ids + @") order by stGenSaison) end
                from stGen 
                where stGenID in (" + ids + ")";
        }

        [Serializable]
        public class SearchCriterionAdvancedGroup : List<SearchCriterionAdvanced>
        {
            public int Row;
            public string PrecedingOperator = "";
            public bool WithNum;
            public string FondsCote;
            public string FondsId;
        }

        [Serializable]
        public class SearchCriterionAdvanced
        {
            public string SearchedZoneID;
            public string SearchedZoneDbType;
            public string SearchedZoneName;
            public string SearchedZoneName2;
            public string SearchedZoneReferenceTable;
            public string SearchedZoneSubTable;
            public string SearchedZoneCrossTable;
            public string SearchedZoneCrossTableForSubsetTable;
            public string SearchedZoneCrossZone;
            public string SearchedZoneCrossID;
            public string SearchedText;
            public bool EndingGenericCharacter;
            public string PrecedingOperator = "";
        }
    }
}
