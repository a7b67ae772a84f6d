using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using Excel = Microsoft.Office.Interop.Excel;

namespace Iamlcs
{
    /// <summary>
    /// Un dossier de l'arborescence d'un fonds (sous ExtensionsMethods.StationSpecialsFolders("Fonds")), ses
    /// sous-dossiers et sa fiche de description Isadg.xlsx. La table Isadg lie un dossier (IsadgXpath, son chemin
    /// depuis le dossier "Fonds", qui commence par le nom du fonds) à une cote (IsadgCote).
    /// </summary>
    public class IsadgElement : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private readonly IsadgElement parent;
        private string displayMode = "Display";

        public DirectoryInfo LinkedDirectory { get; private set; }
        public ObservableCollection<IsadgElement> Children { get; } = new ObservableCollection<IsadgElement>();
        public bool IsComplete { get; private set; }

        public string Title
        {
            get { return LinkedDirectory.Name; }
        }

        public string DisplayMode
        {
            get { return displayMode; }
            set
            {
                displayMode = value;
                RaisePropertyChanged("DisplayMode");
            }
        }

        private string XlsxFile
        {
            get { return Path.Combine(LinkedDirectory.FullName, "Isadg.xlsx"); }
        }

        /// <summary>Le dossier "Fonds" : celui qui contient le dossier du fonds (l'élément racine).</summary>
        private string FondsFolder
        {
            get
            {
                IsadgElement root = this;
                while (root.parent != null)
                {
                    root = root.parent;
                }
                return root.LinkedDirectory.Parent.FullName;
            }
        }

        /// <summary>Chemin du dossier depuis le dossier "Fonds" (IsadgXpath) : nom du fonds\...\nom du dossier.</summary>
        public string Xpath
        {
            // The +1 skips the separator after the "Fonds" folder. For example, …\Fonds\F1\A gives
            // "F1\A".
            get { return LinkedDirectory.FullName.Substring(FondsFolder.Length + 1); }
        }

        public IsadgElement(string folder) : this(folder, null)
        {
        }

        private IsadgElement(string folder, IsadgElement parent)
        {
            this.parent = parent;
            LinkedDirectory = new DirectoryInfo(folder);
            // Building the tree reads the whole subtree, sorted by name, and starts Excel once for
            // every folder that has an Isadg.xlsx.
            foreach (DirectoryInfo subFolder in LinkedDirectory.GetDirectories().OrderBy(d => d.Name))
            {
                Children.Add(new IsadgElement(subFolder.FullName, this));
            }
            ReevaluateIsComplete();
        }

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>Renomme le dossier (et le nom du dossier dans sa fiche) puis les chemins des lignes Isadg du dossier et de ses sous-dossiers.</summary>
        public void Rename(string newName)
        {
            // Read before the move, because Xpath is derived from LinkedDirectory.
            string oldXpath = Xpath;
            if (RenameFolder(newName))
            {
                // Keeps the part after the old path, up to 400 characters. For example, with old
                // "F1\A" and new "F1\B", the row "F1\A\x" becomes "F1\B" + "\x".
                Execute("update Isadg set IsadgXpath='" + Xpath.Replace("'", "''") + "'+substring(IsadgXpath," + (oldXpath.Length + 1) + ",400) where " + XpathCondition(oldXpath));
            }
        }

        /// <summary>La partie disque de Rename ; faux quand le nom ne change pas.</summary>
        public bool RenameFolder(string newName)
        {
            DisplayMode = "Display";
            if (newName == Title)
            {
                return false;
            }
            // The children's DirectoryInfo objects still hold the old paths, so Relink rebuilds
            // them from the new one.
            LinkedDirectory.MoveTo(Path.Combine(LinkedDirectory.Parent.FullName, newName));
            Relink(LinkedDirectory.FullName);
            // Without a file there is nothing to update; CreateXlsxFile writes B2 when it creates
            // the file.
            if (File.Exists(XlsxFile))
            {
                WriteFolderName();
            }
            RaisePropertyChanged("Title");
            return true;
        }

