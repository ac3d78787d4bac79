using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Pelnorex
{
    // A source file as text: read once, lexed once. Keeps what the preprocessor left (symbols, #line
    // maps, #pragma warning) and the errors found, by category, until they are taken.
    internal class TextModule
    {
        class LineMap { internal int Line, MappedLine; internal string File; }
        class Pragma { internal int Line; internal bool Disable; internal int[] Numbers; }

        internal readonly CController Controller;
        internal readonly FileInfo FileInfo;
        internal NAMETABLE Symbols;
        protected LEXDATABLOCK lexData;
        protected ERRORCATEGORY category = ERRORCATEGORY.TOKENIZATION;
        readonly List<LineMap> lineMaps = new List<LineMap>();
        readonly List<Pragma> pragmas = new List<Pragma>();
        readonly Dictionary<ERRORCATEGORY, List<CError>> errors = new Dictionary<ERRORCATEGORY, List<CError>>();

        internal TextModule(CController controller, FileInfo fileInfo)
        {
            Controller = controller;
            FileInfo = fileInfo;
        }

        internal COptionManager OptionManager { get { return Controller.OptionManager; } }

        // The file name errors carry, as ERRLOC gives it.
        internal string ErrorFileName { get { return OptionManager.FullPaths ? FileInfo.FullName : FileInfo.Name; } }

        // Reads (a BOM decides the encoding, else /codepage, else UTF-8) and lexes the file the first time
        // it is needed.
        internal LEXDATABLOCK LexData
        {
            get
            {
                if (lexData == null)
                {
                    ERRORCATEGORY saved = category;
                    category = ERRORCATEGORY.TOKENIZATION;
                    string text = "";
                    try
                    {
                        using (StreamReader reader = new StreamReader(FileInfo.FullName,
                            OptionManager.CodePage != 0 ? Encoding.GetEncoding(OptionManager.CodePage) : Encoding.UTF8, true))
                            text = reader.ReadToEnd();
                        // Two NUL characters in a row are not found in text.
                        if (text.IndexOf("\0\0", StringComparison.Ordinal) >= 0)
                        {
                            text = "";
                            CError err;
                            if (Controller.CreateError(CSCERRID.ERR_BinaryFile, new ErrArg[] { new ErrArg(FileInfo.FullName) }, out err))
                                AddError(err);
                        }
                    }
                    catch (Exception ex)
                    {
                        CError err;
                        if (Controller.CreateError(CSCERRID.ERR_NoSourceFile, new ErrArg[] { new ErrArg(FileInfo.FullName), new ErrArg(ex.Message) }, out err))
                            AddError(err);
                    }
                    Symbols = new NAMETABLE(Controller.Compiler.CCSymbolTable);
                    CTextLexer lexer = new CTextLexer(this);
                    lexer.SetInput(text, text.Length);
                    lexData = lexer.Lex();
                    category = saved;
                }
                return lexData;
            }
        }

        internal bool CreateNewError(CSCERRID id, POSDATA start, POSDATA end, params ErrArg[] args)
        {
            CError err;
            if (!Controller.CreateError(id, args, out err) || err == null) return false;
            string mapFile;
            int mapped = MapLine(start.LineIndex, out mapFile);
            POSDATA mapStart = new POSDATA(mapped, start.CharIndex), mapEnd = new POSDATA(mapped + end.LineIndex - start.LineIndex, end.CharIndex);
            if (mapped < 0)
            {
                mapStart.SetUninitialized();
                mapEnd.SetUninitialized();
            }
            err.AddLocation(ErrorFileName, start, end, mapFile, mapStart, mapEnd);
            AddError(err);
            return true;
        }

        void AddError(CError err)
        {
            List<CError> list;
            if (!errors.TryGetValue(category, out list)) errors[category] = list = new List<CError>();
            list.Add(err);
        }

        // Hands over the errors of a category, leaving out warnings #pragma warning disables.
        internal List<CError> GetErrors(ERRORCATEGORY cat)
        {
            List<CError> list, result = new List<CError>();
            if (errors.TryGetValue(cat, out list))
            {
                errors.Remove(cat);
                foreach (CError err in list)
                    if (!IsWarningDisabled(err)) result.Add(err);
            }
            return result;
        }

        // The zero-based line a #line directive maps a line to (and the file it names, or null), or -1.
        internal int MapLine(int line, out string file)
        {
            file = null;
            LineMap map = null;
            foreach (LineMap m in lineMaps)
                if (m.Line <= line) map = m;
            if (map == null || map.MappedLine < 0) return -1;
            file = map.File ?? ErrorFileName;
            return map.MappedLine + line - map.Line;
        }

        internal void AddLineMap(int line, int mappedLine, string file)
        {
            if (file == null && mappedLine >= 0 && lineMaps.Count > 0)
            {
                file = lineMaps[lineMaps.Count - 1].File; // a #line without a file keeps the one named before
            }
            lineMaps.Add(new LineMap { Line = line, MappedLine = mappedLine, File = file });
        }

        internal void AddPragma(int line, bool disable, int[] numbers)
        {
            pragmas.Add(new Pragma { Line = line, Disable = disable, Numbers = numbers });
        }

        internal bool IsWarningNumber(int number)
        {
            BCErrorInfoManager<CSCERRID>.ERRORINFO info = CSCErrorInfo.Manager.GetInfoByNumber(number);
            return info != null && info.Severity > 0;
        }

        // True when a #pragma warning before the warning's line turns it off.
        internal bool IsWarningDisabled(CError error)
        {
            string file;
            POSDATA start, end;
            if (pragmas.Count == 0 || CSCErrorInfo.Manager.GetSeverity(error.ErrorID) <= 0
                || !error.GetUnmappedLocationAt(0, out file, out start, out end) || start == null)
                return false;
            int number = CSCErrorInfo.Manager.GetErrorNumber(error.ErrorID);
            bool off = false;
            foreach (Pragma p in pragmas)
                if (p.Line < start.LineIndex && (p.Numbers == null || Array.IndexOf(p.Numbers, number) >= 0))
                    off = p.Disable;
            return off;
        }

        // Whether a conditional-compilation symbol is defined at the end of the file.
        internal bool IsSymbolDefined(string symbol)
        {
            return LexData != null && Symbols.IsDefined(symbol);     // LexData runs the preprocessor first
        }
    }
}
