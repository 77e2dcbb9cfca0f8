/*
 * Tray balloon content for the first run: the guide and the close caption are looked up at
 * construction, and Close shuts the balloon through the tray icon passed in.
 */
using System.Windows;
using System.Windows.Controls;
using Hardcodet.Wpf.TaskbarNotification;

namespace DynamicWallpaper
{
    /// <summary>
    /// The guide shown from the tray on the first run.
    /// </summary>
    public partial class firstrun_wizard : UserControl
    {
        private TaskbarIcon trayicon;

        public firstrun_wizard(TaskbarIcon trayicon)
        {
            InitializeComponent();
            this.trayicon = trayicon;
            // As a UserControl it gets no ReplaceWindowStrings pass, so each text is set here.
            textBlock.Text = App.Lang["firstrun_guide"];
            buttonclose.Content = App.Lang["close"];
        }

        private void buttonclose_Click(object sender, RoutedEventArgs e)
        {
            trayicon.CloseBalloon();
        }
    }
}
