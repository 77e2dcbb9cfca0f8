/*
 * Pairs a WPF Stretch mode with its description text.
 */
using System.Windows.Media;

namespace DynamicWallpaper.data
{
    class stretch_item
    {
        public Stretch stretch_mode { get; set; }

        public string description { get; set; }

    }
}
