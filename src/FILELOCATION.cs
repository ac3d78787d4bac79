/*
 * A location whose own file is the fixed input file given at construction.
 */
namespace Pelnorex
{
    internal class FILELOCATION : LOCATION
    {
        private readonly INFILESYM file;

        internal FILELOCATION(INFILESYM file)
        {
            this.file = file;
        }

        protected override INFILESYM OwnFile()
        {
            return file;
        }
    }
}
