using System.Collections.Generic;

namespace Pelnorex
{
    /// <summary>
    /// The table of one tool's diagnostics: for each id its number, severity and message resource.
    /// Severity is -1 for fatal, 0 for error and 1 to 4 for a warning of that level.
    /// </summary>
    internal class BCErrorInfoManager<T>
    {
        internal class ERRORINFO
        {
            internal T ErrorID;
            internal int ErrorNumber;
            internal int Severity;
            internal ResNo ResourceNumber;

            internal ERRORINFO(T id, int number, int severity, ResNo resNo)
            {
                ErrorID = id;
                ErrorNumber = number;
                Severity = severity;
                ResourceNumber = resNo;
            }
        }

        protected Dictionary<T, ERRORINFO> ErrorInfoDic = new Dictionary<T, ERRORINFO>();
        private Dictionary<int, ERRORINFO> numberDic;
        internal string Prefix;
        internal T InvalidErrorID;

        internal virtual void InitErrorInfoDic()
        {
        }

        /// <summary>
        /// Returns null for an id the table does not hold; the table is filled on first use.
        /// </summary>
        internal ERRORINFO GetInfo(T id)
        {
            if (numberDic == null)
            {
                InitErrorInfoDic();
                numberDic = new Dictionary<int, ERRORINFO>();
                foreach (ERRORINFO info in ErrorInfoDic.Values)
                {
                    numberDic[info.ErrorNumber] = info;
                }
            }
            ERRORINFO result;
            return ErrorInfoDic.TryGetValue(id, out result) ? result : null;
        }

        /// <summary>
        /// Finds the entry of a user-visible number, as /nowarn and /warnaserror name them.
        /// </summary>
        internal ERRORINFO GetInfoByNumber(int number)
        {
            GetInfo(InvalidErrorID);
            ERRORINFO result;
            return numberDic.TryGetValue(number, out result) ? result : null;
        }

        internal int GetErrorNumber(T id)
        {
            ERRORINFO info = GetInfo(id);
            return info != null ? info.ErrorNumber : 0;
        }

        internal int GetSeverity(T id)
        {
            ERRORINFO info = GetInfo(id);
            return info != null ? info.Severity : 0;
        }

        internal ResNo GetResourceNumber(T id)
        {
            ERRORINFO info = GetInfo(id);
            return info != null ? info.ResourceNumber : ResNo.Invalid;
        }
    }
}
