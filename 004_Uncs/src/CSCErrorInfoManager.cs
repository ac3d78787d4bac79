using Framework.Util;

namespace Uncs
{
    internal partial class CSCErrorInfoManager : BCErrorInfoManager<CSCERRID>
    {
        /// <summary>
        /// Sets the code prefix and fallback entry for this catalogue.
        /// </summary>
        internal CSCErrorInfoManager()
        {
            this.Prefix = "CS";
            // Unknown error IDs map to this entry.
            this.InvalidErrorID = CSCERRID.Invalid;
        }
    }
}
