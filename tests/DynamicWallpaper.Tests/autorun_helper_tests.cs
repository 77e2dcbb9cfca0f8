using DynamicWallpaper.tools;
using Microsoft.Win32;
using Xunit;

namespace DynamicWallpaper.Tests
{
    public class autorun_helper_tests
    {
        private const string run_key = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
        private const string appname = "DynamicWallpaper.Tests";

        [Fact]
        public void add_keeps_a_stored_path_and_remove_takes_the_entry_away()
        {
            // Every Windows has the Run key; Mono's registry does not. Mono also closes every open
            // key of one path when one of them is closed, so no key is held across the helpers.
            Registry.CurrentUser.CreateSubKey(run_key).Dispose();
            autorun_helper.add_startup_item(appname);
            Assert.True(autorun_helper.is_startup_item(appname));

            using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(run_key, true))
            {
                rk.SetValue(appname, "stored.exe");
            }
            autorun_helper.add_startup_item(appname);
            using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(run_key))
            {
                Assert.Equal("stored.exe", rk.GetValue(appname));
            }

            autorun_helper.remove_startup_item(appname);
            Assert.False(autorun_helper.is_startup_item(appname));
        }
    }
}
