using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Iamlcs
{
    /// <summary>
    /// Une fiche d'une base : dans ds, une table par table que ses zones (dbZone) désignent, nommée comme elle :
    /// la table centrale (dbTableFinalField=1) par son id (&lt;table&gt;ID), les tables croisées par leur lien vers elle
    /// (dbTableIDField, à défaut &lt;table&gt;ID&lt;table centrale&gt;), les sous-tables (dbTableIsSubTableOF) par leur lien
    /// vers les lignes de leur table croisée. Chaque table a ses propres colonnes et, jointes, les colonnes affichées
    /// (dbZoneName, dbZoneName2) des listes de référence de ses zones. Sérialisable : les fichiers .daf (BinaryFormatter, lus avec DbRecordBinder).
    /// </summary>
    [Serializable]
    public class DbRecord
    {
        public DataSet ds = new DataSet();
        public string RecordID;

        /// <summary>Zones des champs d'une base, avec les sous-zones (dbZoneIsSubZoneOfRefTable) rattachées au champ de la zone
        /// de leur liste parente, comme formEncodage2 ; dbZoneRefDb : la base dont la liste est la table centrale (0 : aucune).</summary>
        internal static string ZonesQuery(string dbID)
        {
            // A sub-zone (non-empty dbZoneIsSubZoneOfRefTable) joins as b the non-excluded plain
            // zone whose list is its parent list, and takes that zone's field and table. A plain
            // zone joins itself. dbCentralTable is the base's table with dbTableFinalField=1.
            return @"select b.dbZoneIDdbField, dbFieldName, dbFieldNamePublic, dbFieldDCGroup, dbFieldPosition, a.dbZoneID, a.dbZoneOrderIndbField,
                a.dbZoneName, a.dbZoneName2, a.dbZoneLabel, a.dbZoneTableName, a.dbZoneCrossName, a.dbZoneIsSubZoneOfRefTable,
                a.dbZoneBoolIsEditable, a.dbZoneIsCheckBox, a.dbZoneBoolIsPlainText, t.dbTableName, t.dbTableIDField,
                isnull(p.dbTableName, '') as dbTableParent, isnull(r.dbTableDb, 0) as dbZoneRefDb,
                (select top(1) c.dbTableName from dbTable as c where c.dbTableDb=dbFieldDb and c.dbTableFinalField=1) as dbCentralTable
                from dbZone as a
                inner join dbZone as b on (b.dbZoneID=a.dbZoneID and LEN(a.dbZoneIsSubZoneOfRefTable)=0)
                or (a.dbZoneIsSubZoneOfRefTable=b.dbZoneTableName and LEN(a.dbZoneIsSubZoneOfRefTable)>0 and LEN(b.dbZoneIsSubZoneOfRefTable)=0 and b.dbZoneIsExcluded=0)
                inner join dbField on b.dbZoneIDdbField=dbFieldID
                inner join dbTable as t on b.dbZoneIDdbTable=t.dbTableID
                left join dbTable as p on t.dbTableIsSubTableOF=p.dbTableID
                left join dbTable as r on a.dbZoneTableName=r.dbTableName and r.dbTableFinalField=1
                where a.dbZoneIsExcluded=0 and dbFieldDb=" + dbID;
        }

        /// <summary>
        /// The central table's zones come first, so its DataTable is the first one added to ds.
        /// Within a field, plain zones sort before sub-zones because an empty string has length 0.
        /// </summary>
        internal const string ZonesOrder = " order by t.dbTableFinalField desc, dbFieldPosition, LEN(a.dbZoneIsSubZoneOfRefTable), a.dbZoneOrderIndbField";

        /// <summary>
        /// cote : non lue (tous les appelants passent null ; l'id trouve la fiche, sa cote se lit dans ds).
        /// isNewRecord vrai : la fiche n'est pas en base, rien n'est lu et ds reste vide pour l'appelant ;
        /// faux : ds est chargé, ses tables vides mais avec leurs colonnes si l'id n'existe pas encore.
        /// login et nonEditableTables ne servent pas au chargement.
        /// </summary>
        public DbRecord(string id, string cote, string dbID, int login, DataSet nonEditableTables, DataRow[] fields, bool isNewRecord)
        {
            RecordID = id;
            // Returns before any connection is made, so ds has no tables at all.
            if (isNewRecord)
            {
                return;
            }
            // showErrors is false, so a failed query throws out of the constructor instead of
            // showing a message.
            SQL sql = new SQL("AlphaII", false);
            sql.CommandText = ZonesQuery(dbID);
            if (fields != null)
            {
                // The leading 0 keeps the in-list well formed when fields is empty. For example,
                // fields 12 and 15 give "in (0,12,15)".
                sql.CommandText += " and dbFieldID in (0" + string.Concat(fields.Select(f => "," + f["dbFieldID"])) + ")";
            }
            sql.CommandText += ZonesOrder;
            DataTable zones = sql.GetDataTable();
            // Distinct gives one select per table, which matters because ds.Tables.Add throws on a
            // second table with the same name.
            foreach (string table in zones.AsEnumerable().Select(z => z["dbTableName"].ToString()).Distinct().ToList())
            {
                sql.CommandText = TableQuery(zones, table, id);
                DataTable rows = sql.GetDataTable();
                // Fill names every table "Table", so it must be renamed before Add, or the second
                // Add would clash.
                rows.TableName = table;
                ds.Tables.Add(rows);
            }
        }

        /// <summary>La colonne d'une table de la fiche qui la relie à sa ligne parente (fiche ou, pour une sous-table, table croisée).</summary>
        public static string LinkColumn(DataTable zones, string table)
        {
            // First throws when the table has no zone row. All zone rows of one table carry the
            // same dbTableIDField and dbCentralTable.
            DataRow zone = zones.AsEnumerable().First(z => z["dbTableName"].ToString() == table);
            // For example, table xdCle with central table sdDpt and no dbTableIDField gives
            // "xdCleIDsdDpt".
            return zone["dbTableIDField"].ToString().Length > 0 ? zone["dbTableIDField"].ToString() : table + "ID" + zone["dbCentralTable"];
        }

        /// <summary>
        /// Le select d'une table de la fiche id : ses colonnes, plus celles des listes de ses zones, jointes par la colonne de la zone
        /// (dbZoneCrossName, à défaut &lt;table&gt;ID&lt;liste&gt;) ; une colonne ...IDrefTable désigne, ligne par ligne, la liste que
        /// nomme &lt;table&gt;RefTable (xdCle : sdCle ou spNom). Les sous-zones passent par leur liste parente (&lt;parente&gt;ID&lt;liste&gt;).
        /// </summary>
        public static string TableQuery(DataTable zones, string table, string id)
        {
            // Plain zones are sorted before sub-zones so a parent list already has its alias when
            // its sub-zone is reached. OrderBy is stable, so ZonesOrder is kept within each group.
            DataRow[] tableZones = zones.AsEnumerable().Where(z => z["dbTableName"].ToString() == table && z["dbZoneTableName"].ToString().Length > 0)
                .OrderBy(z => z["dbZoneIsSubZoneOfRefTable"].ToString().Length).ToArray();
            List<string> columns = new List<string> { table + ".*" };
            Dictionary<string, string> aliases = new Dictionary<string, string>();
            string joins = "";
            foreach (DataRow zone in tableZones)
            {
                string list = zone["dbZoneTableName"].ToString();
                string parentList = zone["dbZoneIsSubZoneOfRefTable"].ToString();
                // Each list is joined only once. A sub-zone whose parent list has no alias in this
                // table gets no join, and its names are then skipped below.
                if (!aliases.ContainsKey(list) && (parentList.Length == 0 || aliases.ContainsKey(parentList)))
                {
                    // Aliases are r0, r1, ... in join order.
                    string alias = "r" + aliases.Count;
                    if (parentList.Length == 0)
                    {
                        string cross = CrossColumn(zone);
                        // For example, table xdCle, list spNom and no cross name give "left join
                        // spNom as r0 on xdCle.xdCleIDspNom=r0.spNomID".
                        joins += " left join " + list + " as " + alias + " on " + table + "." + cross + "=" + alias + "." + list + "ID";
                        if (cross.EndsWith("IDrefTable", StringComparison.OrdinalIgnoreCase))
                        {
                            // An ...IDrefTable column holds ids of several lists. The RefTable
                            // test keeps only rows of this list, and the left join leaves this
                            // alias null on the other rows.
                            joins += " and " + table + "." + table + "RefTable='" + list + "'";
                        }
                    }
                    else
                    {
                        // A sub-list hangs on its parent list's row through <parent>ID<list>, for
                        // example r0.spNomIDspLieu.
                        joins += " left join " + list + " as " + alias + " on " + aliases[parentList] + "." + parentList + "ID" + list + "=" + alias + "." + list + "ID";
                    }
                    aliases.Add(list, alias);
                }
                foreach (string name in new[] { zone["dbZoneName"].ToString(), zone["dbZoneName2"].ToString() })
                {
                    // When two zones show the same column of the same list, it is selected only
                    // once.
                    if (name.Length > 0 && aliases.ContainsKey(list) && !columns.Contains(aliases[list] + "." + name))
                    {
                        columns.Add(aliases[list] + "." + name);
                    }
                }
            }
            DataRow first = zones.AsEnumerable().First(z => z["dbTableName"].ToString() == table);
            string central = first["dbCentralTable"].ToString();
            string parent = first["dbTableParent"].ToString();
            string where;
            if (table == central)
            {
                where = table + "." + table + "ID=" + id;
            }
            else if (parent.Length == 0)
            {
                where = table + "." + LinkColumn(zones, table) + "=" + id;
            }
            else
            {
                // When the parent table has no zone in this record (for example, when fields
                // restricts the zones), the default link <parent>ID<central> is used.
                string parentLink = zones.AsEnumerable().Any(z => z["dbTableName"].ToString() == parent) ? LinkColumn(zones, parent) : parent + "ID" + central;
                where = table + "." + LinkColumn(zones, table) + " in (select " + parent + "ID from " + parent + " where " + parentLink + "=" + id + ")";
            }
            return "select " + string.Join(", ", columns) + " from " + table + joins + " where " + where;
        }

        /// <summary>La colonne de la table de la fiche qui désigne la ligne de la liste de la zone.</summary>
        public static string CrossColumn(DataRow zone)
        {
            return zone["dbZoneCrossName"].ToString().Length > 0 ? zone["dbZoneCrossName"].ToString() : zone["dbTableName"].ToString() + "ID" + zone["dbZoneTableName"];
        }

        /// <summary>Enregistre la fiche (ses lignes et leurs modifications non envoyées) dans un fichier .daf.</summary>
        public void Save(string fileName)
        {
            // File.Create overwrites an existing file.
            using (Stream stream = File.Create(fileName))
            {
                new BinaryFormatter().Serialize(stream, this);
            }
        }
    }

    /// <summary>Les seuls types d'un fichier .daf : la fiche et son DataSet (Mono y joint une Version). Un autre type est refusé à la lecture.</summary>
    public class DbRecordBinder : SerializationBinder
    {
        /// <summary>
        /// DataSet's serialized data carries values of the SerializationFormat and
        /// SchemaSerializationMode enums, so those types must be accepted too.
        /// </summary>
        private static readonly Type[] Types = { typeof(DbRecord), typeof(DataSet), typeof(SerializationFormat), typeof(SchemaSerializationMode), typeof(Version) };

        public override Type BindToType(string assemblyName, string typeName)
        {
            // Only the simple assembly name is compared, so the version, culture and key written
            // in the file do not matter.
            Type type = Types.FirstOrDefault(t => t.FullName == typeName && t.Assembly.GetName().Name == new AssemblyName(assemblyName).Name);
            if (type == null)
            {
                // The exception stops reading the whole file, not just this type.
                throw new SerializationException("Type refusé dans un fichier .daf : " + typeName);
            }
            return type;
        }
    }
}
