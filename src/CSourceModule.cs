using System.IO;

namespace Pelnorex
{
    // A source file to parse: lexed once (TextModule), parsed once, bodies included, by a CSourceParser;
    // the compiler reaches it through CSourceData.
    internal class CSourceModule : TextModule
    {
        CSourceData sourceData;
        BASENODE tree;
        bool parsed;

        internal CSourceModule(CController controller, FileInfo fileInfo)
            : base(controller, fileInfo)
        {
        }

        internal CSourceData GetSourceData(bool create)
        {
            if (sourceData == null && create) sourceData = new CSourceData(this);
            return sourceData;
        }

        internal bool ParseTopLevel(out BASENODE node)
        {
            if (!parsed)
            {
                parsed = true;
                LEXDATABLOCK lex = LexData;    // lexing errors stay TOKENIZATION
                category = ERRORCATEGORY.TOPLEVELPARSE;
                tree = new CSourceParser(this).ParseSourceModule();
                NAMESPACENODE ns = tree as NAMESPACENODE;
                if (ns != null) ns.SourceFileInfo = FileInfo;
            }
            node = tree;
            return tree != null;
        }

        // Gives the parser the lexed tokens, source and lines themselves, not copies.
        internal bool UnsafeGetLexData(LEXDATA lex)
        {
            LEXDATABLOCK data = LexData;
            lex.InitTokens(data.Tokens);
            lex.InitSource(data.SourceText);
            lex.InitLineOffsets(data.LineList);
            lex.InitTransition(data.TransitionLineList);
            lex.InitRegion(data.RegionStartList, data.RegionEndList);
            lex.IdentDictionary = data.IdentDictionary;
            return true;
        }

        // The compiler looks nodes up through symbols, so it keeps no table of keyed nodes.
        internal void AddToNodeTable(BASENODE node)
        {
        }

        // CParser parses member bodies with the top level, so node already holds its body.
        internal CInteriorTree GetInteriorParseTree(CSourceData data, BASENODE node)
        {
            return new CInteriorTree(node);
        }
    }
}
