using System;

namespace Pelnorex
{
    /// <summary>
    /// Reads the message texts of Properties.Resources by their ResNo.
    /// </summary>
    internal static class CResources
    {
        internal static bool GetString(ResNo resNo, out string str, out Exception excp)
        {
            str = null;
            excp = null;
            try
            {
                str = pelnorex.Properties.Resources.ResourceManager.GetString(resNo.ToString(), pelnorex.Properties.Resources.Culture);
            }
            catch (Exception ex)
            {
                excp = ex;
            }
            return str != null;
        }

        /// <summary>
        /// The text of resNo, or its name when the text cannot be read.
        /// </summary>
        internal static string GetString(ResNo resNo)
        {
            string str;
            Exception excp;
            return GetString(resNo, out str, out excp) ? str : resNo.ToString();
        }
    }
}
