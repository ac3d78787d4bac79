/*
 * The constructor binds the symbol to typeof(void) through SetSystemType.
 */
namespace Pelnorex
{
    internal class VOIDSYM : TYPESYM
    {
        internal VOIDSYM():
            base()
        {
            SetSystemType(typeof(void), false);
        }
    }
}
