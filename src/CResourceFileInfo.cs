/*
 * Holds one resource file for output: the name it was given by, the file found for it, its logical
 * name, whether it is embedded or linked, and its visibility.
 */
using System.IO;
using System.Reflection;

namespace Pelnorex
{
    /// <summary>
    /// A /resource (Embed) or /linkresource file with its logical name and visibility.
    /// </summary>
    internal class CResourceFileInfo
    {
        internal string SearchName;
        internal FileInfo FileInfo;
        internal string LogicalName;
        internal bool Embed;
        internal ResourceAttributes Access;

        internal CResourceFileInfo(string searchName, FileInfo fileInfo, string logicalName, bool embed, bool isPublic)
        {
            SearchName = searchName;
            FileInfo = fileInfo;
            LogicalName = logicalName;
            Embed = embed;
            // The bool maps to Public or Private, so no other ResourceAttributes value is ever
            // stored.
            Access = isPublic ? ResourceAttributes.Public : ResourceAttributes.Private;
        }
    }
}
