using System.Collections.Generic;

namespace Pelnorex
{
    // The token table: the text of each token and the predefined type a type keyword stands for.
    internal class TOKINFO
    {
        internal readonly string Text;
        internal readonly PREDEFTYPE PredefinedType;

        TOKINFO(string text, PREDEFTYPE type) { Text = text; PredefinedType = type; }

        static readonly TOKINFO[] table = new TOKINFO[(int)TOKENID.COUNT];
        static readonly Dictionary<string, TOKENID> keywords = new Dictionary<string, TOKENID>();

        static TOKINFO()
        {
            string[] other = {
                "", "<identifier>", "<number>", "<string>", "<string>", "<character>", "//", "/*", "///", "/**", "<invalid>" };
            for (int i = 0; i < other.Length; ++i) table[i] = new TOKINFO(other[i], PREDEFTYPE.UNDEFINED);

            Dictionary<TOKENID, PREDEFTYPE> types = new Dictionary<TOKENID, PREDEFTYPE> {
                { TOKENID.BOOL, PREDEFTYPE.BOOL }, { TOKENID.BYTE, PREDEFTYPE.BYTE }, { TOKENID.CHAR, PREDEFTYPE.CHAR },
                { TOKENID.DECIMAL, PREDEFTYPE.DECIMAL }, { TOKENID.DOUBLE, PREDEFTYPE.DOUBLE }, { TOKENID.FLOAT, PREDEFTYPE.FLOAT },
                { TOKENID.INT, PREDEFTYPE.INT }, { TOKENID.LONG, PREDEFTYPE.LONG }, { TOKENID.OBJECT, PREDEFTYPE.OBJECT },
                { TOKENID.SBYTE, PREDEFTYPE.SBYTE }, { TOKENID.SHORT, PREDEFTYPE.SHORT }, { TOKENID.STRING, PREDEFTYPE.STRING },
                { TOKENID.UINT, PREDEFTYPE.UINT }, { TOKENID.ULONG, PREDEFTYPE.ULONG }, { TOKENID.USHORT, PREDEFTYPE.USHORT },
                { TOKENID.VOID, PREDEFTYPE.VOID } };
            for (TOKENID id = TOKENID.ABSTRACT; id <= TOKENID.WHILE; ++id)
            {
                PREDEFTYPE pt;
                if (!types.TryGetValue(id, out pt)) pt = PREDEFTYPE.UNDEFINED;
                string text = id.ToString().ToLowerInvariant();
                table[(int)id] = new TOKINFO(text, pt);
                keywords.Add(text, id);
            }

            string[] punct = {
                "{", "}", "[", "]", "(", ")", ".", ",", ":", ";", "::", "+", "-", "*", "/", "%", "&", "|", "^", "!", "~",
                "=", "<", ">", "?", "??", "++", "--", "&&", "||", "->", "=>", "==", "!=", "<=", ">=", "+=", "-=", "*=",
                "/=", "%=", "&=", "|=", "^=", "<<", "<<=", ">>", ">>=", "<end of file>" };
            for (int i = 0; i < punct.Length; ++i) table[(int)TOKENID.OPENCURLY + i] = new TOKINFO(punct[i], PREDEFTYPE.UNDEFINED);
        }

        internal static TOKINFO Get(TOKENID id) { return table[(int)id]; }

        // The keyword spelled by text, or IDENTIFIER.
        internal static TOKENID KeywordOf(string text)
        {
            TOKENID id;
            return keywords.TryGetValue(text, out id) ? id : TOKENID.IDENTIFIER;
        }
    }
}
