/*
 * Tray balloon content for the newest wallpaper post: the title and the post's address come from
 * the caller, and a click on the title opens that address before closing the balloon through the
 * given tray icon.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Hardcodet.Wpf.TaskbarNotification;

namespace DynamicWallpaper
{
    /// <summary>
    /// Tells of the newest wallpaper post; a click on its title opens the post.
    /// </summary>
    public partial class wallpaper_pusher : UserControl
    {
        private TaskbarIcon trayicon;
        /// <summary>
        /// Kept because the click that needs the address comes long after construction.
        /// </summary>
        private string url;

        public wallpaper_pusher(string title, string url, TaskbarIcon trayicon)
        {
            InitializeComponent();
            this.trayicon = trayicon;
            this.url = url;
            textBlock.Text = title;
            buttonclose.Content = App.Lang["close"];
        }

        private void textBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            YLLibs.Global.ShellOpen(url);
            trayicon.CloseBalloon();
        }

        private void buttonclose_Click(object sender, RoutedEventArgs e)
        {
            trayicon.CloseBalloon();
        }
    }
}
