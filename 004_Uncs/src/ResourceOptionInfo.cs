using System.IO;
namespace Uncs {
    /// <summary>
    /// Holds one resource the user asked to embed or link; the constructor stores its arguments
    /// unchanged.
    /// </summary>
    internal class ResourceOptionInfo {
        internal FileInfo FileInfo;
        internal string LogicalName;
        internal bool IsPrivate;

        internal ResourceOptionInfo(FileInfo info, string name, bool isPrivate) {
            FileInfo = info;
            LogicalName = name;
            IsPrivate = isPrivate;
        }
    }
}
