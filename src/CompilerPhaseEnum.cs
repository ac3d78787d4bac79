namespace Pelnorex
{
    /// <summary>
    /// Phases of COMPILER.CompileAll, in the order they run.
    /// </summary>
    internal enum CompilerPhaseEnum
    {
        None, Init, DeclareTypes, ImportTypes, InitPredefTypes, ResolveInheritance, DefineBounds,
        DefineMembers, EvalConstants, Prepare, PostPrepare, CompileMembers
    }
}
