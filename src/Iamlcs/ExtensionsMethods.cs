/*
 * Helpers used across the application: a WPF visibility conversion, a documents subfolder, the
 * configured web server name, French long dates, AES encryption of a string, and two readers of
 * the "AlphaII" base. GetPlainTextNewsletter dates each news with GetFullTextDate, and
 * GetDataSetOfNonEditableDataTables loads the choice lists behind a set of zones into one DataSet
 * keyed by table name.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows;

namespace Iamlcs
{
    public static class ExtensionsMethods
    {
        public enum SituationDate { Normal }

        /// <summary>Poste du développeur : la newsletter y montre l'instruction au lieu de l'envoyer.</summary>
        public static string DevMachineName = "AMLDEV";

        /// <summary>
        /// Collapsed rather than Hidden, so a hidden element also gives up its layout space.
        /// </summary>
        public static Visibility ToVisibility(this bool visible)
        {
            return visible ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>Dossier du poste sous les documents de l'utilisateur ("Archives", "Fonds"), créé s'il manque.</summary>
        public static string StationSpecialsFolders(string name)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), name);
            // CreateDirectory does nothing when the folder already exists, so every call can run
            // it.
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string GetWebServerName()
        {
            // Trailing slashes are removed, so appending "/page" yields a single slash.
            return torriVan.Properties.Settings.Default.webServerName.TrimEnd('/');
        }

        /// <summary>Texte brut d'une newsletter : son édito puis ses actualités.</summary>
        public static string GetPlainTextNewsletter(string nwLtrID)
        {
            SQL sql = new SQL("AlphaII", false);
            sql.CommandText = "select nwLtrEdito from nwLtr where nwLtrID=" + nwLtrID;
            StringBuilder text = new StringBuilder();
            // Each edito is followed by a blank line; with no newsletter row, the text begins
            // directly with the news.
            foreach (DataRow row in sql.GetDataTable().Rows)
            {
                text.AppendLine(row["nwLtrEdito"].ToString()).AppendLine();
            }
            // Newest news first; acTusID breaks ties between news of the same day.
            sql.CommandText = "select acTusTitre,acTusBref,acTusAnnee,acTusMois,acTusJour from acTus where ActusIDnwLtrToSend=" + nwLtrID
                + " order by acTusAnnee desc,acTusMois desc,acTusJour desc,acTusID desc";
            foreach (DataRow row in sql.GetDataTable().Rows)
            {
                // Each news gives four lines: its French date, title, brief, and a blank line.
                text.AppendLine(row["acTusJour"].ToString().GetFullTextDate(row["acTusMois"].ToString(), row["acTusAnnee"].ToString(), SituationDate.Normal));
                text.AppendLine(row["acTusTitre"].ToString());
                text.AppendLine(row["acTusBref"].ToString()).AppendLine();
            }
            return text.ToString();
        }

        /// <summary>Une table par dbZoneTableName des zones données : les listes de choix des zones non éditables,
        /// avec une colonne Visuel "nom, nom2" où dbZoneName2 est renseigné.</summary>
        public static DataSet GetDataSetOfNonEditableDataTables(DataRow[] zones)
        {
            DataSet ds = new DataSet();
            SQL sql = new SQL("AlphaII");
            foreach (DataRow zone in zones)
            {
                string tableName = zone["dbZoneTableName"].ToString();
                // A list shared by several zones is loaded once, so its Visuel column depends only
                // on the first zone that names it.
                if (tableName.Length == 0 || ds.Tables.Contains(tableName))
                {
                    continue;
                }
                sql.CommandText = "select * from " + tableName;
                DataTable table = sql.GetDataTable();
                table.TableName = tableName;
                string name = zone["dbZoneName"].ToString();
                string name2 = zone["dbZoneName2"].ToString();
                if (name2.Length > 0 && table.Columns.Contains(name) && table.Columns.Contains(name2))
                {
                    // Visuel is an expression column computed by the DataTable itself: values "A"
                    // and "B" give "A, B". It is added only when both zone columns exist.
                    table.Columns.Add("Visuel", typeof(string), "Convert(" + name + ", 'System.String') + ', ' + Convert(" + name2 + ", 'System.String')");
                }
                ds.Tables.Add(table);
            }
            return ds;
        }

        /// <summary>Date en toutes lettres, à la française : "10 décembre 2026".</summary>
        public static string GetFullTextDate(this string day, string month, string year, SituationDate situation)
        {
            CultureInfo french = new CultureInfo("fr-FR");
            // Day and month must be numeric strings, or Convert throws, and the month runs from 1
            // to 12. The year is appended as given, so day "1" and month "3" give "1er mars "
            // followed by the year.
            int dayNumber = Convert.ToInt32(day);
            return (dayNumber == 1 ? "1er" : dayNumber.ToString()) + " " + french.DateTimeFormat.GetMonthName(Convert.ToInt32(month)) + " " + year;
        }

        /// <summary>Chiffrement symétrique (AES, clé et vecteur tirés de la clé donnée) ; le résultat est en base 64.</summary>
        public static string Encrypt(this string text, string key)
        {
            using (Aes aes = Aes.Create())
            using (SHA256 sha = SHA256.Create())
            using (MD5 md5 = MD5.Create())
            {
                // SHA-256 yields 32 bytes, hence a 256-bit AES key, and MD5 yields the 16 bytes of
                // an AES block for the IV. Decrypting needs the same key text hashed the same way.
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
                aes.IV = md5.ComputeHash(Encoding.UTF8.GetBytes(key));
                byte[] plain = Encoding.UTF8.GetBytes(text);
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
                }
            }
        }
    }
}
