/*
 * Tests reg_settings on its own HKCU key, deleted before and after the test (false lets a missing
 * key pass), for defaults and for a value written and read back.
 */
using DynamicWallpaper.tools;
using Microsoft.Win32;
using Xunit;

namespace DynamicWallpaper.Tests
{
    public class reg_settings_tests
    {
        private const string key_path = @"Software\DynamicWallpaper.Tests";

        [Fact]
        public void a_missing_name_gives_the_default_and_a_stored_value_is_read_back()
        {
            Registry.CurrentUser.DeleteSubKeyTree(key_path, false);
            try
            {
                reg_settings settings = new reg_settings(key_path);
                Assert.Equal("0.5", settings["media_volume", "0.5"]);
                Assert.Equal("", settings["bkcolor"]);

                settings["media_volume"] = "0.8";
                // A fresh instance shows that the value lives in the registry, since reg_settings
                // keeps only the key path.
                Assert.Equal("0.8", new reg_settings(key_path)["media_volume", "0.5"]);
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(key_path, false);
            }
        }
    }
}
