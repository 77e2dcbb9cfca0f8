using System.IO;
using System.Windows;
using DynamicWallpaper.tools;

namespace DynamicWallpaper
{
    public partial class App : Application
    {
        private const string settings_key = "Software\\DynamicWallpaper";
        public static readonly reg_settings RegSettings = new reg_settings(settings_key);
        public static readonly YLLibs.Registration Registration = new YLLibs.Registration(settings_key);
        // The language the Language menu stored; a change applies on the next start.
        public static readonly lang_file Lang = new lang_file(YLLibs.Global.ModulePath + "\\lang\\" + RegSettings["langFile", "English.xml"]);

        // The product's own site is not in the code: every address is on this machine.
        private const string url_base = "http://localhost/dynamicwallpaper/";
        public static readonly string url_help = url_base + "help";
        public static readonly string url_contactus = url_base + "contactus";
        public static readonly string url_bugreport = url_base + "bugreport";
        public static readonly string url_productpage = url_base + "product";
        public static readonly string url_translation = url_base + "translation";
        public static readonly string url_onlinewallpapers = url_base + "wallpapers";
        public static readonly string url_versionfile = url_base + "version.txt";
        public static readonly string url_wallpapers_lastposts = url_base + "wallpapers/rss.xml";

        /// <summary>
        /// Makes sure the Default playlist exists, then creates the main window without showing
        /// it: the program starts in the tray.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            Directory.CreateDirectory(YLLibs.Global.ModulePath + "\\wallpapers\\Default");
            new MainWindow();
        }
    }
}
