/*
 * Checks lang_file lookups on a small temporary file, then checks the shipped English.xml against
 * the source: each key the src code reads as App.Lang["key"] needs a text, and the listed texts
 * must keep their placeholders.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using DynamicWallpaper.tools;
using Xunit;

namespace DynamicWallpaper.Tests
{
    public class lang_file_tests
    {
        [Fact]
        public void a_name_in_the_file_gives_its_text_and_another_gives_itself()
        {
            string path = Path.GetTempFileName();
            try
            {
                File.WriteAllText(path, "<lang><string name=\"exit\">Quit</string></lang>");
                lang_file lang = new lang_file(path);
                Assert.Equal("Quit", lang["exit"]);
                Assert.Equal("sea", lang["sea"]);
            }
            finally
            {
                File.Delete(path);
            }
        }

        private static string source_folder([CallerFilePath] string test_file = "")
        {
            // CallerFilePath fills in this file's path at compile time, so src is found two
            // folders above tests/DynamicWallpaper.Tests on the machine that built the tests.
            return Path.Combine(Path.GetDirectoryName(test_file), "..", "..", "src");
        }

        [Fact]
        public void the_shipped_english_file_has_every_key_the_code_reads_and_keeps_its_placeholders()
        {
            lang_file lang = new lang_file(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "lang", "English.xml"));
            foreach (string file in Directory.GetFiles(source_folder(), "*.cs", SearchOption.AllDirectories))
            {
                foreach (Match m in Regex.Matches(File.ReadAllText(file), "App\\.Lang\\[\"([^\"]+)\"\\]"))
                {
                    string key = m.Groups[1].Value;
                    // A missing key comes back as itself, so equality means there is no entry;
                    // keys built at run time or passed through variables escape the pattern and go
                    // unchecked.
                    Assert.True(lang[key] != key, key + " has no text");
                }
            }
            foreach (string key in new[] { "copyfileprogress", "failed_to_copyfile", "confirm_remove_list", "failed_to_remove_list", "failed_to_delfile", "failed_to_renamefile", "LangChanged", "about_version" })
            {
                // A text like "x {0}" formats to "x <0>" and passes; a text without {0} fails, and
                // one with {1} or higher makes string.Format throw.
                Assert.Contains("<0>", string.Format(lang[key], "<0>"));
            }
            Assert.Contains("<0>", string.Format(lang["VersionUpdateMessage"], "<0>", "<1>"));
            Assert.Contains("<1>", string.Format(lang["VersionUpdateMessage"], "<0>", "<1>"));
        }
    }
}
