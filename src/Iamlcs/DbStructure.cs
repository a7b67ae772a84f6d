/*
 * Reads the "AlphaII" configuration base to describe its databases and tables for display.
 * GetTablesInfo runs three queries on one SQL object, replacing CommandText between reads, then
 * hands the results to an overload that needs no database. That overload merges the tables named
 * by dbTable and by zone rows into one case-insensitive dictionary of DBInfo, each entry holding
 * its columns from INFORMATION_SCHEMA and the initials of the bases that use it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Iamlcs
{
    public static class DbStructure
    {
        /// <summary>Les bases (dbDBase), précédées d'une ligne aux initiales vides : toutes les bases.</summary>
        public static DataTable GetDatabasesInfo()
        {
            SQL sql = new SQL("AlphaII");
            // The literal row has ID 0, so ordering by dbDBaseID puts it ahead of every base with
            // a positive ID; union also drops duplicate rows.
            sql.CommandText = @"select 'Toutes les bases' as dbDBaseNom, '' as dbDBaseInitiale, 0 as dbDBaseID
                union select dbDBaseNom, dbDBaseInitiale, dbDBaseID from dbDBase order by dbDBaseID";
            return sql.GetDataTable();
        }

        public static Dictionary<string, DBInfo> GetTablesInfo()
        {
            SQL sql = new SQL("AlphaII");
            sql.CommandText = "select dbTableName, dbDBaseInitiale from dbTable left join dbDBase on dbTableDb=dbDBaseID";
            DataTable tables = sql.GetDataTable();
            // Left joins keep zones whose table, field or base is missing; these come through as
            // empty strings, which Use skips or ignores.
            sql.CommandText = @"select dbTableName, dbZoneTableName, dbDBaseInitiale from dbZone
                left join dbTable on dbZoneIDdbTable=dbTableID
                left join dbField on dbZoneIDdbField=dbFieldID
                left join dbDBase on dbFieldDb=dbDBaseID";
            DataTable zones = sql.GetDataTable();
            sql.CommandText = "select TABLE_NAME, COLUMN_NAME from INFORMATION_SCHEMA.COLUMNS order by TABLE_NAME, ORDINAL_POSITION";
            return GetTablesInfo(tables, zones, sql.GetDataTable());
        }

        /// <summary>Une DBInfo par table de dbTable (dbTableName, dbDBaseInitiale de sa base) et par table de liste des zones
        /// (zones : dbTableName, dbZoneTableName, dbDBaseInitiale de la base du champ), avec ses colonnes (TABLE_NAME, COLUMN_NAME).</summary>
        public static Dictionary<string, DBInfo> GetTablesInfo(DataTable tables, DataTable zones, DataTable columns)
        {
            // A lookup returns an empty sequence for a table that INFORMATION_SCHEMA doesn't list,
            // so such a table gets an empty Columns list rather than an error.
            ILookup<string, string> columnsByTable = columns.AsEnumerable()
                .ToLookup(c => c["TABLE_NAME"].ToString(), c => c["COLUMN_NAME"].ToString(), StringComparer.OrdinalIgnoreCase);
            Dictionary<string, DBInfo> infos = new Dictionary<string, DBInfo>(StringComparer.OrdinalIgnoreCase);
            foreach (DataRow table in tables.Rows)
            {
                Use(infos, columnsByTable, table["dbTableName"].ToString(), table["dbDBaseInitiale"].ToString());
            }
            // A zone adds both its own table and its list table, and each is credited to the base
            // of the zone's field.
            foreach (DataRow zone in zones.Rows)
            {
                Use(infos, columnsByTable, zone["dbTableName"].ToString(), zone["dbDBaseInitiale"].ToString());
                Use(infos, columnsByTable, zone["dbZoneTableName"].ToString(), zone["dbDBaseInitiale"].ToString());
            }
            return infos;
        }

        private static void Use(Dictionary<string, DBInfo> infos, ILookup<string, string> columnsByTable, string tableName, string initials)
        {
            if (tableName.Length == 0)
            {
                return;
            }
            // The first mention creates the entry and fixes its column list; later mentions of the
            // same name, in any letter case, only add initials.
            if (!infos.TryGetValue(tableName, out DBInfo info))
            {
                info = new DBInfo() { Name = tableName, Columns = columnsByTable[tableName].ToList() };
                infos.Add(tableName, info);
            }
            // Initials stay unique and in first-seen order; an empty value, from a base the joins
            // did not find, adds nothing.
            if (initials.Length > 0 && !info.UsedFor.Contains(initials))
            {
                info.UsedFor.Add(initials);
            }
        }
    }

    /// <summary>Une table, telle que l'arbre de formDBStruct l'affiche (par ToString : le XAML ne lie aucun membre).</summary>
    public class DBInfo
    {
        public string Name;
        public List<string> Columns = new List<string>();
        public List<string> UsedFor = new List<string>(); // initiales des bases dont les zones utilisent la table

        public override string ToString()
        {
            return Name + " (" + string.Join(", ", UsedFor) + ") : " + string.Join(", ", Columns);
        }
    }
}
