/*
 * A WPF window that puts a gridIsadg tree of IsadgDBElement items at the top of ContentDP, with
 * buttons that act on it. Most handlers read the tree's selected element: one opens it in
 * formEncodage2, one opens all its descendants there, and one reloads its children. The export
 * handler instead uses the tree's first top-level item, writes it as an RTF document and opens
 * that file with its associated application. Two other buttons open separate windows, and the file
 * also defines a small sheet/row/column coordinate struct.
 */
using Iamlcs;
using System;
using System.Collections.Generic;
using System.Deployment;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;

namespace torriVan
{
    public partial class formIsadg2 : Window
    {
        /// <summary>
        /// Created in the constructor; every handler reaches the tree through its ElmtsTV property.
        /// </summary>
        public WPFCustomControls.gridIsadg GridIsadg;
        public System.Windows.Controls.Label ProgressCountLabel;
        /// <summary>
        /// Both optional start values are passed unchanged to the gridIsadg constructor.
        /// </summary>
        public formIsadg2(string StartChildID=null, string StartChildCote=null)
        {
            InitializeComponent();
            GridIsadg = new WPFCustomControls.gridIsadg(StartChildID, StartChildCote);
            DockPanel.SetDock(GridIsadg, Dock.Top);
            ContentDP.Children.Add(GridIsadg);
        }
        public System.Collections.Generic.List<string> ChildrenIDS = new System.Collections.Generic.List<string>();
        private void OpenElementBtn_Click(object sender, RoutedEventArgs e)
        {
            // The cast gives null both when nothing is selected and when the selected item is not
            // an IsadgDBElement, so the error message covers both cases.
            IsadgDBElement SelectedIsadgElement = GridIsadg.ElmtsTV.SelectedItem as IsadgDBElement;
            if (SelectedIsadgElement != null)
            {
                Mouse.OverrideCursor = Cursors.Wait;
                // Opens the single element by passing its ID with no query, unlike
                // OpenChildrenBtn_Click, which passes no ID and a descendant query.
                formEncodage2 FEVA2 = new formEncodage2("2", SelectedIsadgElement.ID, null);
                FEVA2.Show();
                Mouse.OverrideCursor = Cursors.Arrow;
            }
            else
            {
                MessageBox.Show("Erreur d'exécution. Aucun élément Isadg sélectionné.");
            }
        }

        private void ExportBtn_Click(object sender, RoutedEventArgs e)
        {
            // Export takes the first top-level item of the tree, not the selection; an empty tree
            // yields null and shows the message below.
            IsadgDBElement FondsItem = GridIsadg.ElmtsTV.Items.Count > 0 ? GridIsadg.ElmtsTV.Items.GetItemAt(0) as IsadgDBElement : null;
            if (FondsItem != null)
            {
                var SFD = new System.Windows.Forms.SaveFileDialog();
                SFD.Filter = "Texte mis en forme|*.rtf";
                SFD.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                // The element's Titre is offered as the default file name.
                SFD.FileName = FondsItem.Titre;
                if (SFD.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }
                string ExportFileName = SFD.FileName;
                if (ExportFileName != null && ExportFileName.Length > 0)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    // FileMode.Create overwrites an existing file, and Encoding.Default writes in
                    // the system's ANSI code page.
                    StreamWriter SW = new StreamWriter(new FileStream(ExportFileName, FileMode.Create, FileAccess.ReadWrite), Encoding.Default);
                    var RtfIntro = new Iamlcs.Rtf.intro("ggg", "plume");
                    // Opens the outer RTF group with the intro header; ExportToRtf then appends
                    // the element's content at level 0, and the final append ends the paragraph
                    // and closes that group.
                    StringBuilder RtfSB = new StringBuilder("{" + RtfIntro.rtf);
                    FondsItem.ExportToRtf(RtfSB, 0);
                    RtfSB.Append(" \\par}");
                    SW.Write(RtfSB.ToString());
                    SW.Close();
                    Process OpenProcess = new Process();
                    // With shell execute, the saved .rtf file opens in whatever application is
                    // associated with it.
                    OpenProcess.StartInfo.UseShellExecute = true;
                    OpenProcess.StartInfo.FileName = ExportFileName;
                    OpenProcess.Start();
                    Mouse.OverrideCursor = Cursors.Arrow;
                }
            }
            else
            {
                MessageBox.Show("Aucun fonds sélectionné");
            }
        }

        private void ReloadBtn_Click(object sender, RoutedEventArgs e)
        {
            IsadgDBElement SelectedIsadgElement = GridIsadg.ElmtsTV.SelectedItem as IsadgDBElement;
            if (SelectedIsadgElement != null)
            {
                // Collapsing first, then clearing the children and resetting ChildrenAreLoaded
                // before expanding again, means the element is expanded again while marked as
                // having no loaded children.
                SelectedIsadgElement.IsExpanded = false;
                SelectedIsadgElement.IsadgDBChildren.ClearOnUI();
                SelectedIsadgElement.ChildrenAreLoaded = false;
                SelectedIsadgElement.IsExpanded = true;
            }
            else
            {
                MessageBox.Show("Erreur d'exécution. Aucun élément Isadg sélectionné.");
            }
        }

        private void CheckWikiBtn_Click(object sender, RoutedEventArgs e)
        {
            var FSNWIKI = new formSpNomWiki();
            FSNWIKI.Show();
        }

        private void FoldersBtn_Click(object sender, RoutedEventArgs e)
        {
            new formIsadg().Show();
        }

        private void OpenChildrenBtn_Click(object sender, RoutedEventArgs e)
        {
            IsadgDBElement SelectedIsadgElement = GridIsadg.ElmtsTV.SelectedItem as IsadgDBElement;
            if (SelectedIsadgElement != null)
            {
                Mouse.OverrideCursor = Cursors.Wait;
                // Single quotes in Cote are doubled and a null Cote becomes empty; e.g. Cote A'B
                // with ID 12 gives: select id from dbo.GetAllIsadgDescendants('A''B',12).
                formEncodage2 FEVA2 = new formEncodage2("2", null, "select id from dbo.GetAllIsadgDescendants('" + (SelectedIsadgElement.Cote ?? "").Replace("'", "''") + "'," + SelectedIsadgElement.ID + ")");
                FEVA2.Show();
                Mouse.OverrideCursor = Cursors.Arrow;
            }
            else
            {
                MessageBox.Show("Erreur d'exécution. Aucun élément Isadg sélectionné.");
            }
        }
    }
    public struct XlsFieldCoordinates
    {
        public Int32 Sheet;
        public Int32 Row;
        public Int32 Column;
        /// <summary>
        /// Column defaults to 2, so new XlsFieldCoordinates(1, 5) gives Sheet 1, Row 5, Column 2.
        /// </summary>
        public XlsFieldCoordinates(Int32 xSheet, Int32 yRow, Int32 zColumn = 2)
        {
            this.Sheet = xSheet;
            this.Row = yRow;
            this.Column = zColumn;
        }
    }
}
