using System.Windows;
using MahApps.Metro.Controls;

namespace DynamicWallpaper
{
    /// <summary>
    /// Tells that a licence is needed and opens the product page to buy one. It registers nothing.
    /// </summary>
    public partial class buynow : MetroWindow
    {
        public buynow()
        {
            InitializeComponent();
            App.Lang.ReplaceWindowStrings(this);
        }

        private void buttonbuy_Click(object sender, RoutedEventArgs e)
        {
            YLLibs.Global.ShellOpen(App.url_productpage);
        }

        private void buttonclose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
