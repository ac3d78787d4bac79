namespace Pelnorex
{
    internal class AGGINFO
    {
        internal bool HasStructLayout;
        // If the aggregate has an explicit layout
        internal bool HasExplicitLayout;
        internal bool HasUUID;
        internal bool IsComImport;
    }
}
