/*
 * Modal prompt for a playlist name: the caller reads inputname after ShowDialog returns true,
 * which only OK with non-empty text produces, while Cancel or closing the window gives false.
 */
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;

namespace DynamicWallpaper.tools
{
    /// <summary>
    /// Interaction logic for enter_playlist_name.xaml
    /// </summary>
    public partial class enter_playlist_name : MetroWindow
    {

        public string inputname { get; set; }

        public enter_playlist_name()
        {
            InitializeComponent();
            App.Lang.ReplaceWindowStrings(this);
            textBox.Focus();
        }

        private void buttonok_Click(object sender, RoutedEventArgs e)
        {
            inputname = textBox.Text;
            // Only empty text is refused; a name made of spaces passes, and inputname is assigned
            // even when the text is refused.
            if (inputname.Length > 0)
            {
                // Setting DialogResult closes the dialog and becomes the return value of
                // ShowDialog.
                this.DialogResult = true;
            }
            else
            {
                MessageBox.Show(App.Lang["enter_valid_listname"],App.Lang["AppName"],MessageBoxButton.OK,MessageBoxImage.Warning);
            }
        }

        private void buttoncancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
