/*
 * Turns the command-line words into option fields and into the CInputSet. ProcessCommandLine first
 * expands @response files into one flat word list, then hands each word to ProcessOption or to
 * AddSourceFiles. Every problem goes to the controller, and success means the controller's error
 * count did not grow. The signing options are kept as plain values and become assembly attributes
 * only when AddAssemblyAttributes is later called with a COMPILER. PrintUsage is static and walks
 * the usage table without using any parsed state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Pelnorex
{
    /// <summary>
    /// Reads the command line (with @response files) into the options and the input set, and
    /// prints the usage text.
    /// </summary>
    internal class COptionManager
    {
        internal bool NoLogo;
        internal bool ShowHelp;
        internal bool FullPaths;
        internal bool NoStdLib;
        internal bool CheckOverflow;
        internal bool Unsafe;
        internal bool Optimize;
        internal bool GenerateDebugInfo;
        internal bool DelaySign;
        /// <summary>
        /// Records that /delaysign was given at all, so that an explicit /delaysign- still produces
        /// an attribute with false while omitting the option produces none.
        /// </summary>
        internal bool DelaySignSet;
        /// <summary>
        /// The level stays 4 unless /warn or /w sets a value between 0 and 4.
        /// </summary>
        internal int WarningLevel = 4;
        internal bool WarnAsErrorAll;
        internal List<int> NoWarnList = new List<int>();
        internal List<int> WarnAsErrorList = new List<int>();
        internal List<int> WarnNotAsErrorList = new List<int>();
        /// <summary>
        /// Each entry is {alias, file}; a reference given without an alias is stored with "" as its
        /// alias.
        /// </summary>
        internal List<string[]> ImportList = new List<string[]>();
        internal List<string> ModuleList = new List<string>();
        internal List<string> LibPathList = new List<string>();
        internal List<string> DefineList = new List<string>();
        internal LangVersionEnum LangVersion = LangVersionEnum.Default;
        internal PlatformEnum Platform = PlatformEnum.AnyCPU;
        internal string ModuleAssemblyName;
        internal string KeyFile;
        internal string KeyContainer;
        internal int CodePage;
        internal CInputSet InputSet = new CInputSet();

        private CController controller;
        /// <summary>
        /// Full paths of the response files already read during this run, used to refuse reading
        /// one twice.
        /// </summary>
        private List<string> responseFiles = new List<string>();

        internal bool IsLangVersionDefault
        {
            get { return LangVersion == LangVersionEnum.Default; }
        }

        internal bool IsLangVersionECMA1
        {
            get { return LangVersion == LangVersionEnum.ECMA1; }
        }

        internal COptionManager(CController controller)
        {
            this.controller = controller;
        }

        /// <summary>
        /// /keyfile, /keycontainer and /delaysign become the assembly attributes that set the
        /// assembly's key, as if the source had them.
        /// </summary>
        internal void AddAssemblyAttributes(COMPILER compiler)
        {
            // Each option given becomes one assembly attribute whose single positional argument is
            // the option's value.
            if (KeyFile != null)
                AddAssemblyAttribute(compiler, "System.Reflection.AssemblyKeyFileAttribute", KeyFile);
            if (KeyContainer != null)
                AddAssemblyAttribute(compiler, "System.Reflection.AssemblyKeyNameAttribute", KeyContainer);
            if (DelaySignSet)
                AddAssemblyAttribute(compiler, "System.Reflection.AssemblyDelaySignAttribute", DelaySign);
        }

        private static void AddAssemblyAttribute(COMPILER compiler, string attributeName, object value)
        {
            GLOBALATTRSYM attr = compiler.MainSymbolManager.CreateGlobalSym(SYMKIND.GLOBALATTRSYM, attributeName, null) as GLOBALATTRSYM;
            attr.ElementKind = AttributeTargets.Assembly;
            attr.AttributeName = attributeName;
            attr.PositionalArguments = new object[] { value };
            compiler.AddAssemblyAttribute(attr);
        }

        /// <summary>
        /// Reads every argument; each mistake is reported through the controller. Returns false when
        /// an error was reported.
        /// </summary>
        internal bool ProcessCommandLine(string[] args)
        {
            // Takes a snapshot of the error count, so that only errors reported during this call
            // decide the result.
            int errors = controller.CountOfReportedErrors;
            List<string> list = new List<string>();
            ExpandResponseFiles(args, list);
            foreach (string arg in list)
            {
                // On Unix a path may begin with '/': one that names a file or holds a second '/'
                // is a file unless it is an option.
                if (arg.Length > 1 && (arg[0] == '-' || arg[0] == '/' && (IsOptionName(arg) || !File.Exists(arg) && arg.IndexOf('/', 1) < 0)))
                {
                    ProcessOption(arg);
                }
                else
                {
                    AddSourceFiles(arg, false);
                }
            }
            // ERR_NoSources is reported only when nothing else failed and help was not asked for,
            // so a bad switch does not also produce a no-sources error.
            if (errors == controller.CountOfReportedErrors && !ShowHelp && InputSet.SourceFileDictionary.Count == 0)
            {
                controller.ReportError(CSCERRID.ERR_NoSources);
            }
            return errors == controller.CountOfReportedErrors;
        }

        private void ExpandResponseFiles(string[] args, List<string> list)
        {
            foreach (string arg in args)
            {
                if (!arg.StartsWith("@"))
                {
                    list.Add(arg);
                    continue;
                }
                // Surrounding double quotes are removed, so @"my args.rsp" opens my args.rsp.
                string name = arg.Substring(1).Trim('"');
                string full;
                string text;
                try
                {
                    full = Path.GetFullPath(name);
                    text = File.ReadAllText(full);
                }
                catch (Exception)
                {
                    controller.ReportError(CSCERRID.ERR_OpenResponseFile, new ErrArg(name));
                    continue;
                }
                // Files are compared by full path. A file named twice, or a file that names
                // itself, is reported instead of being read again, so the recursion always ends.
                if (responseFiles.Contains(full))
                {
                    controller.ReportError(CSCERRID.ERR_DuplicateResponseFile, new ErrArg(name));
                    continue;
                }
                responseFiles.Add(full);
                List<string> words = new List<string>();
                // Lines are split at '\n' only; a trailing '\r' is white space, so SplitWords
                // drops it.
                foreach (string line in text.Split('\n'))
                {
                    // Lines whose first non-blank character is '#' are skipped.
                    if (!line.TrimStart().StartsWith("#"))
                    {
                        SplitWords(line, words);
                    }
                }
                ExpandResponseFiles(words.ToArray(), list);
            }
        }

        /// <summary>
        /// Splits a line at white space; double quotes group words and are dropped.
        /// </summary>
        private static void SplitWords(string line, List<string> words)
        {
            StringBuilder word = new StringBuilder();
            // The flag any records that a word has begun, so a bare "" still yields an empty word.
            // For example, a "b c"d gives the words a and b cd.
            bool quoted = false, any = false;
            foreach (char ch in line)
            {
                if (ch == '"')
                {
                    quoted = !quoted;
                    any = true;
                }
                else if (!quoted && char.IsWhiteSpace(ch))
                {
                    if (any)
                        words.Add(word.ToString());
                    word.Length = 0;
                    any = false;
                }
                else
                {
                    word.Append(ch);
                    any = true;
                }
            }
            if (any)
                words.Add(word.ToString());
        }

        /// <summary>
        /// Names accepted as options after the leading '-' or '/' has been dropped; IsOptionName
        /// also uses this list to decide whether a word beginning with '/' is an option.
        /// </summary>
        private static readonly string[] optionNames =
        {
            "?", "help", "nologo", "out", "target", "t", "main", "m", "reference", "r", "addmodule", "lib", "nostdlib",
            "define", "d", "warn", "w", "nowarn", "warnaserror", "fullpaths", "checked", "unsafe", "optimize", "o",
            "debug", "langversion", "platform", "resource", "res", "linkresource", "linkres", "win32res", "win32icon",
            "keyfile", "keycontainer", "delaysign", "moduleassemblyname", "codepage", "baseaddress", "filealign", "pdb", "recurse",
        };

        /// <summary>
        /// Options whose empty value is reported as a missing file (ERR_NoFileSpec) rather than as
        /// a missing string.
        /// </summary>
        private static readonly string[] fileOptionNames =
        {
            "out", "reference", "r", "addmodule", "lib", "resource", "res", "linkresource", "linkres", "win32res",
            "win32icon", "keyfile", "pdb", "recurse",
        };

        /// <summary>
        /// Drops the first character, splits at the first ':', lowercases only the name, and moves
        /// a trailing '+' or '-' into sign, which is ' ' when neither is present. For example,
        /// "/Debug+:Full" gives name "debug", sign '+' and value "Full", whose case is kept.
        /// </summary>
        private static string OptionName(string arg, out string value, out char sign)
        {
            string body = arg.Substring(1);
            int colon = body.IndexOf(':');
            value = colon >= 0 ? body.Substring(colon + 1) : null;
            string name = (colon >= 0 ? body.Substring(0, colon) : body).ToLowerInvariant();
            sign = ' ';
            if (name.EndsWith("+") || name.EndsWith("-"))
            {
                sign = name[name.Length - 1];
                name = name.Substring(0, name.Length - 1);
            }
            return name;
        }

        private static bool IsOptionName(string arg)
        {
            string value;
            char sign;
            return Array.IndexOf(optionNames, OptionName(arg, out value, out sign)) >= 0;
        }

        private void ProcessOption(string arg)
        {
            string value;
            char sign;
            string name = OptionName(arg, out value, out sign);
            // No sign counts as on, so /unsafe and /unsafe+ both set Unsafe.
            bool on = sign != '-';
            // Keeps the prefix the user typed in front of the lowercased name, for use in error
            // messages, for example "-warn".
            string switchName = arg.Substring(0, 1) + name;

            switch (name)
            {
                case "?":
                case "help":
                case "nologo":
                case "fullpaths":
                    // These switches accept neither a value nor a sign: /help- and /nologo:x are
                    // bad switches.
                    if (value != null || sign != ' ')
                    {
                        controller.ReportError(CSCERRID.ERR_BadSwitch, new ErrArg(arg));
                        return;
                    }
                    if (name == "nologo")
                        NoLogo = true;
                    else if (name == "fullpaths")
                        FullPaths = true;
                    else
                        ShowHelp = true;
                    return;
                case "nostdlib":
                case "checked":
                case "unsafe":
                case "optimize":
                case "o":
                case "delaysign":
                    if (value != null)
                    {
                        controller.ReportError(CSCERRID.ERR_BadSwitch, new ErrArg(arg));
                        return;
                    }
                    if (name == "nostdlib")
                        NoStdLib = on;
                    else if (name == "checked")
                        CheckOverflow = on;
                    else if (name == "unsafe")
                        Unsafe = on;
                    else if (name == "delaysign")
                    {
                        DelaySign = on;
                        DelaySignSet = true;
                    }
                    else
                        Optimize = on;
                    return;
                case "debug":
                    if (value == null)
                    {
                        GenerateDebugInfo = on;
                    }
                    else if (sign == ' ' && value.Length > 0)
                    {
                        // The value is compared ignoring case. Both full and pdbonly only turn
                        // debug info on; they are not told apart.
                        if (string.Compare(value, "full", true) == 0 || string.Compare(value, "pdbonly", true) == 0)
                            GenerateDebugInfo = true;
                        else
                            controller.ReportError(CSCERRID.ERR_BadDebugType, new ErrArg(value));
                    }
                    else
                        break;
                    return;
                case "warnaserror":
                    if (value == null)
                    {
                        WarnAsErrorAll = on;
                        return;
                    }
                    // Each number moves between the two lists, so the last switch wins. After
                    // /warnaserror+:168 and then /warnaserror-:168, 168 is only in
                    // WarnNotAsErrorList.
                    foreach (int n in ReadWarningNumbers(value, switchName))
                    {
                        (on ? WarnAsErrorList : WarnNotAsErrorList).Add(n);
                        (on ? WarnNotAsErrorList : WarnAsErrorList).Remove(n);
                    }
                    return;
            }

            // Every option handled past this point takes no '+' or '-'.
            if (sign != ' ')
            {
                controller.ReportError(CSCERRID.ERR_BadSwitch, new ErrArg(arg));
                return;
            }
            // Each name IsSimpleSwitch accepts has already returned in the first switch, so value
            // is non-null from here on. An unknown name is reported with the whole word, and a
            // known name with no value is reported with switchName.
            if (Array.IndexOf(optionNames, name) < 0 || (value == null && !IsSimpleSwitch(name)))
            {
                controller.ReportError(Array.IndexOf(optionNames, name) < 0 ? CSCERRID.ERR_BadSwitch : CSCERRID.ERR_SwitchNeedsString, new ErrArg(Array.IndexOf(optionNames, name) < 0 ? arg : switchName));
                return;
            }
            if (value.Length == 0)
            {
                controller.ReportError(Array.IndexOf(fileOptionNames, name) >= 0 ? CSCERRID.ERR_NoFileSpec : CSCERRID.ERR_SwitchNeedsString, new ErrArg(switchName));
                return;
            }

            switch (name)
            {
                case "out":
                    // Only the name part is stored as the output name, while the FileInfo keeps
                    // the full path.
                    InputSet.OutputFileName = Path.GetFileName(value);
                    InputSet.OutputFileInfo = GetFileInfo(value);
                    break;
                case "target":
                case "t":
                    switch (value.ToLowerInvariant())
                    {
                        case "exe": InputSet.Target = TargetType.Exe; break;
                        case "winexe": InputSet.Target = TargetType.WinExe; break;
                        case "library": InputSet.Target = TargetType.Library; break;
                        case "module": InputSet.Target = TargetType.Module; break;
                        default: controller.ReportError(CSCERRID.FTL_InvalidTarget); break;
                    }
                    break;
                case "recurse":
                    // The value is a path pattern that is searched in all subfolders.
                    AddSourceFiles(value, true);
                    break;
                case "main":
                case "m":
                    InputSet.MainClassName = value;
                    break;
                case "reference":
                case "r":
                    AddReferences(value);
                    break;
                case "addmodule":
                    ModuleList.AddRange(SplitList(value));
                    break;
                case "lib":
                    LibPathList.AddRange(SplitList(value));
                    break;
                case "define":
                case "d":
                    DefineList.AddRange(SplitList(value));
                    break;
                case "warn":
                case "w":
                    int level;
                    if (int.TryParse(value, out level) && level >= 0 && level <= 4)
                        WarningLevel = level;
                    else
                        controller.ReportError(CSCERRID.ERR_BadWarningLevel);
                    break;
                case "nowarn":
                    NoWarnList.AddRange(ReadWarningNumbers(value, switchName));
                    break;
                case "langversion":
                    switch (value.ToLowerInvariant())
                    {
                        // "3" is treated as the same setting as "default".
                        case "default": case "3": LangVersion = LangVersionEnum.Default; break;
                        case "iso-1": LangVersion = LangVersionEnum.ECMA1; break;
                        case "iso-2": LangVersion = LangVersionEnum.ECMA2; break;
                        default: controller.ReportError(CSCERRID.ERR_BadCompatMode, new ErrArg(value)); break;
                    }
                    break;
                case "platform":
                    switch (value.ToLowerInvariant())
                    {
                        case "anycpu": Platform = PlatformEnum.AnyCPU; break;
                        case "x86": Platform = PlatformEnum.x86; break;
                        case "itanium": Platform = PlatformEnum.Itanium; break;
                        case "x64": Platform = PlatformEnum.x64; break;
                        default: controller.ReportError(CSCERRID.ERR_BadPlatformType, new ErrArg(value)); break;
                    }
                    break;
                case "resource":
                case "res":
                case "linkresource":
                case "linkres":
                    // The names resource and res embed the file; linkresource and linkres only
                    // link it.
                    AddResource(value, name.StartsWith("res"));
                    break;
                case "win32res":
                    InputSet.Win32ResourceFileInfo = GetFileInfo(value);
                    break;
                case "win32icon":
                    InputSet.Win32IconFileInfo = GetFileInfo(value);
                    break;
                case "keyfile":
                    KeyFile = value;
                    break;
                case "keycontainer":
                    KeyContainer = value;
                    break;
                case "moduleassemblyname":
                    ModuleAssemblyName = value;
                    break;
                case "pdb":
                    InputSet.PDBFileName = value;
                    break;
                case "codepage":
                    // TryParse writes CodePage even when it fails. A number is accepted only if
                    // Encoding.GetEncoding knows it.
                    if (!int.TryParse(value, out CodePage) || !IsCodePage(CodePage))
                        controller.ReportError(CSCERRID.FTL_BadCodepage, new ErrArg(value));
                    break;
                case "baseaddress":
                    try
                    {
                        // A "0x" prefix in either case means hexadecimal: "0x400000" gives
                        // 4194304. Anything else is parsed as decimal, and any parse failure is
                        // reported.
                        InputSet.ImageBaseAddress = value.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? Convert.ToUInt64(value.Substring(2), 16) : ulong.Parse(value);
                    }
                    catch (Exception)
                    {
                        controller.ReportError(CSCERRID.ERR_BadBaseNumber, new ErrArg(value));
                    }
                    break;
                case "filealign":
                    int align;
                    if (!int.TryParse(value, out align))
                        controller.ReportError(CSCERRID.ERR_SwitchNeedsNumber, new ErrArg(switchName));
                    else if (align < 512 || align > 8192 || (align & (align - 1)) != 0)
                        controller.ReportError(CSCERRID.ERR_BadFileAlignment, new ErrArg(value));
                    else
                        InputSet.FileAlignment = (uint)align;
                    break;
            }
        }

        private static bool IsSimpleSwitch(string name)
        {
            return name == "?" || name == "help" || name == "nologo" || name == "fullpaths";
        }

        private static bool IsCodePage(int codePage)
        {
            try
            {
                Encoding.GetEncoding(codePage);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static string[] SplitList(string value)
        {
            // Both ';' and ',' separate items, and empty items are dropped, so "a;;b," gives a and
            // b.
            return value.Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// When IOUtil.CreateFileInfo fails, the error is reported and whatever info it left is
        /// returned; callers check for null before using it.
        /// </summary>
        private FileInfo GetFileInfo(string path)
        {
            FileInfo info;
            Exception excp;
            if (!IOUtil.CreateFileInfo(path, out info, out excp))
            {
                controller.ReportError(ERRORKIND.ERROR, excp);
            }
            return info;
        }

        /// <summary>
        /// Warning numbers, with or without the "CS" prefix. A number that names no warning is
        /// reported and left out.
        /// </summary>
        private List<int> ReadWarningNumbers(string value, string switchName)
        {
            List<int> numbers = new List<int>();
            foreach (string item in SplitList(value))
            {
                string digits = item.Trim();
                // A "CS" prefix in any case is removed, so cs0168 and 168 both give 168.
                if (digits.StartsWith("CS", StringComparison.OrdinalIgnoreCase))
                    digits = digits.Substring(2);
                int n;
                BCErrorInfoManager<CSCERRID>.ERRORINFO info;
                // A number is kept only if the error table knows it and its severity is above
                // zero; anything else is reported using the text as typed.
                if (int.TryParse(digits, out n) && (info = CSCErrorInfo.Manager.GetInfoByNumber(n)) != null && info.Severity > 0)
                    numbers.Add(n);
                else
                    controller.ReportError(CSCERRID.WRN_BadWarningNumber, new ErrArg(item));
            }
            return numbers;
        }

        /// <summary>
        /// /reference:file;file or /reference:alias=file.
        /// </summary>
        private void AddReferences(string value)
        {
            // Only the first '=' splits the alias from the files. "A=x.dll;y.dll" is an error
            // because an alias may name only one file.
            int eq = value.IndexOf('=');
            if (eq < 0)
            {
                foreach (string file in SplitList(value))
                    ImportList.Add(new string[] { "", file });
                return;
            }
            string alias = value.Substring(0, eq);
            string[] files = SplitList(value.Substring(eq + 1));
            if (files.Length == 0)
                controller.ReportError(CSCERRID.ERR_AliasMissingFile, new ErrArg(alias));
            else if (files.Length > 1)
                controller.ReportError(CSCERRID.ERR_OneAliasPerRefernce, new ErrArg(value));
            else
                ImportList.Add(new string[] { alias, files[0] });
        }

        /// <summary>
        /// file[,logical name[,public|private]]
        /// </summary>
        private void AddResource(string value, bool embed)
        {
            // The value is split at every ','. A visibility, if given, must be public or private
            // in any case; when it is left out, the resource is public.
            string[] parts = value.Split(',');
            bool isPublic = true;
            if (parts.Length > 2)
            {
                string vis = parts[2].Trim().ToLowerInvariant();
                if (vis != "public" && vis != "private")
                {
                    controller.ReportError(CSCERRID.ERR_BadResourceVis, new ErrArg(parts[2]));
                    return;
                }
                isPublic = vis == "public";
            }
            FileInfo info = GetFileInfo(parts[0]);
            if (info == null)
                return;
            if (!info.Exists)
            {
                // The message of a fresh FileNotFoundException serves as the reason text for a
                // resource file that does not exist.
                controller.ReportError(CSCERRID.ERR_CantReadResource, new ErrArg(parts[0]), new ErrArg(new FileNotFoundException().Message));
                return;
            }
            // An empty or missing logical name falls back to the file's name, so "r.txt,,private"
            // is stored as r.txt and marked private.
            string logicalName = parts.Length > 1 && parts[1].Length > 0 ? parts[1] : info.Name;
            // Logical names must be unique; a second resource with the same name is reported and
            // not added.
            if (!InputSet.ResourceFileDictionary.Add(logicalName, new CResourceFileInfo(parts[0], info, logicalName, embed, isPublic)))
                controller.ReportError(CSCERRID.ERR_ResourceNotUnique, new ErrArg(logicalName));
        }

        /// <summary>
        /// A source file, or every file a wildcard in its last part matches (with /recurse, in
        /// subfolders too).
        /// </summary>
        private void AddSourceFiles(string arg, bool recurse)
        {
            string[] files;
            try
            {
                string dir = Path.GetDirectoryName(arg);
                string pattern = Path.GetFileName(arg);
                // A wildcard counts only in the last part of the path. An empty folder part means
                // the current folder. A word without a wildcard, and without /recurse, is taken as
                // a single file and is checked for existence below.
                files = recurse || pattern.IndexOfAny(new char[] { '*', '?' }) >= 0
                    ? Directory.GetFiles(string.IsNullOrEmpty(dir) ? "." : dir, pattern, recurse ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly)
                    : new string[] { arg };
            }
            catch (Exception)
            {
                // Any failure while searching, such as a missing folder, is treated as no match,
                // so it is reported as ERR_FileNotFound.
                files = new string[0];
            }
            if (files.Length == 0)
            {
                controller.ReportError(CSCERRID.ERR_FileNotFound, new ErrArg(arg));
                return;
            }
            // Ordinal sorting gives the matched files the same order on every run.
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                // A match found under "." can come back as "./name"; that prefix is dropped so the
                // stored name reads as if the user had typed it.
                string name = file.StartsWith("./") ? file.Substring(2) : file;
                FileInfo info = GetFileInfo(name);
                if (info == null)
                    continue;
                if (!info.Exists)
                    controller.ReportError(CSCERRID.ERR_FileNotFound, new ErrArg(name));
                else if (!InputSet.SourceFileDictionary.Add(info.FullName, new CSourceFileInfo(name, info)))
                    controller.ReportError(CSCERRID.WRN_FileAlreadyIncluded, new ErrArg(name));
            }
        }

        /// <summary>
        /// Each group heading, then each option's syntax and description.
        /// </summary>
        private static readonly ResNo[] usage =
        {
            ResNo.CSCSTR_OPTGRP_OUTPUT,
            ResNo.CSCSTR_OPTSYN_OUTPUTFILENAME, ResNo.CSCSTR_OPTDSC_OUTPUTFILENAME,
            ResNo.CSCSTR_OPTSYN_TARGET, ResNo.CSCSTR_OPTDSC_TARGET,
            ResNo.Invalid, ResNo.CSCSTR_OPTDSC_TARGET_EXE,
            ResNo.Invalid, ResNo.CSCSTR_OPTDSC_TARGET_WINEXE,
            ResNo.Invalid, ResNo.CSCSTR_OPTDSC_TARGET_DLL,
            ResNo.Invalid, ResNo.CSCSTR_OPTDSC_TARGET_MODULE,
            ResNo.CSCSTR_OPTSYN_PDBFILENAME, ResNo.CSCSTR_OPTDSC_PDBFILENAME,
            ResNo.CSCSTR_OPTGRP_INPUT,
            ResNo.CSCSTR_OPTSYN_REFERENCE, ResNo.CSCSTR_OPTDSC_REFERENCE,
            ResNo.CSCSTR_OPTSYN_ADDMODULE, ResNo.CSCSTR_OPTDSC_ADDMODULE,
            ResNo.CSCSTR_OPTSYN_RECURSE, ResNo.CSCSTR_OPTDSC_RECURSE,
            ResNo.CSCSTR_OPTGRP_RESOURCES,
            ResNo.CSCSTR_OPTSYN_WIN32RESOURCE, ResNo.CSCSTR_OPTDSC_WIN32RESOURCE,
            ResNo.CSCSTR_OPTSYN_WIN32ICON, ResNo.CSCSTR_OPTDSC_WIN32ICON,
            ResNo.CSCSTR_OPTSYN_EMBEDRESOURCE, ResNo.CSCSTR_OPTDSC_EMBEDRESOURCE,
            ResNo.CSCSTR_OPTSYN_LINKRESOURCE, ResNo.CSCSTR_OPTDSC_LINKRESOURCE,
            ResNo.CSCSTR_OPTGRP_CODEGENERATION,
            ResNo.CSCSTR_OPTSYN_DEBUG, ResNo.CSCSTR_OPTDSC_DEBUG,
            ResNo.CSCSTR_OPTSYN_DEBUGTYPE, ResNo.CSCSTR_OPTDSC_DEBUGTYPE,
            ResNo.CSCSTR_OPTSYN_OPTIMIZE, ResNo.CSCSTR_OPTDSC_OPTIMIZATIONS,
            ResNo.CSCSTR_OPTSYN_PLATFORM, ResNo.CSCSTR_OPTDSC_PLATFORM,
            ResNo.CSCSTR_OPTGRP_ERRORS,
            ResNo.CSCSTR_OPTSYN_WARNINGSASERRORS, ResNo.CSCSTR_OPTDSC_WARNINGSAREERRORS,
            ResNo.CSCSTR_OPTSYN_WARNASERRORLIST, ResNo.CSCSTR_OPTDSC_WARNASERRORLIST,
            ResNo.CSCSTR_OPTSYN_WARNINGLEVEL, ResNo.CSCSTR_OPTDSC_WARNINGLEVEL,
            ResNo.CSCSTR_OPTSYN_NOWARNLIST, ResNo.CSCSTR_OPTDSC_NOWARNLIST,
            ResNo.CSCSTR_OPTGRP_LANGUAGE,
            ResNo.CSCSTR_OPTSYN_CHECKED, ResNo.CSCSTR_OPTDSC_CHECKED,
            ResNo.CSCSTR_OPTSYN_UNSAFE, ResNo.CSCSTR_OPTDSC_UNSAFE,
            ResNo.CSCSTR_OPTSYN_DEFINECCSYMBOLS, ResNo.CSCSTR_OPTDSC_DEFINECCSYMBOLS,
            ResNo.CSCSTR_OPTSYN_LANGVERSION, ResNo.CSCSTR_OPTDSC_COMPATIBILITY,
            ResNo.CSCSTR_OPTGRP_MISC,
            ResNo.CSCSTR_OPTSYN_RESPONSEFILE, ResNo.CSCSTR_OPTDSC_RESPONSEFILE,
            ResNo.CSCSTR_OPTSYN_HELP, ResNo.CSCSTR_OPTDSC_HELP,
            ResNo.CSCSTR_OPTSYN_NOLOGO, ResNo.CSCSTR_OPTDSC_NOLOGO,
            ResNo.CSCSTR_OPTGRP_ADVANCED,
            ResNo.CSCSTR_OPTSYN_BASEADDRESS, ResNo.CSCSTR_OPTDSC_BASEADDRESS,
            ResNo.CSCSTR_OPTSYN_CODEPAGE, ResNo.CSCSTR_OPTDSC_CODEPAGE,
            ResNo.CSCSTR_OPTSYN_MAIN, ResNo.CSCSTR_OPTDSC_MAIN,
            ResNo.CSCSTR_OPTSYN_FULLPATHS, ResNo.CSCSTR_OPTDSC_FULLPATH,
            ResNo.CSCSTR_OPTSYN_FILEALIGN, ResNo.CSCSTR_OPTDSC_ALIGN,
            ResNo.CSCSTR_OPTSYN_NOSTDLIB, ResNo.CSCSTR_OPTDSC_NOSTDLIB,
            ResNo.CSCSTR_OPTSYN_LIBPATH, ResNo.CSCSTR_OPTDSC_LIBPATH,
            ResNo.CSCSTR_OPTSYN_MODULEASSEMBLYNAME, ResNo.CSCSTR_OPTDSC_MODULEASSEMBLYNAME,
            ResNo.CSCSTR_OPTSYN_KEYFILE, ResNo.CSCSTR_OPTDSC_KEYFILE,
            ResNo.CSCSTR_OPTSYN_KEYCONTAINER, ResNo.CSCSTR_OPTDSC_KEYCONTAINER,
            ResNo.CSCSTR_OPTSYN_DELAYSIGN, ResNo.CSCSTR_OPTDSC_DELAYSIGN,
        };

        internal static void PrintUsage(ConsoleOutput output)
        {
            // Descriptions start at column 32, and group headings are indented by 24 spaces
            // (column - 8).
            const int column = 32;
            output.PrintInternal(CResources.GetString(ResNo.CSCSTR_HELP10), true);
            for (int i = 0; i < usage.Length; ++i)
            {
                // Headings are recognised by their enum name, so any new heading must use the
                // CSCSTR_OPTGRP_ prefix.
                if (usage[i].ToString().StartsWith("CSCSTR_OPTGRP_"))
                {
                    output.WriteLine();
                    output.PrintInternal(new string(' ', column - 8) + CResources.GetString(usage[i]), true);
                    output.WriteLine();
                    continue;
                }
                output.PrintOption(usage[i] == ResNo.Invalid ? "" : CResources.GetString(usage[i]), CResources.GetString(usage[i + 1]), column);
                // Skips the description that was just printed, so the loop lands on the next pair
                // or heading.
                ++i;
            }
        }
    }
}
