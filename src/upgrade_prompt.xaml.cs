/*
 * Tray balloon content announcing a new version: the message arrives already worded from the
 * caller, and a click on it opens the product page and closes the balloon, as the close button
 * does, through the given tray icon.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Hardcodet.Wpf.TaskbarNotification;

namespace DynamicWallpaper
{
    /// <summary>
    /// Tells of a new version; a click on the message opens the product page.
    /// </summary>
    public partial class upgrade_prompt : UserControl
    {
        private TaskbarIcon trayicon;

        public upgrade_prompt(string message, TaskbarIcon trayicon)
        {
            InitializeComponent();
            this.trayicon = trayicon;
            // Shown as given, not looked up in the language file.
            textBlock.Text = message;
            buttonclose.Content = App.Lang["close"];
        }

        private void textBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            YLLibs.Global.ShellOpen(App.url_productpage);
            trayicon.CloseBalloon();
        }

        private void buttonclose_Click(object sender, RoutedEventArgs e)
        {
            trayicon.CloseBalloon();
        }
    }
}
