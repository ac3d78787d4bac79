/*
 * Gives each test its own temporary folder, writes source files into it, and runs the built
 * pelnorex.exe or a produced program under mono there, capturing stdout and stderr as one string.
 * Compile keeps its text in Output, and every run overwrites ExitCode, so read them before the
 * next call; Dispose deletes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Pelnorex.Tests
{
    /// <summary>
    /// Runs the built compiler under mono the way a user does, in a fresh folder.
    /// </summary>
    public class CompilerRun : IDisposable
    {
        public static readonly string Exe = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../bin/pelnorex.exe"));
        /// <summary>
        /// A fresh GUID in "N" form, 32 hex digits with no hyphens, keeps the folders of parallel
        /// runs apart.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "pelnorex-" + Guid.NewGuid().ToString("N"));
        public int ExitCode;
        public string Output;

        public CompilerRun()
        {
            Directory.CreateDirectory(Dir);
        }

        public string Write(string name, string text)
        {
            File.WriteAllText(Path.Combine(Dir, name), text);
            return name;
        }

        /// <summary>
        /// Runs a program under mono in this folder and returns what it printed.
        /// </summary>
        public string Mono(string exe, params string[] args)
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", Quote(exe, args));
            info.WorkingDirectory = Dir;
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            using (Process p = Process.Start(info))
            {
                // All of stdout comes first in the result, then all of stderr, not interleaved.
                string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
                p.WaitForExit();
                ExitCode = p.ExitCode;
                return output;
            }
        }

        public string Compile(params string[] args)
        {
            return Output = Mono(Exe, args);
        }

        private static string Quote(string exe, string[] args)
        {
            // Each part is wrapped in double quotes, so ("p.exe", ["/nologo", "a.cs"]) gives
            // "p.exe" "/nologo" "a.cs".
            string s = "\"" + exe + "\"";
            foreach (string a in args)
                s += " \"" + a + "\"";
            return s;
        }

        public void Dispose()
        {
            // A file still busy raises IOException, which is swallowed so cleanup errors don't
            // fail the test.
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }
}
