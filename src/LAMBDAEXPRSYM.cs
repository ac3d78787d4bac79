/*
 * An empty subclass of ANONMETHSYM, and so also a TYPESYM.
 */
namespace Pelnorex
{
    internal class LAMBDAEXPRSYM : ANONMETHSYM
    {
    }
}
