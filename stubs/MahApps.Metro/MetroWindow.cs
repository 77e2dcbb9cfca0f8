// Stand-in for MahApps.Metro, which no registry here serves: MetroWindow is a plain WPF Window,
// reached from XAML by clr-namespace or by the library's XML namespace mapped below.
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
    }
}
