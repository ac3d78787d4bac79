/*
 * Stores an imported token and an emitted token for a symbol whose parent is its module.
 */
namespace Pelnorex
{
    internal class MODOPTSYM : SYM
    {
        internal int ImportedToken;
        internal int EmittedToken;
        internal MODULESYM ModuleSym
        {
            get { return ParentSym as MODULESYM; }
        }
    }
}
