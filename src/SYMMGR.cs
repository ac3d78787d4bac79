using System.IO;
using System.Reflection;

namespace Pelnorex
{
    /// <summary>
    /// The main symbol manager: BSYMMGR plus the output, source, metadata and resource files
    /// of the compilation.
    /// </summary>
    internal class SYMMGR : BSYMMGR
    {
        private OUTFILESYM lastOutFile;

        internal SYMMGR(CController controller, COMPILER compiler) : base(compiler)
        {
        }

        internal OUTFILESYM CreateOutFile(string name, TargetType target, string mainClassName, FileInfo win32Resource, FileInfo win32Icon, string pdbFileName)
        {
            OUTFILESYM outfile = new OUTFILESYM();
            outfile.Name = string.IsNullOrEmpty(name) ? OUTFILESYM.ProvisionalFileName : name;
            outfile.Target = target;
            outfile.EntryClassName = mainClassName;
            outfile.Win32ResourceFileInfo = win32Resource;
            outfile.Win32IconFileInfo = win32Icon;
            outfile.PDBFileName = pdbFileName;
            FileRootSym.AddToChildList(outfile);
            if (target != TargetType.None)
            {
                lastOutFile = outfile;
            }
            return outfile;
        }

        /// <summary>
        /// Null when a file of that name is already an input.
        /// </summary>
        internal INFILESYM CreateSourceFile(string searchName, OUTFILESYM outfile)
        {
            if (FindInfileSym(searchName) != null)
            {
                return null;
            }
            INFILESYM infile = new INFILESYM();
            infile.Name = searchName;
            infile.SetAssemblyID(UAIDConstants.Primary);
            AddInFile(infile, outfile);
            compiler.InputFileCount++;
            return infile;
        }

        /// <summary>
        /// A referenced assembly, or an added module when assemblyId is UAIDConstants.Primary. A
        /// negative id asks for a new one. A file already referenced is returned again.
        /// </summary>
        internal INFILESYM CreateMetadataFile(string fileName, int assemblyId, OUTFILESYM parent)
        {
            INFILESYM infile = FindInfileSym(fileName);
            if (infile != null && !infile.IsSource)
            {
                return infile;
            }
            infile = new INFILESYM();
            infile.Name = fileName;
            if (assemblyId == UAIDConstants.Primary)
            {
                infile.IsModule = true;
            }
            else
            {
                infile.IsAssembly = true;
            }
            infile.SetAssemblyID(assemblyId < 0 ? AllocateAssemblyID(infile) : assemblyId);
            AddInFile(infile, parent);
            return infile;
        }

        private void AddInFile(INFILESYM infile, OUTFILESYM outfile)
        {
            outfile.AddToChildList(infile);
            outfile.InputFileCount++;
            inFiles.Add(infile);
        }

        /// <summary>
        /// A resource embedded in the most recent output file; null if its logical name is taken.
        /// </summary>
        internal RESFILESYM CreateEmbeddedResourceFile(FileInfo fileInfo, string logicalName, ResourceAttributes access)
        {
            return CreateResourceFile(fileInfo, lastOutFile, logicalName, access);
        }

        /// <summary>
        /// A resource linked as its own file, held by the resource-only output outfile.
        /// </summary>
        internal RESFILESYM CreateSeparateResourceFile(FileInfo fileInfo, OUTFILESYM outfile, string logicalName, ResourceAttributes access)
        {
            return CreateResourceFile(fileInfo, outfile, logicalName, access);
        }

        private RESFILESYM CreateResourceFile(FileInfo fileInfo, OUTFILESYM outfile, string logicalName, ResourceAttributes access)
        {
            for (OUTFILESYM other = compiler.GetFirstOutFile(); other != null; other = other.NextOutputFile())
            {
                for (RESFILESYM res = other.FirstResourceFileSym(); res != null; res = res.NextResfile())
                {
                    if (res.LogicalName == (string.IsNullOrEmpty(logicalName) ? fileInfo.Name : logicalName))
                    {
                        return null;
                    }
                }
            }
            RESFILESYM resfile = new RESFILESYM();
            resfile.Set(fileInfo, logicalName);
            resfile.Accessibility = access;
            outfile.AddToChildList(resfile);
            return resfile;
        }

        /// <summary>
        /// Names an output that /out did not name: an executable after the file holding its
        /// entry point, anything else after infile; the file goes in the default output directory.
        /// </summary>
        internal void SetOutFileName(INFILESYM infile)
        {
            OUTFILESYM outfile = infile.GetOutFileSym();
            INFILESYM nameFile = (outfile.IsExe && outfile.EntryMethodSym != null ? outfile.EntryMethodSym.GetInputFile() : null) ?? infile;
            string ext = outfile.IsDLL ? ".dll" : outfile.Target == TargetType.Module ? ".netmodule" : ".exe";
            outfile.SetFileInfo(new FileInfo(Path.Combine(compiler.DefaultOutputDirectory ?? "", Path.GetFileNameWithoutExtension(nameFile.Name) + ext)));
        }
    }
}
