/*
 * Declares the hooks through which binding reports to a host. They cover statement-boundary tests
 * on parse nodes, delimiter creation, a post-binding pass over each block that gives every
 * expression a bit set, the resolution of using directives, and checks for names that could be
 * simplified.
 */
namespace Pelnorex
{
    /// <summary>
    /// Callbacks a host may receive while method bodies are bound.
    /// </summary>
    internal interface ICompileCallback
    {
        bool IsStartStatementNode(BASENODE node);
        bool IsEndStatementNode(BASENODE node);
        void DelimCreated(EXPRDELIM delim);
        void StartPostBinding(EXPRBLOCK block);
        void ProcessExpression(EXPR expr, BitSet bset);
        void EndPostBinding(EXPRBLOCK block);
        void ResolvedUsingNode(NSDECLSYM nsDeclSym, USINGNODE usingNode, SYM sym);
        void BoundToUsing(NSDECLSYM nsDeclSym, SYM sym);
        bool CheckForNameSimplification();
        void CanSimplifyName(CSourceData data, BINOPNODE node);
        void CanSimplifyNameToPredefinedType(CSourceData data, BASENODE node, TYPESYM typeSym);
    }
}
