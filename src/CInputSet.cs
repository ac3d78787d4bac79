using System.IO;

namespace Pelnorex
{
    /// <summary>
    /// The files of one output: its sources and resources and the options that belong to it.
    /// </summary>
    internal class CInputSet
    {
        internal CDictionary<CSourceFileInfo> SourceFileDictionary = new CDictionaryNoCase<CSourceFileInfo>();
        internal CDictionary<CResourceFileInfo> ResourceFileDictionary = new CDictionary<CResourceFileInfo>();
        internal TargetType Target = TargetType.Exe;
        internal string OutputFileName;
        internal FileInfo OutputFileInfo;
        internal string MainClassName;
        internal FileInfo Win32ResourceFileInfo;
        internal FileInfo Win32IconFileInfo;
        internal string PDBFileName;
        internal ulong ImageBaseAddress;
        internal uint FileAlignment;
    }
}
