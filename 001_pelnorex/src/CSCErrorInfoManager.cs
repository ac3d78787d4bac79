namespace Pelnorex
{
    internal partial class CSCErrorInfoManager : BCErrorInfoManager<CSCERRID>
    {
        /// <summary>
        /// Sets the prefix and fallback entry the base lookup uses.
        /// </summary>
        internal CSCErrorInfoManager()
        {
            this.Prefix = "CS";
            this.InvalidErrorID = CSCERRID.Invalid;
        }
    }
}
