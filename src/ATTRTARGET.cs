namespace Pelnorex
{
    // The target named before an attribute section ("[assembly: ...]"); NONE when none is given,
    // UNKNOWN for a name C# does not know.
    internal enum ATTRTARGET
    {
        NONE, ASSEMBLY, MODULE, TYPE, METHOD, FIELD, PROPERTY, EVENT, PARAMETER, RETURN, TYPEVAR, UNKNOWN,
    }
}
