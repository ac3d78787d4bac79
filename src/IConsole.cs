namespace Pelnorex
{
    /// <summary>
    /// Where the compiler writes its banner, usage and diagnostics.
    /// </summary>
    public interface IConsole
    {
        int Width { get; }
        void Write(string str);
        void WriteLine();
        void WriteLine(string str);
    }
}
