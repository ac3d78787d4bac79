/*
 * Holds three references gathered for one scope, with no behavior of its own.
 */
namespace Pelnorex
{
    internal class AnonScopeInfo
    {
        internal AnonMethInfo FirstAnonymousMethodInfo;
        internal AGGSYM HoistedAggSym;
        internal EXPRLOCAL LocalExpr;
    }
}
