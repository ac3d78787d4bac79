using System;

namespace Pelnorex
{
	// This module provides an implementation of the IConsole interface suitable
	// for the C# compiler.  Right now it just writes to the Console object.

	// desc: implementation of IConsole
	// called by: CSCModule.Message()
	// Note 1: called only if the compilation is run from the command line
	// Note 2: currently, it just writes to the console object
	public class SystemConsole : IConsole
	{
		/// <summary>
		/// Read from the console on each access, so a resized window is reflected.
		/// </summary>
		public int Width { get { return Console.WindowWidth; } }

		public void Write(string str)
		{
			lock(lockObject)
			{
				Console.Write(str);
			}
		}
        
		public void WriteLine()
		{
			lock(lockObject)
			{
				Console.WriteLine();
			}
		}

		public void WriteLine(string str)
		{
			lock(lockObject)
			{
				Console.WriteLine(str);
			}
		}
		/// <summary>
		/// Static, so every instance shares one lock and whole writes from different threads never
		/// interleave.
		/// </summary>
		static object lockObject = new object();
	} // public class SystemConsole

	// desc: writes the banner, usage text and diagnostics of a tool to an IConsole
	internal abstract class ConsoleOutput
	{
		protected IConsole console;
		protected string errorPrefix;

		internal ConsoleOutput(IConsole cons)
		{
			console = cons;
		}

		internal string ErrorPrefix { get { return errorPrefix; } }

		internal virtual int ConsoleWidth { get { return console.Width; } }

		internal virtual void PrintBanner()
		{
		}

		internal void PrintInternal(string str, bool newLine)
		{
			if (newLine)
				console.WriteLine(str);
			else
				console.Write(str);
		}

		internal void WriteLine()
		{
			console.WriteLine();
		}

		internal void PrintError(CError error)
		{
			console.WriteLine(error.ToString());
		}

		/// <summary>
		/// Writes "syntax  description" with the description wrapped at the console's width and
		/// indented under its column. Without a usable width, 80 columns are assumed.
		/// </summary>
		internal void PrintOption(string syntax, string description, int column)
		{
			int width;
			try { width = ConsoleWidth; } catch (System.Exception) { width = 0; }
			if (width < column + 20)
				width = 80;
			System.Text.StringBuilder line = new System.Text.StringBuilder(syntax.PadRight(column));
			if (syntax.Length >= column)
			{
				console.WriteLine(syntax);
				line.Length = 0;
				line.Append(' ', column);
			}
			foreach (string word in (description ?? "").Split(' '))
			{
				if (line.Length > column && line.Length + 1 + word.Length >= width)
				{
					console.WriteLine(line.ToString());
					line.Length = 0;
					line.Append(' ', column);
				}
				if (line.Length > column)
					line.Append(' ');
				line.Append(word);
			}
			console.WriteLine(line.ToString().TrimEnd());
		}
	}

	// desc: implementation of ConsoleOutput
	// called by: CSCModule.CscConsoleMessage()
	// Note: Error Message formatted, and used for an instance of CscConsoleOutput
	internal class CscConsoleOutput : ConsoleOutput
	{
		internal override int ConsoleWidth { get { return Console.WindowWidth; } }

		// desc: sets the prefix 'CS' in ErrorString()
		// called by: CSCModule.CscConsoleMessage()
		internal CscConsoleOutput (IConsole cons) : base(cons)
		{
			errorPrefix = "CS";
			return;
		} // CscConsoleOutput.CscConsoleOutput()

		// desc: prints the fronting banner at start
		// called by: CSCWindow.PrintARGS()
		internal override void PrintBanner()
		{
			string sVersion = "2.0.0001";
			Version ver = Environment.Version;

			this.PrintInternal ("Microsoft (R) Shared Source CLI C# Compiler version ", false);
			this.PrintInternal (sVersion, true);
			// Only the major and minor parts of the running runtime's version are shown; for
			// example, 4.0.30319 prints as 4.0.
			this.PrintInternal (string.Format("for Microsoft (R) .NET Framework version {0}.{1}", ver.Major, ver.Minor), true);
			this.PrintInternal ("Copyright (C) Microsoft Corporation. All rights reserved.", true);
			// A blank line separates the banner from the output that follows.
			this.WriteLine();
		} // CscConsoleOutput.PrintBanner()
    } // class CscConsoleOutput

	// desc: implementation of ConsoleOutput
	// called by: CSCModule.ALinkConsoleMessage()
	// Note: Error Message formatted, and used for an instance of ALinkConsoleOutput
	internal class ALinkConsoleOutput : ConsoleOutput
	{
		// desc: sets the prefix 'ALINK' in ErrorString()
		// called by: CSCModule.ALinkConsoleMessage()
		internal ALinkConsoleOutput (IConsole cons) : base(cons)
		{
			errorPrefix = "ALINK";
			return;
		}
    } // class ALinkConsoleOutput
} // namespace Pelnorex
