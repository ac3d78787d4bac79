/*
 * Symbol that carries the expression node for one label.
 */
namespace Pelnorex
{
    internal class LABELSYM : SYM
    {
        internal EXPRLABEL LabelExpr;
    }
}
