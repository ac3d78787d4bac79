namespace Pelnorex
{
    /// <summary>
    /// An entry of COMPILER's location stack, linked through PreviousLocation. GetFile falls back
    /// to the nearest earlier entry that knows its file.
    /// </summary>
    internal abstract class LOCATION
    {
        internal LOCATION PreviousLocation;

        internal virtual SYM GetSymbol()
        {
            return null;
        }

        internal virtual BASENODE GetNode()
        {
            return null;
        }

        protected virtual INFILESYM OwnFile()
        {
            return null;
        }

        internal INFILESYM GetFile()
        {
            for (LOCATION loc = this; loc != null; loc = loc.PreviousLocation)
            {
                INFILESYM file = loc.OwnFile();
                if (file != null)
                {
                    return file;
                }
            }
            return null;
        }
    }
}
