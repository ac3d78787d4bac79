/*
 * A location that records only a compilation stage.
 */
namespace Pelnorex
{
    internal class STAGELOCATION : LOCATION
    {
        internal readonly COMPILER.STAGE Stage;

        internal STAGELOCATION(COMPILER.STAGE stage)
        {
            Stage = stage;
        }
    }
}
