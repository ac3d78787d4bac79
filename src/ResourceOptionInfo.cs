/*
 * Bundles a file, a name and a privacy flag, all set together by the constructor.
 */
namespace Pelnorex
{
    class ResourceOptionInfo
    {
        internal System.IO.FileInfo FileInfo;
        internal string LogicalName;
        internal bool IsPrivate;

        /// <summary>
        /// Stores each argument as given, without any null check.
        /// </summary>
        internal ResourceOptionInfo(System.IO.FileInfo info, string name, bool isPrivate)
        {
            FileInfo = info;
            LogicalName = name;
            IsPrivate = isPrivate;
        }
    }
}
