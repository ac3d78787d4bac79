namespace Pelnorex
{
    /// <summary>
    /// Operator data of a compound operation node (EXPRMULTI); the binder lowers compound
    /// operations into plain assignments, so it carries nothing yet.
    /// </summary>
    internal class MultiOpInfo
    {
    }
}
