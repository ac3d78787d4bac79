/*
 * Holds one string and one GUID flag for each CS_ST slot; a slot counts as set when its string is
 * non-null.
 */
namespace Pelnorex
{
    internal class PERMSETINFO
    {
        bool isAnySet; // false when all str are blank
        bool[] isGuid = new bool[(int)CS_ST.ARRAY_SIZE];

        string[] str = new string[(int)CS_ST.ARRAY_SIZE];

        internal bool IsAnySet { get { return isAnySet; } set { isAnySet = value; } }

        internal bool[] IsGuid { get { return isGuid; } }

        internal string[] StringArray { get { return str; } }

        internal bool isSet(int index) { return str[index] != null; }
    }
}
