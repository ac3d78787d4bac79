using System;
using System.Collections.Generic;
using System.IO;

namespace Pelnorex
{
    /// <summary>
    /// Holds what one run of the compiler shares: the options, the console and the diagnostics.
    /// Every error and warning is made and submitted here, filtered by the warning options, counted
    /// and printed.
    /// </summary>
    internal class CController
    {
        internal COptionManager OptionManager;
        internal ConsoleOutput ConsoleOutput;
        internal CNameManager NameManager = new CNameManager();
        internal COMPILER Compiler;
        internal bool SuppressErrors;
        private Dictionary<string, CSourceModule> sourceModules = new Dictionary<string, CSourceModule>();
        private int countOfReportedErrors;
        private int countOfWarnsReportedAsErrors;
        private int countOfWarnings;
        private List<CError> heldErrors;

        internal CController(ConsoleOutput output)
        {
            ConsoleOutput = output;
            OptionManager = new COptionManager(this);
        }

        /// <summary>
        /// The one module of a source file, made on first use.
        /// </summary>
        internal CSourceModule GetSourceModule(FileInfo fileInfo, bool debug)
        {
            CSourceModule module;
            if (!sourceModules.TryGetValue(fileInfo.FullName, out module))
            {
                module = new CSourceModule(this, fileInfo);
                sourceModules.Add(fileInfo.FullName, module);
            }
            return module;
        }

        /// <summary>
        /// Errors, fatal errors and warnings reported as errors.
        /// </summary>
        internal int CountOfReportedErrors
        {
            get { return countOfReportedErrors; }
        }

        internal int CountOfWarnsReportedAsErrors
        {
            get { return countOfWarnsReportedAsErrors; }
        }

        internal int CountOfWarnings
        {
            get { return countOfWarnings; }
        }

        /// <summary>
        /// Makes the diagnostic id with its arguments. Returns false when the options leave it out:
        /// a warning above /warn's level or named by /nowarn. A warning becomes an error under
        /// /warnaserror unless warnOverride keeps it a warning.
        /// </summary>
        internal bool CreateError(CSCERRID id, ErrArg[] args, out CError error, bool warnOverride = false)
        {
            error = null;
            BCErrorInfoManager<CSCERRID>.ERRORINFO info = CSCErrorInfo.Manager.GetInfo(id);
            int severity = info != null ? info.Severity : 0;
            int number = info != null ? info.ErrorNumber : 0;
            if (severity > 0 && (severity > OptionManager.WarningLevel || OptionManager.NoWarnList.Contains(number)))
            {
                return false;
            }

            object[] strs = new object[args == null ? 0 : args.Length];
            for (int i = 0; i < strs.Length; ++i)
            {
                strs[i] = args[i].ErrorArgumentKind == ErrArgKindEnum.Int ? args[i].Int.ToString() : (args[i].ErrorArgumentKind == ErrArgKindEnum.ResNo ? CResources.GetString(args[i].ResNo) : args[i].Str);
            }
            string text = CResources.GetString(info != null ? info.ResourceNumber : ResNo.Invalid);
            try
            {
                text = string.Format(text, strs);
            }
            catch (FormatException)
            {
            }

            ERRORKIND kind = severity < 0 ? ERRORKIND.FATAL : (severity == 0 ? ERRORKIND.ERROR : ERRORKIND.WARNING);
            bool asError = kind == ERRORKIND.WARNING && !warnOverride &&
                (OptionManager.WarnAsErrorAll && !OptionManager.WarnNotAsErrorList.Contains(number) || OptionManager.WarnAsErrorList.Contains(number));
            if (asError)
            {
                kind = ERRORKIND.ERROR;
                text = string.Format(CResources.GetString(ResNo.CSCSTR_WarningAsError), text);
            }
            error = new CError(kind, ConsoleOutput.ErrorPrefix, number, text);
            error.ErrorID = id;
            error.IsWarningAsError = asError;
            return true;
        }

        internal bool CreateError(ERRORKIND kind, string text, out CError error)
        {
            error = new CError(kind == ERRORKIND.NONE ? ERRORKIND.ERROR : kind, ConsoleOutput.ErrorPrefix, 0, text);
            return true;
        }

        internal bool CreateError(ERRORKIND kind, Exception excp, out CError error)
        {
            return CreateError(kind, excp.Message, out error);
        }

        /// <summary>
        /// Counts and prints the error, unless errors are suppressed.
        /// </summary>
        internal void SubmitError(CError error)
        {
            if (error == null || SuppressErrors)
            {
                return;
            }
            if (error.Kind == ERRORKIND.WARNING)
            {
                ++countOfWarnings;
            }
            else
            {
                ++countOfReportedErrors;
                if (error.IsWarningAsError)
                {
                    ++countOfWarnsReportedAsErrors;
                }
            }
            if (heldErrors != null)
                heldErrors.Add(error);
            else
                ConsoleOutput.PrintError(error);
        }

        /// <summary>
        /// Errors submitted from now on are counted but printed only by ReleaseErrors, so that the
        /// banner can come first.
        /// </summary>
        internal void HoldErrors()
        {
            heldErrors = new List<CError>();
        }

        internal void ReleaseErrors()
        {
            List<CError> errors = heldErrors;
            heldErrors = null;
            foreach (CError error in errors)
                ConsoleOutput.PrintError(error);
        }

        internal void ReportError(CSCERRID id, params ErrArg[] args)
        {
            CError error;
            if (CreateError(id, args, out error))
            {
                SubmitError(error);
            }
        }

        internal void ReportError(ERRORKIND kind, string text)
        {
            CError error;
            CreateError(kind, text, out error);
            SubmitError(error);
        }

        internal void ReportError(ERRORKIND kind, Exception excp)
        {
            ReportError(kind, excp.Message);
        }

        internal void ReportErrors(List<CError> errors)
        {
            if (errors != null)
            {
                foreach (CError error in errors)
                {
                    SubmitError(error);
                }
            }
        }

        /// <summary>
        /// An internal failure of the compiler: reported as fatal error CS0001 naming where it
        /// happened.
        /// </summary>
        internal void OnCatastrophicError(string where)
        {
            ReportError(CSCERRID.FTL_InternalError, new ErrArg(where));
        }
    }
}
