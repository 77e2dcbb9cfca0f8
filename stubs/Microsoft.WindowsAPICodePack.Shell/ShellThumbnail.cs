// Stand-in for WindowsAPICodePack's ShellThumbnail, which no registry here serves: the picture
// decoded by WPF at thumbnail size. A file WPF cannot decode, such as a video, throws.
using System;
using System.Windows.Media.Imaging;

namespace Microsoft.WindowsAPICodePack.Shell
{
    public class ShellThumbnail
    {
        private const int thumbnail_size = 64;
        private readonly string path;

        internal ShellThumbnail(string path)
        {
            this.path = path;
        }

        public BitmapSource BitmapSource
        {
            get
            {
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.UriSource = new Uri(path);
                bitmap.DecodePixelWidth = thumbnail_size;
                // Read at once, so the file is not held open.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.EndInit();
                return bitmap;
            }
        }
    }
}
