// Stand-in for the Windows API Code Pack's Shell (no registry here serves it): only the members
// EPsetting calls. FromFilePath opens an existing file and throws for any other path.
using System.IO;

namespace Microsoft.WindowsAPICodePack.Shell
{
    public enum ShellThumbnailFormatOption
    {
        Default,
        IconOnly
    }

    public class ShellThumbnail
    {
        public ShellThumbnailFormatOption FormatOption { get; set; }
    }

    public class ShellFile
    {
        public string Path { get; private set; }

        public ShellThumbnail Thumbnail { get; } = new ShellThumbnail();

        public static ShellFile FromFilePath(string path)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("Not a file", path);
            }
            return new ShellFile { Path = System.IO.Path.GetFullPath(path) };
        }
    }
}
