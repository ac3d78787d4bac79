/*
 * Interns name text so that each distinct string has one shared instance. It maps PREDEFNAME
 * values to fixed names by their position in a table. It also answers keyword and identifier
 * questions by going through TOKINFO and CTextLexer.
 */
using System.Collections.Generic;

namespace Pelnorex
{
    [System.Flags]
    internal enum CheckIdentifierFlagsEnum
    {
        /// <summary>
        /// Simple is no bits set, so only the character shape of the name is checked.
        /// </summary>
        Simple = 0,
        IsKeyword = 1,
        IgnoreContextualKeyword = 2,
    }

    /// <summary>
    /// The table of names: interns strings and knows the predefined names and the keywords.
    /// </summary>
    internal class CNameManager
    {
        /// <summary>
        /// GetPredefinedName indexes this array by the PREDEFNAME value, so the order of entries
        /// decides which name each value returns. Inserting or reordering entries shifts every
        /// later name.
        /// </summary>
        private static readonly string[] predefinedNames =
        {
            "", "global", "*extern*", "$Item$", "Item", ".ctor",
            ".cctor", "Finalize", "Main", "Invoke", "BeginInvoke", "EndInvoke",
            "value", "this", "Length", "GetEnumerator", "MoveNext", "Current",
            "Reset", "Dispose", "Add", "Remove", "Concat", "Combine",
            "Enter", "Exit", "GetTypeFromHandle", "InitializeArray", "OffsetToStringData", "HasValue",
            "Value", "GetValueOrDefault", "Equals", "GetHashCode", "ToString", "object",
            "AllowMultiple", "Inherited", "validOn", "WrapNonExceptionThrows", "op_Explicit", "op_Implicit",
            "op_UnaryPlus", "op_UnaryNegation", "op_OnesComplement", "op_LogicalNot", "op_Increment", "op_Decrement",
            "op_True", "op_False", "op_Addition", "op_Subtraction", "op_Multiply", "op_Division",
            "op_Modulus", "op_ExclusiveOr", "op_BitwiseAnd", "op_BitwiseOr", "op_LeftShift", "op_RightShift",
            "op_Equality", "op_Inequality", "op_GreaterThan", "op_LessThan", "op_GreaterThanOrEqual", "op_LessThanOrEqual",
            "op_Equals", "op_Compare"
        };

        /// <summary>
        /// Maps each text to the first string instance stored for it; the key and the value are the
        /// same object.
        /// </summary>
        private readonly Dictionary<string, string> names = new Dictionary<string, string>();

        /// <summary>
        /// The one copy of str kept in the table.
        /// </summary>
        internal string AddString(string str)
        {
            string name;
            // Null is returned unchanged and never stored, because a Dictionary key can't be null.
            if (str == null)
            {
                return null;
            }
            // If two separate string objects both hold "Foo", the first call stores its object and
            // the second call gets that same object back. The same text therefore always yields
            // one instance.
            if (!names.TryGetValue(str, out name))
            {
                names.Add(str, name = str);
            }
            return name;
        }

        internal string GetPredefinedName(PREDEFNAME pn)
        {
            return predefinedNames[(int)pn];
        }

        internal string KeywordName(TOKENID id)
        {
            return TOKINFO.Get(id).Text;
        }

        internal bool IsKeyword(string name, LangVersionEnum langVersion)
        {
            // Any name the token table maps to a token other than IDENTIFIER counts as a keyword.
            return TOKINFO.KeywordOf(name) != TOKENID.IDENTIFIER;
        }

        /// <summary>
        /// True for a plain identifier (no @ and no escapes). With IsKeyword, keywords are
        /// refused; contextual keywords are always plain identifiers.
        /// </summary>
        internal bool IsValidIdentifier(string name, LangVersionEnum langVersion, CheckIdentifierFlagsEnum flags)
        {
            // Null and empty names fail here, and so does a first character that can't start an
            // identifier.
            if (string.IsNullOrEmpty(name) || !CTextLexer.IsIdentStart(name[0]))
            {
                return false;
            }
            for (int i = 1; i < name.Length; ++i)
            {
                if (!CTextLexer.IsIdentPart(name[i]))
                {
                    return false;
                }
            }
            // The keyword test runs only when the IsKeyword bit is set. With Simple, "class"
            // passes because only its characters are checked.
            return (flags & CheckIdentifierFlagsEnum.IsKeyword) == 0 || !IsKeyword(name, langVersion);
        }
    }
}
