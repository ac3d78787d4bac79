using System.Collections.Generic;

namespace Pelnorex
{
    /// <summary>
    /// The output files built from source: every output except the metadata root and
    /// resource-only outputs.
    /// </summary>
    internal class SourceOutFileIterator : SymIterator<OUTFILESYM>
    {
        internal OUTFILESYM Reset(COMPILER compiler)
        {
            return Start(Walk(compiler));
        }

        internal static IEnumerable<OUTFILESYM> Walk(COMPILER compiler)
        {
            for (OUTFILESYM outfile = compiler.GetFirstOutFile(); outfile != null; outfile = outfile.NextOutputFile())
            {
                if (outfile != compiler.MainSymbolManager.MetadataFileRootSym && !outfile.IsResource)
                {
                    yield return outfile;
                }
            }
        }
    }
}
