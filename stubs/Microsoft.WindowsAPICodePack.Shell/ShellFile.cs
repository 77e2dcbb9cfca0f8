// Stand-in for WindowsAPICodePack's ShellFile, which no registry here serves: a file whose
// thumbnail WPF's own decoders make.
namespace Microsoft.WindowsAPICodePack.Shell
{
    public class ShellFile
    {
        private readonly string path;

        private ShellFile(string path)
        {
            this.path = path;
        }

        public static ShellFile FromFilePath(string path)
        {
            return new ShellFile(path);
        }

        public ShellThumbnail Thumbnail
        {
            get { return new ShellThumbnail(path); }
        }
    }
}
