namespace Pelnorex
{
    /// <summary>
    /// One argument of a diagnostic: a value of the kind ErrorArgumentKind names. COMPILER turns it
    /// into the text put in the message.
    /// </summary>
    internal class ErrArg
    {
        internal ErrArgKindEnum ErrorArgumentKind;
        internal ErrArgFlagsEnum ErrorArgumentFlags;
        internal int Int;
        internal object Ptr;
        internal string Str;
        internal ResNo ResNo;

        internal ErrArg(int n)
        {
            ErrorArgumentKind = ErrArgKindEnum.Int;
            Int = n;
        }

        internal ErrArg(string str)
        {
            ErrorArgumentKind = ErrArgKindEnum.Str;
            Str = str;
        }

        internal ErrArg(ResNo resNo)
        {
            ErrorArgumentKind = ErrArgKindEnum.ResNo;
            ResNo = resNo;
        }
    }
}
