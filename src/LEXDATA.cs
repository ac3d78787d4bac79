using System.Collections.Generic;

namespace Pelnorex
{
    // The result of lexing one source text: the significant tokens (comments and skipped text left out,
    // the last one is ENDFILE), the source, the offset of each line's first character, the identifiers,
    // and the lines of #if/#elif/#else/#endif (transitions) and of #region/#endregion.
    internal class LEXDATA
    {
        internal CSTOKEN[] Tokens = new CSTOKEN[0];
        internal string SourceText = "";
        internal List<int> LineList = new List<int>();
        internal List<int> TransitionLineList = new List<int>();
        internal List<int> RegionStartList = new List<int>();
        internal List<int> RegionEndList = new List<int>();
        internal CIdentDictionary IdentDictionary = new CIdentDictionary();

        internal int TokenCount { get { return Tokens.Length; } }

        internal void InitTokens(CSTOKEN[] tokens) { Tokens = tokens; }
        internal void InitSource(string text) { SourceText = text; }
        internal void InitLineOffsets(List<int> lines) { LineList = lines; }
        internal void InitTransition(List<int> lines) { TransitionLineList = lines; }
        internal void InitRegion(List<int> starts, List<int> ends) { RegionStartList = starts; RegionEndList = ends; }

        internal void CloneTokenStream(int first, int count, out CSTOKEN[] tokens)
        {
            tokens = new CSTOKEN[count];
            for (int i = 0; i < count; ++i)
            {
                CSTOKEN src = Tokens[first + i];
                tokens[i] = new CSTOKEN().Assign(src);
                src.CloneOverhead(tokens[i]);
            }
        }

        internal void CloneTo(LEXDATA clone)
        {
            CSTOKEN[] tokens;
            CloneTokenStream(0, TokenCount, out tokens);
            clone.InitTokens(tokens);
            clone.InitSource(SourceText);
            clone.InitLineOffsets(new List<int>(LineList));
            clone.InitTransition(new List<int>(TransitionLineList));
            clone.InitRegion(new List<int>(RegionStartList), new List<int>(RegionEndList));
            clone.IdentDictionary.Clear();
            clone.IdentDictionary.CopyContentsFrom(IdentDictionary);
        }
    }
}
