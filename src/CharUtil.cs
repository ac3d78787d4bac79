using System.Text;

namespace Pelnorex
{
    internal static class CharUtil
    {
        /// <summary>
        /// Replaces the control characters of str, which would garble a console, with '?'.
        /// </summary>
        internal static void ClobberBadChars(ref string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return;
            }
            StringBuilder sb = new StringBuilder(str);
            for (int i = 0; i < sb.Length; ++i)
            {
                if (char.IsControl(sb[i]))
                {
                    sb[i] = '?';
                }
            }
            str = sb.ToString();
        }
    }
}
