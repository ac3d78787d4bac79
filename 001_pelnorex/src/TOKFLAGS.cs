namespace Pelnorex
{
    // Flags of one lexed token (CSTOKEN.TokenFlags).
    [System.Flags]
    internal enum TOKFLAGS
    {
        NONE = 0,
        UNTERMINATED = 2,   // string or char literal without its closing quote
    }
}
