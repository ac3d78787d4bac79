namespace Pelnorex
{
    // Flags of one lexed token (CSTOKEN.TokenFlags).
    [System.Flags]
    internal enum TOKFLAGS
    {
        NONE = 0,
        UNTERMINATED = 2,   // string or char literal without its closing quote
        AFTERERROR = 4,     // a lexing error (bad character, comment or directive) comes just before
    }
}
