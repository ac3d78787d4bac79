/*
 * A SYM subclass that carries one TYPESYM field.
 */
namespace Pelnorex
{
    internal class VARSYM : SYM
    {
        internal TYPESYM TypeSym;
    }
}
