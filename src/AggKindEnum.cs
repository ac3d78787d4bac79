/*
 * Lists the kinds of aggregate type, with Unknown as the enum's default value.
 */
namespace Pelnorex
{
    internal enum AggKindEnum
    {
        Unknown, Class, Delegate, Interface, Struct, Enum
    }
}
