/*
 * Checks three ExtensionsMethods helpers: the French long date, the string encryption and the
 * creation of a per-station folder.
 */
using System;
using System.IO;
using Iamlcs;
using Xunit;

namespace torriVan.Tests
{
    public class ExtensionsMethodsTests
    {
        [Fact]
        public void GetFullTextDate_writes_the_french_long_date()
        {
            Assert.Equal("10 décembre 2026", "10".GetFullTextDate("12", "2026", ExtensionsMethods.SituationDate.Normal));
            // The first of the month is written 1er, and month 8 gives août.
            Assert.Equal("1er août 2025", "1".GetFullTextDate("8", "2025", ExtensionsMethods.SituationDate.Normal));
        }

        [Fact]
        public void Encrypt_gives_text_unlike_the_input_and_stable_for_a_key()
        {
            string once = "motdepasse".Encrypt("clé");
            Assert.NotEqual("motdepasse", once);
            Assert.Equal(once, "motdepasse".Encrypt("clé"));
            Assert.NotEqual(once, "motdepasse".Encrypt("autre clé"));
            // Throws FormatException, failing the case, unless the output is valid Base64.
            Convert.FromBase64String(once);
        }

        [Fact]
        public void StationSpecialsFolders_creates_the_missing_folder()
        {
            // The GUID makes the folder new for each run; the finally block removes it.
            string name = "torriVanTest" + Guid.NewGuid().ToString("N");
            string folder = ExtensionsMethods.StationSpecialsFolders(name);
            try
            {
                Assert.True(Directory.Exists(folder));
                Assert.Equal(name, Path.GetFileName(folder));
            }
            finally
            {
                Directory.Delete(folder);
            }
        }
    }
}
