/*
 * Builds the location of a diagnostic from an input file symbol and an optional parse node. The
 * file name is filled whenever the file is known. Line, column, extent and the #line-mapped line
 * are filled only when the node's token index falls inside the file's lexed tokens. The node-only
 * constructor finds the file by walking up to the root node and looking up the source file of that
 * NAMESPACENODE; any other root leaves every field at its default.
 */
namespace Pelnorex
{
    /// <summary>
    /// Where a diagnostic happened: a file and, when a parse node is known, the line and column of
    /// its token, with the place #line maps it to.
    /// </summary>
    internal class ERRLOC
    {
        internal string SourceFileName;
        internal string SourceMapFileName;
        /// <summary>
        /// -1 means no line or column is known; HasLocation tests LineIndex alone, so it stays
        /// false when only a file name was set.
        /// </summary>
        internal int LineIndex = -1;
        internal int CharIndex = -1;
        internal int MappedLineIndex = -1;
        internal int Extent;

        internal ERRLOC()
        {
        }

        internal ERRLOC(INFILESYM infile, bool fullPaths) : this(infile, null, fullPaths)
        {
        }

        internal ERRLOC(BSYMMGR symmgr, BASENODE node, bool fullPaths)
        {
            BASENODE root = node;
            while (root != null && root.ParentNode != null)
            {
                root = root.ParentNode;
            }
            NAMESPACENODE ns = root as NAMESPACENODE;
            if (ns != null && ns.SourceFileInfo != null)
            {
                Set(symmgr.FindInfileSym(ns.SourceFileInfo.FullName), node, fullPaths);
            }
        }

        internal ERRLOC(INFILESYM infile, BASENODE node, bool fullPaths)
        {
            Set(infile, node, fullPaths);
        }

        private void Set(INFILESYM infile, BASENODE node, bool fullPaths)
        {
            if (infile == null)
            {
                return;
            }
            SourceFileName = infile.GetFileName(fullPaths);
            // No node, no source data or no lex data leaves only the file name set.
            LEXDATA lex = node != null && infile.SourceData != null ? infile.SourceData.LexData : null;
            if (lex == null || node.TokenIndex < 0 || node.TokenIndex >= lex.TokenCount)
            {
                return;
            }
            CSTOKEN token = lex.Tokens[node.TokenIndex];
            LineIndex = token.LineIndex;
            CharIndex = token.CharIndex;
            // The extent is the length of the token's name, or 1 for a token without a name.
            Extent = token.Name != null ? token.Name.Length : 1;
            // MapLine gives the #line-mapped line and sets SourceMapFileName through its out
            // parameter.
            MappedLineIndex = infile.SourceData.Module.MapLine(LineIndex, out SourceMapFileName);
        }

        internal bool HasLocation
        {
            get { return LineIndex >= 0; }
        }
    }
}
