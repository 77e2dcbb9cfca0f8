/*
 * Property bag for one wallpaper entry: an ImageSource icon, the file name and full path, plus the
 * strings translate_name, setaswallpaper, delfile and renamefile; it has no behavior of its own.
 */
using System.Windows.Media;

namespace DynamicWallpaper.data
{
    class wallpaper_item
    {

        public ImageSource shellicon
        {
            get; set;
        }

        public string filename
        {
            get; set;
        }

        public string translate_name
        {
            get; set;
        }

        public string setaswallpaper
        {
            get; set;
        }


        public string fullpathname
        {
            get; set;
        }

        public string delfile
        {
            get; set;
        }

        public string renamefile
        {
            get; set;
        }
    }
}
