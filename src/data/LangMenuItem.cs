/*
 * Property bag for one language menu entry; LangMenuItemCommand reads its Name and DisplayName.
 */
using System.Windows.Input;

namespace DynamicWallpaper.data
{
    class LangMenuItem
    {
        public string DisplayName { get; set; }
        public string FullName { get; set; }
        public string Name { get; set; }
        public bool Enabled { get; set; }
        public ICommand Command { get; set; }
        public string IconPath { get; set;}
    }

}
