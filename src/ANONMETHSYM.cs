/*
 * Declares an empty TYPESYM subclass that adds no members.
 */
namespace Pelnorex
{
    internal class ANONMETHSYM : TYPESYM
    {
    }
}
