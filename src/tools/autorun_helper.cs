/*
 * Manages an entry under the current user's Run registry key, named by appname with the executable
 * path as its value; add and remove first call is_startup_item so they only write when needed, and
 * every failure is swallowed.
 */
using System.Windows;
using System.Windows.Forms;
using Microsoft.Win32;

namespace DynamicWallpaper.tools
{
    class autorun_helper
    {
        public static bool is_startup_item(string appname)
        {
            try
            {
                using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true))
                {
                    // Only the existence of the named value counts; the stored path is not
                    // compared with this executable.
                    if (rk.GetValue(appname) == null)
                    {
                        return false;
                    }
                    return true;
                }
            }
            catch
            {
                // Any failure, including a missing Run key, reads as not registered, because
                // OpenSubKey then returns null and the GetValue call throws.
                return false;
            }
        }


        public static void add_startup_item(string appname)
        {
            try
            {
                if (!is_startup_item(appname))
                {
                    using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true))
                    {
                        rk.SetValue(appname, System.Windows.Forms.Application.ExecutablePath);
                    }
                }
            }
            catch
            {
            }
        }


        public static void remove_startup_item(string appname)
        {
            try
            {
                if (is_startup_item(appname))
                {
                    using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true))
                    {
                        // throwOnMissingValue is false, so a value removed between the check and
                        // this call causes no error.
                        rk.DeleteValue(appname, false);
                    }
                }
            }
            catch
            {
            }
        }
    }
}