        private void Relink(string folder)
        {
            LinkedDirectory = new DirectoryInfo(folder);
            foreach (IsadgElement child in Children)
            {
                child.Relink(Path.Combine(folder, child.Title));
            }
            RaisePropertyChanged("LinkedDirectory");
        }

        /// <summary>
        /// Supprime le dossier, son contenu et les lignes Isadg du dossier et de ses sous-dossiers.
        /// Rend faux pour l'élément racine (le fonds), que l'appelant retire lui-même de l'arbre ; un autre
        /// élément se retire de son parent. Un échec (dossier utilisé...) lève son exception.
        /// </summary>
        public bool Delete()
        {
            // Read before the deletion. The rows are deleted only after the disk part succeeds, so
            // a failed folder deletion leaves them in place.
            string xpath = Xpath;
            bool removed = DeleteFolder();
            Execute("delete from Isadg where " + XpathCondition(xpath));
            return removed;
        }

        /// <summary>La partie disque de Delete.</summary>
        public bool DeleteFolder()
        {
            LinkedDirectory.Delete(true);
            // && short-circuits, so the root is never looked up in a parent and returns false.
            return parent != null && parent.Children.Remove(this);
        }

        /// <summary>Copie le modèle en Isadg.xlsx dans le dossier et dans ses sous-dossiers qui n'en ont pas, avec le nom du dossier en B2.</summary>
        public void CreateXlsxFile(byte[] template)
        {
            // An existing file is left untouched, but its subfolders are still visited.
            if (!File.Exists(XlsxFile))
            {
                File.WriteAllBytes(XlsxFile, template);
                WriteFolderName();
                ReevaluateIsComplete();
            }
            foreach (IsadgElement child in Children)
            {
                child.CreateXlsxFile(template);
            }
        }

        /// <summary>Le nom du dossier en B2 de la première feuille (champ que formIsadg ne laisse pas modifier).</summary>
        private void WriteFolderName()
        {
            // Each call starts its own Excel. The finally block closes the workbook, if it opened,
            // and quits Excel even on failure.
            Excel.Application xlApp = new Excel.Application();
            Excel._Workbook workbook = null;
            try
            {
                workbook = xlApp.Workbooks.Open(XlsxFile);
                // Sheets and Cells are 1-based, so Cells[2, 2] is B2.
                Excel._Worksheet worksheet = workbook.Sheets[1];
                worksheet.Cells[2, 2] = Title;
                workbook.Save();
            }
            finally
            {
                workbook?.Close();
                xlApp.Quit();
            }
        }

        /// <summary>
        /// IsComplete : la fiche existe et chacun de ses champs est rempli. Comme formIsadg l'affiche, chaque feuille
        /// se lit de la ligne 1 à la première sans libellé en colonne A ; un libellé en gras est un titre de zone,
        /// sans valeur ; tout autre libellé est un champ dont la valeur (colonne B) doit être non vide. La date de
        /// fin (C3) reste facultative.
        /// </summary>
        public void ReevaluateIsComplete()
        {
            // The short-circuit avoids starting Excel when there is no file.
            IsComplete = File.Exists(XlsxFile) && IsWorkbookComplete(XlsxFile);
            RaisePropertyChanged("IsComplete");
        }

        private static bool IsWorkbookComplete(string file)
        {
            Excel.Application xlApp = new Excel.Application();
            Excel._Workbook workbook = null;
            try
            {
                workbook = xlApp.Workbooks.Open(file);
                for (int sheetn = 1; sheetn <= workbook.Sheets.Count; sheetn++)
                {
                    Excel._Worksheet worksheet = workbook.Sheets[sheetn];
                    // Reading stops at the first row whose A cell is null or empty, so rows after
                    // a gap are not checked.
                    for (int rown = 1; worksheet.Cells[rown, 1].Value != null && Convert.ToString(worksheet.Cells[rown, 1].Value).Length > 0; rown++)
                    {
                        object value = worksheet.Cells[rown, 2].Value;
                        // Anything other than true for Bold counts as a field label.
                        if (worksheet.Cells[rown, 1].Font.Bold != true && Convert.ToString(value).Trim().Length == 0)
                        {
                            return false;
                        }
                    }
                }
                // A workbook with no labelled row counts as complete.
                return true;
            }
            finally
            {
                workbook?.Close();
                xlApp.Quit();
            }
        }

