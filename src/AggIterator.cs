using System.Collections.Generic;

namespace Pelnorex
{
    /// <summary>
    /// The aggregates declared in one source file, outer types before the types nested in
    /// them. A partial type is visited only from the file of its first declaration.
    /// </summary>
    internal class AggIterator : SymIterator<AGGSYM>
    {
        internal AGGSYM Reset(INFILESYM infile)
        {
            List<AGGSYM> aggs = new List<AGGSYM>();
            Collect(infile.RootNsDeclSym, aggs);
            return Start(aggs);
        }

        private static void Collect(DECLSYM decl, List<AGGSYM> aggs)
        {
            if (decl == null)
            {
                return;
            }
            if (decl.IsAGGDECLSYM && decl.IsFirst)
            {
                aggs.Add((decl as AGGDECLSYM).AggSym);
            }
            for (SYM child = decl.FirstChildSym; child != null; child = child.NextSym)
            {
                if (child is DECLSYM)
                {
                    Collect(child as DECLSYM, aggs);
                }
            }
        }
    }
}
