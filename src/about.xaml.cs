/*
 * Localizes the About window's XAML strings, then sets the name and the assembly version,
 * formatted into the about_version text; the OK button only closes the window.
 */
using System.Reflection;
using System.Windows;
using MahApps.Metro.Controls;

namespace DynamicWallpaper
{
    /// <summary>
    /// The program's name and version.
    /// </summary>
    public partial class about : MetroWindow
    {
        public about()
        {
            InitializeComponent();
            App.Lang.ReplaceWindowStrings(this);
            textBlock_name.Text = App.Lang["AppName"];
            textBlock_version.Text = string.Format(App.Lang["about_version"], Assembly.GetExecutingAssembly().GetName().Version);
        }

        private void buttonok_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
