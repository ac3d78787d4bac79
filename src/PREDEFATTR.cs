namespace Pelnorex
{
    /// <summary>
    /// Attributes the compiler gives a meaning to. PredefType.InfoTable maps a predefined type to
    /// its attribute.
    /// </summary>
    internal enum PREDEFATTR
    {
        UNKNOWN,
        ASSEMBLYFLAGS,
        ATTRIBUTEUSAGE,
        CLSCOMPLIANT,
        COCLASS,
        COMIMPORT,
        COMPILATIONRELAXATIONS,
        COMPILERGENERATED,
        CONDITIONAL,
        DEBUGGABLE,
        DEFAULTCHARSET,
        DEFAULTMEMBER,
        DEFAULTVALUE,
        DELAYSIGN,
        DLLIMPORT,
        EXTENSION,
        FIELDOFFSET,
        FIXED,
        FRIENDASSEMBLY,
        GUID,
        IN,
        KEYFILE,
        KEYNAME,
        MARSHALAS,
        NAME,
        OBSOLETE,
        OUT,
        PARAMARRAY,
        RUNTIMECOMPATIBILITY,
        STRUCTLAYOUT,
        TYPEFORWARDER,
        UNMANAGEDFUNCTIONPOINTER,
        COUNT
    }
}
