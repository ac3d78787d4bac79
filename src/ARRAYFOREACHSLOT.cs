/*
 * Groups two EXPRWRAP fields and two EXPRLABEL fields and has no behaviour of its own.
 */
namespace Pelnorex
{
    /*
     *  ARRAYFOREACHSLOT
     */
    class ARRAYFOREACHSLOT
    {
        internal EXPRWRAP LimitWrapExpr;
        internal EXPRWRAP CurrentWrapExpr;
        internal EXPRLABEL BodyLabelExpr;
        internal EXPRLABEL TestLabelExpr;
    }
}
