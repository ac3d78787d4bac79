/*
 * Represents a namespace that can gather declarations from many files. Two bit sets track which
 * assembly aliases it appears in and which assemblies still have types in it left to load.
 * DeclAdded widens the alias set as declarations arrive, and GetQualifiedName builds the dotted
 * name by recursing to the parent first.
 */
using System.Linq;
using System.Text;

namespace Pelnorex
{
    internal class NSSYM : BAGSYM
    {
        BitSet bitsetFilter = new BitSet();

        internal bool HasPredefineds;

        internal bool CheckedForCLS;

        internal bool CheckingForCLS;

        internal bool IsDefinedInSource;

        internal NSSYM ParentNsSym
        {
            get 
            {
                if (ParentSym == null)
                {
                    return null;
                }
                return ParentSym as NSSYM;
            }
        }

        internal NSSYM ParentBagSym
        {
            get { return ParentNsSym; }
        }

        internal NSDECLSYM FirstDeclSym
        {
            get
            {
                DECLSYM psym = base.FirstDeclSym;
                if (psym == null)
                {
                    return null;
                }
                return psym as NSDECLSYM; 
            }
        }

        internal void DeclAdded(NSDECLSYM decl)
        {
            INFILESYM infile = decl.GetInputFile();

            if (infile == null)
            {
                return;
            }

            // Source declarations put the namespace in the global and primary aliases, while
            // metadata declarations add every alias their file belongs to.
            if (infile.IsSource)
            {
                bitsetFilter.SetBit(UAIDConstants.Global);
                bitsetFilter.SetBit(UAIDConstants.Primary);
            }
            else
            {
                infile.UnionAliasFilter(bitsetFilter);
            }
        }

        internal bool InAlias(int aid)
        { 
            return bitsetFilter.TestBit(aid);
        }

        BitSet bitsetNeedLoaded = new BitSet();

        bool anyTypesUnloaded;

        internal void SetTypesUnloaded(int aid)
        {
            bitsetNeedLoaded.SetBit(aid);
            anyTypesUnloaded = true;
        }

        internal void ClearTypesUnloaded(int aid)
        {
            bitsetNeedLoaded.ClearBit(aid);
            // The flag is recomputed from the remaining bits on each clear, so it stays true while
            // any assembly is still pending.
            anyTypesUnloaded = bitsetNeedLoaded.TestAnyBits();
        }

        internal bool TypesUnloaded(int aid)
        {
            return bitsetNeedLoaded.TestBit(aid);
        }

        internal bool AnyTypesUnloaded(BitSet bsetCheck)
        {
            // The cached flag settles the common case before the bit set is tested against the
            // caller's set.
            return anyTypesUnloaded && bitsetNeedLoaded.TestAnyBits(bsetCheck);
        }


        internal bool AnyTypesUnloaded()
        {
            return anyTypesUnloaded;
        }

        internal void GetQualifiedName(StringBuilder sb)
        {
            // The root namespace has no parent and adds nothing. For B inside A inside the root,
            // the recursion appends A first, then '.' and B.
            if (ParentNsSym == null || this == ParentNsSym)
            {
                return;
            }

            if (string.IsNullOrEmpty(Name))
            {
                return; // Unnamed namespace.
            }

            ParentNsSym.GetQualifiedName(sb);

            if (sb.Length > 0)
            {
                sb.Append('.');
            }
            sb.Append(this.Name);
        }
    }
}
