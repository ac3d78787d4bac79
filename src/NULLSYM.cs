/*
 * Declares an empty TYPESYM subclass with no members of its own.
 */
namespace Pelnorex
{
    internal class NULLSYM : TYPESYM
    {
    }
}
