using System.IO;

namespace Pelnorex
{
    /// <summary>
    /// A source file named on the command line: the name as given and the file it stands for.
    /// </summary>
    internal class CSourceFileInfo
    {
        internal string SearchName;
        internal FileInfo FileInfo;

        internal CSourceFileInfo(string searchName, FileInfo fileInfo)
        {
            SearchName = searchName;
            FileInfo = fileInfo;
        }
    }
}
