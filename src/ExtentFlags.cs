namespace Pelnorex
{
    [System.Flags]
    internal enum ExtentFlags
    {
        NONE = 0,
        PREFER_LEFT_NODE = 1,   // of two adjacent nodes sharing a boundary, take the left one
    }
}
