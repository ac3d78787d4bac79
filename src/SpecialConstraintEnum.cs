namespace Pelnorex
{
    [System.Flags]
    internal enum SpecialConstraintEnum
    {
        None = 0, Reference = 1, Value = 2, New = 4
    }
}
