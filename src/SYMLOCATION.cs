/*
 * A location given by a symbol: its node comes from GetSomeParseTree and its file from
 * GetSomeInputFile, and both are null when the symbol is null.
 */
namespace Pelnorex
{
    internal class SYMLOCATION : LOCATION
    {
        private readonly SYM sym;

        internal SYMLOCATION(SYM sym)
        {
            this.sym = sym;
        }

        internal override SYM GetSymbol()
        {
            return sym;
        }

        internal override BASENODE GetNode()
        {
            return sym == null ? null : sym.GetSomeParseTree();
        }

        protected override INFILESYM OwnFile()
        {
            return sym == null ? null : sym.GetSomeInputFile();
        }
    }
}
