/*
 * Tests the Isadg tree classes on real output. One test builds an in-memory IsadgDBElement tree
 * and checks the RTF that ExportToRtf appends. The other tests build a small folder tree under a
 * per-instance temporary folder and drive IsadgElement's workbook creation, completeness check,
 * rename and delete. Fill and FolderNameCell open the Isadg.xlsx in an element's linked folder
 * with ClosedXML, so CreateXlsxFile has to run on that element or an ancestor first. Dispose
 * removes the temporary tree, and xUnit creates a new instance for each test, so each test starts
 * from an empty folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Iamlcs;
using Xunit;
using ClosedXML.Excel;

namespace torriVan.Tests
{
    public class IsadgTests : IDisposable
    {
        /// <summary>
        /// The GUID suffix gives every test instance its own folder, so parallel tests and
        /// leftovers from an aborted run never share files.
        /// </summary>
        private readonly string fondsFolder = Path.Combine(Path.GetTempPath(), "torriVanFonds" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(fondsFolder))
            {
                // The delete is recursive because the tests leave subfolders and workbooks behind.
                Directory.Delete(fondsFolder, true);
            }
        }

        /// <summary>
        /// ID and Cote get the same string, ChildrenAreLoaded is set to true, and the given
        /// children are added straight to IsadgDBChildren, so the test alone fixes the tree's
        /// shape.
        /// </summary>
        private static IsadgDBElement Element(string cote, string titre, params IsadgDBElement[] children)
        {
            IsadgDBElement element = new IsadgDBElement { ID = cote, Cote = cote, Titre = titre, ChildrenAreLoaded = true };
            foreach (IsadgDBElement child in children)
            {
                element.IsadgDBChildren.Add(child);
            }
            return element;
        }

        [Fact]
        public void ExportToRtf_writes_a_balanced_document_with_each_title_once_at_its_level()
        {
            // The titles hold characters that RTF must escape: braces, a backslash and accented
            // letters, at three levels of depth.
            IsadgDBElement fonds = Element("F1", "Fonds {Martin}",
                Element("F1.1", "Série été", Element("F1.1.1", @"Dossier C:\lettres")),
                Element("F1.2", "Série B"));
            // The caller opens the outer group and writes the intro. ExportToRtf only appends the
            // element paragraphs, so the test closes the group itself with a final \par.
            StringBuilder rtf = new StringBuilder("{" + new Rtf.intro("Fonds é", "plume").rtf);
            fonds.ExportToRtf(rtf, 0);
            rtf.Append(" \\par}");
            string text = rtf.ToString();

            Assert.StartsWith(@"{\rtf1\ansi", text);
            Assert.Contains(@"{\info{\title Fonds \u233?}{\author plume}}", text);
            Assert.All(text, c => Assert.True(c < 128));
            foreach (var (heading, style) in new[] { (@"F1 Fonds \{Martin\}", 1), (@"F1.1 S\u233?rie \u233?t\u233?", 2), (@"F1.1.1 Dossier C:\\lettres", 3), (@"F1.2 S\u233?rie B", 2) })
            {
                // Splitting on heading plus \par and skipping the first piece leaves one piece per
                // occurrence. Single therefore means the heading appears exactly once.
                Assert.Single(text.Split(new[] { heading + "\\par" }, StringSplitOptions.None).Skip(1));
                // From the heading's position, the test searches back for the nearest \pard that
                // opens its paragraph. The style number must be depth plus one: s1 for the fonds,
                // s2 for each series and s3 for the folder.
                string paragraph = text.Substring(text.LastIndexOf("\\pard", text.IndexOf(heading + "\\par")));
                Assert.StartsWith("\\pard\\plain\\s" + style + "\\", paragraph);
            }
            // A backslash skips the next character, so the escaped \{ and \} do not count. Depth
            // must never drop below zero and must end at zero.
            int depth = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\\') i++;
                else if (text[i] == '{') depth++;
                else if (text[i] == '}') Assert.True(--depth >= 0);
            }
            Assert.Equal(0, depth);
        }

        /// <summary>
        /// Creates Fonds Martin with Série A (holding Dossier 1) and Série B on disk, then builds
        /// the tree from the root folder. The tests rely on Children being in name order, with
        /// Série A at index 0.
        /// </summary>
        private IsadgElement MakeFonds()
        {
            Directory.CreateDirectory(Path.Combine(fondsFolder, "Fonds Martin", "Série A", "Dossier 1"));
            Directory.CreateDirectory(Path.Combine(fondsFolder, "Fonds Martin", "Série B"));
            return new IsadgElement(Path.Combine(fondsFolder, "Fonds Martin"));
        }

        private static byte[] Template()
        {
            // The template is embedded in the assembly that holds IsadgElement. It is copied into
            // a byte array because CreateXlsxFile takes the bytes, not a stream.
            using (Stream stream = typeof(IsadgElement).Assembly.GetManifestResourceStream("torriVan.Properties.Isadg.xlsx"))
            using (MemoryStream memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        /// <summary>Remplit en B chaque champ (libellé non gras) hors B2, d'après son libellé.</summary>
        private static void Fill(IsadgElement element, Func<string, string> valueOfLabel)
        {
            using (XLWorkbook workbook = new XLWorkbook(Path.Combine(element.LinkedDirectory.FullName, "Isadg.xlsx")))
            {
                IXLWorksheet worksheet = workbook.Worksheet(1);
                // Labels are read down column A from row 3 until the first empty cell. Row 2 holds
                // the folder name, which FolderNameCell reads, and bold labels are section
                // headings that take no value.
                for (int rown = 3; !worksheet.Cell(rown, 1).IsEmpty(); rown++)
                {
                    if (!worksheet.Cell(rown, 1).Style.Font.Bold)
                    {
                        worksheet.Cell(rown, 2).Value = valueOfLabel(worksheet.Cell(rown, 1).GetText());
                    }
                }
                // Saves over the same file, so that ReevaluateIsComplete reads the new values from
                // disk.
                workbook.Save();
            }
        }

        /// <summary>
        /// Reads B2, which CreateXlsxFile and RenameFolder are expected to set to the folder's
        /// name.
        /// </summary>
        private static string FolderNameCell(IsadgElement element)
        {
            using (XLWorkbook workbook = new XLWorkbook(Path.Combine(element.LinkedDirectory.FullName, "Isadg.xlsx")))
            {
                return workbook.Worksheet(1).Cell(2, 2).GetText();
            }
        }

        [Fact]
        public void CreateXlsxFile_adds_the_template_where_missing_and_completeness_follows_the_fields()
        {
            IsadgElement fonds = MakeFonds();
            IsadgElement serieA = fonds.Children[0];
            Assert.Equal(new[] { "Série A", "Série B" }, fonds.Children.Select(c => c.Title));
            // A file already named Isadg.xlsx is placed in Série A. Its unchanged text afterwards
            // shows that CreateXlsxFile skips folders that already have one.
            File.WriteAllText(Path.Combine(serieA.LinkedDirectory.FullName, "Isadg.xlsx"), "déjà là");

            // Called on the root, it reaches Dossier 1 two levels down, so it walks the whole
            // subtree.
            fonds.CreateXlsxFile(Template());

            Assert.Equal("déjà là", File.ReadAllText(Path.Combine(serieA.LinkedDirectory.FullName, "Isadg.xlsx")));
            IsadgElement dossier = serieA.Children.Single();
            Assert.True(File.Exists(Path.Combine(dossier.LinkedDirectory.FullName, "Isadg.xlsx")));
            // A fresh template has empty value cells, so the element starts out incomplete.
            Assert.False(dossier.IsComplete);

            // With every non-bold field set, the element becomes complete. B2 is not touched by
            // Fill, yet it already holds the folder name.
            Fill(dossier, label => "x");
            dossier.ReevaluateIsComplete();
            Assert.True(dossier.IsComplete);
            Assert.Equal("Dossier 1", FolderNameCell(dossier));

            // A single space in Notes makes the element incomplete again, so a whitespace-only
            // value counts as empty.
            Fill(dossier, label => label == "Notes" ? " " : "x");
            dossier.ReevaluateIsComplete();
            Assert.False(dossier.IsComplete);
        }

        [Fact]
        public void RenameFolder_moves_the_folder_relinks_the_children_and_rewrites_the_folder_name()
        {
            IsadgElement fonds = MakeFonds();
            IsadgElement serieA = fonds.Children[0];
            serieA.CreateXlsxFile(Template());
            serieA.DisplayMode = "Edit";

            // Renaming to the current name returns false and moves nothing. DisplayMode is still
            // reset from Edit to Display.
            Assert.False(serieA.RenameFolder("Série A"));
            Assert.Equal("Display", serieA.DisplayMode);
            // A real rename must move the directory, recompute each child's Xpath from the fonds
            // folder downward, and rewrite B2 in the renamed folder's workbook.
            Assert.True(serieA.RenameFolder("Série C"));

            Assert.False(Directory.Exists(Path.Combine(fondsFolder, "Fonds Martin", "Série A")));
            Assert.Equal(Path.Combine("Fonds Martin", "Série C", "Dossier 1"), serieA.Children.Single().Xpath);
            Assert.True(Directory.Exists(serieA.Children.Single().LinkedDirectory.FullName));
            Assert.Equal("Série C", FolderNameCell(serieA));
        }

        [Fact]
        public void DeleteFolder_removes_the_folder_from_disk_and_tree_but_leaves_the_root_to_the_caller()
        {
            IsadgElement fonds = MakeFonds();
            IsadgElement serieA = fonds.Children[0];

            // Deleting a series removes its directory and takes it out of the parent's Children,
            // leaving Série B.
            Assert.True(serieA.DeleteFolder());
            Assert.False(Directory.Exists(Path.Combine(fondsFolder, "Fonds Martin", "Série A")));
            Assert.Equal(new[] { "Série B" }, fonds.Children.Select(c => c.Title));

            // On the root, the directory is still deleted but false is returned. The root has no
            // parent list to leave, so dropping it is up to the caller.
            Assert.False(fonds.DeleteFolder());
            Assert.False(Directory.Exists(Path.Combine(fondsFolder, "Fonds Martin")));
        }
    }
}
