using System.Linq;

namespace Pelnorex
{
    /// <summary>
    /// The source files of every output file built from source.
    /// </summary>
    internal class SourceFileIterator : SymIterator<INFILESYM>
    {
        internal INFILESYM Reset(COMPILER compiler)
        {
            return Start(SourceOutFileIterator.Walk(compiler).SelectMany(InFileIterator.Walk).Where(infile => infile.IsSource));
        }
    }
}
