/*
 * Describes one resource file: the file on disk, the logical name it is looked up by, its
 * accessibility and whether it is embedded. Set fills in the file and the logical name together,
 * and the logical name defaults to the file name. These symbols sit in an output file's child
 * list, and NextResfile skips over other symbol kinds in that list.
 */
using System.IO;
using System.Reflection;

namespace Pelnorex
{
    internal class RESFILESYM : SYM
    {
        protected FileInfo fileInfo;
        internal string LogicalName;
        /// <summary>
        /// Resources start out public and embedded unless changed.
        /// </summary>
        internal ResourceAttributes Accessibility = ResourceAttributes.Public;
        internal bool IsEmbedded = true;

        internal FileInfo FileInfo => this.fileInfo;

        internal override string Name => this.fileInfo == null ? null : this.fileInfo.Name;

        internal string FileName => this.fileInfo == null ? null : this.fileInfo.Name;

        internal string FullName => this.fileInfo == null ? null : this.fileInfo.FullName;

        /// <summary>
        /// Lookups by name match on the logical name, not on the file name.
        /// </summary>
        internal override string SearchName => this.LogicalName;

        internal OUTFILESYM OutputFile => this.ParentSym == null ? null : this.ParentSym as OUTFILESYM;

        internal void Set(FileInfo fi, string logName)
        {
            this.fileInfo = fi;
            // For example, Set with the file "a.resources" and a null logName sets LogicalName to
            // "a.resources". In that case fi must not be null.
            if (string.IsNullOrEmpty(logName))
                this.LogicalName = this.fileInfo.Name;
            else
                this.LogicalName = logName;
        }

        internal RESFILESYM NextResfile()
        {
            SYM next;
            // The loop body is empty, and the condition alone advances until it reaches a resource
            // file or the end.
            for (next = this.NextSym; next != null && !next.IsRESFILESYM; next = next.NextSym)
            {
            }
            return next as RESFILESYM;
        }
    }
}
