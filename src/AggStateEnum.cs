namespace Pelnorex
{
    /// <summary>
    /// How far an aggregate has been processed. The order matters: states are compared with
    /// &lt; and &gt;.
    /// </summary>
    internal enum AggStateEnum
    {
        None, Declared, ResolvingInheritance, Inheritance, Bounds, Defined, DefinedMembers,
        Preparing, Prepared, PreparedMembers, Compiled
    }
}