        public void AssociateCote(string cote)
        {
            // Single quotes are doubled inside the SQL literals.
            Execute("insert into Isadg(IsadgXpath,IsadgCote) values('" + Xpath.Replace("'", "''") + "','" + cote.Replace("'", "''") + "')");
            RaisePropertyChanged("LinkedDirectory");
        }

        public void RemoveAssociatedCote()
        {
            Execute("delete from Isadg where IsadgXpath='" + Xpath.Replace("'", "''") + "'");
            RaisePropertyChanged("LinkedDirectory");
        }

        /// <summary>Les dossiers du fonds (nom, chemin complet) liés à une cote qu'aucune fiche sdDpt ne porte plus.</summary>
        public List<KeyValuePair<string, string>> VerifyAssociatedCotesForRootElement()
        {
            SQL sql = new SQL("AlphaII");
            // distinct is used because one folder may be linked to several cotes.
            sql.CommandText = "select distinct IsadgXpath from Isadg where " + XpathCondition(Xpath)
                + " and not exists(select * from sdDpt where sdDptCote=IsadgCote) order by IsadgXpath";
            return sql.GetDataTable().Rows.Cast<DataRow>()
                .Select(row => row["IsadgXpath"].ToString())
                .Select(xpath => new KeyValuePair<string, string>(Path.GetFileName(xpath), Path.Combine(FondsFolder, xpath)))
                .ToList();
        }

        /// <summary>
        /// Supprime les dossiers donnés (chemins complets, comme VerifyAssociatedCotesForRootElement les rend) de
        /// l'arbre de cet élément ; pour un dossier déjà absent du disque, ne restent à supprimer que ses lignes Isadg.
        /// </summary>
        public void DeleteMissingFolders(List<string> folders)
        {
            foreach (string folder in folders)
            {
                IsadgElement element = Find(folder);
                if (element != null)
                {
                    element.Delete();
                }
                else
                {
                    // Assumes the folder starts with the "Fonds" folder followed by a separator,
                    // as the paths from VerifyAssociatedCotesForRootElement do.
                    Execute("delete from Isadg where " + XpathCondition(folder.Substring(FondsFolder.Length + 1)));
                }
            }
        }

        private IsadgElement Find(string folder)
        {
            // Paths are compared case-insensitively, as on Windows.
            if (string.Equals(LinkedDirectory.FullName, folder, StringComparison.OrdinalIgnoreCase))
            {
                return this;
            }
            return Children.Select(child => child.Find(folder)).FirstOrDefault(found => found != null);
        }

        /// <summary>Les lignes Isadg du dossier et de ses sous-dossiers (sans like : "_" et "%" sont permis dans un nom de dossier).</summary>
        private static string XpathCondition(string xpath)
        {
            // Adding the separator to both sides keeps out siblings that share the prefix. For
            // example, "F1\A" gives left(IsadgXpath+'\',5)='F1\A\', which matches "F1\A" and
            // "F1\A\x" but not "F1\AB".
            return "left(IsadgXpath+'" + Path.DirectorySeparatorChar + "'," + (xpath.Length + 1) + ")='" + (xpath + Path.DirectorySeparatorChar).Replace("'", "''") + "'";
        }

        private static void Execute(string statement)
        {
            SQL sql = new SQL("AlphaII");
            sql.CommandText = statement;
            // sync is false, so no SyncJournal row is written.
            sql.DoDIU(false, "");
        }
    }
}
