/*
 * Binds the unsafe parts of C# into EXPR trees: dereference and ->, address-of, fixed-size
 * buffers, pointer arithmetic and comparisons, pointer conversions, fixed statements and
 * stackalloc. Each construct either yields a node or reports an error and returns an error node.
 * CheckUnsafe gates every construct on the unsafe context and iterator state, while IsManaged and
 * CheckManaged reject pointee types that hold references. BindFixed sets fixedInit only while its
 * initializer binds, and the first BindAddressOf or BindFixedBuffer reached reads and clears it.
 * The addressTaken and captured sets cross-check locals, and whichever of address-of or
 * anonymous-method use comes second reports the conflict.
 */
using System;
using System.Collections.Generic;

namespace Pelnorex
{
    // Unsafe code: pointer indirection, address-of, ->, element access and arithmetic on pointers
    // (offsets are scaled by the element size here), pointer conversions, fixed and stackalloc.
    internal partial class FUNCBREC
    {
        /// <summary>
        /// BindAddressOf and BindFixedBuffer read and clear this on entry, before their operand is
        /// bound. So only the outermost &amp; or buffer access of a fixed initializer sees true,
        /// and anything nested binds as an ordinary expression.
        /// </summary>
        private bool fixedInit;     // binding the initializer of a fixed statement: & and fixed buffers may take movable variables

        /// <summary>
        /// addressTaken holds locals whose address was taken as fixed variables, via
        /// MarkAddressTaken; captured holds locals passed to NoteCaptured. Entries are never
        /// removed, so a local in both sets is reported whichever use is bound first.
        /// </summary>
        private readonly HashSet<LOCVARSYM> addressTaken = new HashSet<LOCVARSYM>(), captured = new HashSet<LOCVARSYM>();

        /// <summary>
        /// A local used in an anonymous method cannot have its address taken (ERR_LocalCantBeFixedAndHoisted).
        /// </summary>
        private void NoteCaptured(LOCVARSYM local, BASENODE tree)
        {
            // HashSet.Add returns false for a local already captured, so this side reports at most
            // once per local, at its first capture after an address-of.
            if (captured.Add(local) && addressTaken.Contains(local))
            {
                compiler.Error(tree, CSCERRID.ERR_LocalCantBeFixedAndHoisted, new ErrArg(local.Name));
            }
        }

        /// <summary>
        /// Returns true only in an unsafe context that is not an iterator. Otherwise it reports
        /// ERR_UnsafeNeeded or ERR_IllegalInnerUnsafe itself, and callers just turn false into an
        /// error node.
        /// </summary>
        private bool CheckUnsafe(BASENODE tree)
        {
            // inIterator can be true only when isUnsafe holds, so a safe iterator gets
            // ERR_UnsafeNeeded rather than ERR_IllegalInnerUnsafe.
            bool inIterator = isUnsafe && methInfo != null && methInfo.IteratorInfo != null;
            if (!isUnsafe || inIterator)
            {
                compiler.Error(tree, inIterator ? CSCERRID.ERR_IllegalInnerUnsafe : CSCERRID.ERR_UnsafeNeeded);
            }
            return isUnsafe && !inIterator;
        }

        /// <summary>
        /// A member whose type or parameters have pointers is used only in an unsafe context.
        /// </summary>
        private void CheckUnsafeMember(BASENODE tree, TYPESYM type, TypeArray parms)
        {
            // The CheckUnsafe result is ignored: the member use still binds, with only the error
            // reported. A null parms counts as no parameters.
            if (type.IsUnsafe() || parms != null && parms.List.Exists(t => t.IsUnsafe()))
            {
                CheckUnsafe(tree);
            }
        }

        private EXPR BindIndirection(UNOPNODE node)
        {
            // The operand is bound first, so its own errors surface and suppress the unsafe check.
            EXPR ptr = BindRValue(node.Operand);
            if (!ptr.IsOK || !CheckUnsafe(node))
            {
                return NewError(node);
            }
            return Indirect(ptr, node);
        }

        /// <summary>
        /// Shared by * and -&gt;, this gives an INDIR node typed as the pointee; for example, an
        /// int* operand yields an INDIR of type int. IsFixedVariable treats every INDIR as fixed,
        /// so &amp;*p and p-&gt;buf need no fixed statement.
        /// </summary>
        private EXPR Indirect(EXPR ptr, BASENODE tree)
        {
            if (!ptr.TypeSym.IsPTRSYM)
            {
                compiler.Error(tree, CSCERRID.ERR_PtrExpected);
                return NewError(tree);
            }
            // For a PTRSYM, ParentSym is the pointee type; PointerAdd and ManagedPointerTarget
            // read it the same way.
            TYPESYM elem = ptr.TypeSym.ParentSym as TYPESYM;
            if (elem.IsVOIDSYM)
            {
                compiler.Error(tree, CSCERRID.ERR_VoidError);
                return NewError(tree);
            }
            return NewBinop(EXPRKIND.INDIR, elem, ptr, null, tree);
        }

        /// <summary>
        /// p->m is (*p).m.
        /// </summary>
        private EXPR BindArrow(BINOPNODE node)
        {
            EXPR ptr = BindRValue(node.Operand1);
            if (!ptr.IsOK || !CheckUnsafe(node))
            {
                return NewError(node);
            }
            EXPR target = Indirect(ptr, node);
            // Member lookup runs against the INDIR node, so p->m resolves m in the pointee type. A
            // failed indirection is returned as is, without a second error.
            return target.IsOK ? BindDotRight(node, target) : target;
        }

        private EXPR BindAddressOf(UNOPNODE node)
        {
            // The flag is saved and cleared before the operand binds, so a & nested in the operand
            // counts as outside a fixed initializer.
            bool fixing = fixedInit;
            fixedInit = false;
            EXPR target = BindExpr(node.Operand);
            if (!target.IsOK || !CheckUnsafe(node))
            {
                return NewError(node);
            }
            // BindFixed marks its declared locals non-writeable, so taking the address of a fixed
            // pointer local itself is rejected here.
            if (target.Kind == EXPRKIND.LOCAL && (target as EXPRLOCAL).LocVarSym.IsNonWriteable)
            {
                compiler.Error(node, CSCERRID.ERR_AddrOnReadOnlyLocal, new ErrArg((target as EXPRLOCAL).LocVarSym));
                return NewError(node);
            }
            // A fixed variable is accepted outside a fixed initializer but gives
            // ERR_FixedNotNeeded inside one. A movable local, field or array element is accepted
            // only inside one, else ERR_FixedNeeded. Any other kind gives ERR_InvalidAddrOp. For
            // example, &arr[0] outside fixed gives ERR_FixedNeeded, and fixed (int* p = &x) with a
            // plain local x gives ERR_FixedNotNeeded.
            CSCERRID? err = IsFixedVariable(target) ? (fixing ? CSCERRID.ERR_FixedNotNeeded : (CSCERRID?)null)
                : target.Kind != EXPRKIND.LOCAL && target.Kind != EXPRKIND.FIELD && target.Kind != EXPRKIND.ARRINDEX ? CSCERRID.ERR_InvalidAddrOp
                : fixing ? (CSCERRID?)null : CSCERRID.ERR_FixedNeeded;
            // When err is set, the || skips CheckManaged, so exactly one error is reported.
            // CheckManaged reports its own error, which is why the inner test only covers err.
            if (err != null || !CheckManaged(target.TypeSym, node))
            {
                if (err != null)
                {
                    compiler.Error(node, err.Value);
                }
                return NewError(node);
            }
            if (target.Kind == EXPRKIND.LOCAL)
            {
                // The local is passed to NoteAssigned, because its value can be written through
                // the resulting pointer.
                NoteAssigned((target as EXPRLOCAL).LocVarSym, target);
            }
            // The result is a pointer to the operand type; for example, &x with int x gives int*.
            // MarkAddressTaken can still fail when the local was already captured by an anonymous
            // method.
            return MarkAddressTaken(target, node) ? NewBinop(EXPRKIND.ADDR, SymMgr.GetPtrType(target.TypeSym), target, null, node) : NewError(node);
        }

        /// <summary>
        /// s.A for a fixed-size buffer A: the address of its first element (FixedElementField of
        /// the buffer struct); s must be fixed, or movable in the initializer of a fixed statement.
        /// </summary>
        private EXPR BindFixedBuffer(EXPRFIELD buffer)
        {
            // The flag is saved and cleared as in BindAddressOf, so only the outermost buffer
            // access of a fixed initializer is treated as being inside it.
            bool fixing = fixedInit;
            fixedInit = false;
            if (!CheckUnsafe(buffer.TreeNode))
            {
                return NewError(buffer.TreeNode);
            }
            EXPRKIND kind = buffer.ObjectExpr.Kind;
            // These are the expression kinds that can hold a buffer as a variable. An INDIR
            // object, as in p->buf, is always fixed, so it works outside a fixed statement.
            bool isVariable = kind == EXPRKIND.LOCAL || kind == EXPRKIND.FIELD || kind == EXPRKIND.ARRINDEX || kind == EXPRKIND.INDIR;
            // A single comparison catches both mismatches: a fixed object inside a fixed
            // initializer gives ERR_FixedNotNeeded, and a movable one outside it gives
            // ERR_FixedBufferNotFixed.
            if (!isVariable || IsFixedVariable(buffer.ObjectExpr) == fixing)
            {
                compiler.Error(buffer.TreeNode, !isVariable ? CSCERRID.ERR_FixedNeedsLvalue : fixing ? CSCERRID.ERR_FixedNotNeeded : CSCERRID.ERR_FixedBufferNotFixed);
                return NewError(buffer.TreeNode);
            }
            // DefineFixedBuffer typed the field T*. Here the FIELD node is retyped to the nested
            // buffer struct, and the address of its FixedElementField (typed T) is taken, so the
            // result is still T*.
            PTRSYM ptr = buffer.TypeSym as PTRSYM;
            AGGTYPESYM type = buffer.FixedAgg().GetThisType();
            buffer.TypeSym = type;
            EXPRFIELD first = New<EXPRFIELD>(EXPRKIND.FIELD, buffer.TreeNode, ptr.BaseTypeSym);
            // FixedElementField is the one member DefineFixedBuffer creates in the buffer struct.
            first.FieldWithType = new FieldWithType(FindMember("FixedElementField", type.GetAggregate(), SYMBMASK.MEMBVARSYM) as MEMBVARSYM, type);
            first.ObjectExpr = buffer;
            return MarkAddressTaken(buffer, buffer.TreeNode) ? NewBinop(EXPRKIND.ADDR, ptr, first, null, buffer.TreeNode) : NewError(buffer.TreeNode);
        }

        /// <summary>
        /// Fields whose address is taken count as assigned; a local under them must not be used in
        /// an anonymous method.
        /// </summary>
        private bool MarkAddressTaken(EXPR target, BASENODE tree)
        {
            EXPR e = target;
            // Walks a chain such as a.b.c from the outside in, marking each field assigned, and
            // stops at the first non-field object expression.
            for (; e != null && e.Kind == EXPRKIND.FIELD; e = (e as EXPRFIELD).ObjectExpr)
            {
                (e as EXPRFIELD).FieldWithType.FieldSym.IsAssigned = true;
            }
            // Only a local reached through a fixed chain is tracked. A field of a reference-type
            // object, or a ref parameter, is not a fixed variable, so its root local is left
            // alone.
            LOCVARSYM local = e != null && e.Kind == EXPRKIND.LOCAL && IsFixedVariable(target) ? (e as EXPRLOCAL).LocVarSym : null;
            // This mirrors NoteCaptured for the case where the capture came first. Returning false
            // makes the caller produce an error node.
            if (local != null && captured.Contains(local))
            {
                compiler.Error(tree, CSCERRID.ERR_LocalCantBeFixedAndHoisted, new ErrArg(local.Name));
                return false;
            }
            if (local != null)
            {
                addressTaken.Add(local);
            }
            return true;
        }

        /// <summary>
        /// fixed T name[n] in a struct: the binder types the field T*; in metadata it is a nested
        /// struct "&lt;name&gt;e__FixedBuffer" holding FixedElementField. n is evaluated with the
        /// constants (EvaluateConstant, CheckFixedLength).
        /// </summary>
        internal void DefineFixedBuffer(MEMBVARSYM field, AGGDECLSYM decl, BASENODE node)
        {
            // The field is retyped T* and marked IsFixed before any check, so it keeps the pointer
            // type even when an error returns early; FixedAggSym is then left unset.
            TYPESYM elem = field.TypeSym;
            field.IsFixed = true;
            field.TypeSym = SymMgr.GetPtrType(elem);
            // The element must be a predefined type with a nonzero PrimitiveSize other than
            // decimal. For example, int (size 4) passes, while string (size 0) and decimal (size
            // 16) are rejected.
            if (!decl.AggSym.IsStruct || !elem.IsPredefined() || PrimitiveSize(elem) == 0 || elem.IsPredefType(PREDEFTYPE.DECIMAL) || !field.IsUnsafe)
            {
                // Struct placement is checked first. If the field is marked unsafe, the element
                // type is at fault; otherwise the missing unsafe is reported.
                compiler.Error(node, !decl.AggSym.IsStruct ? CSCERRID.ERR_FixedNotInStruct : field.IsUnsafe ? CSCERRID.ERR_IllegalFixedType : CSCERRID.ERR_UnsafeNeeded);
                return;
            }
            // The struct name is built from the field name; for example, a field buf gives
            // "<buf>e__FixedBuffer". It is created inside the containing declaration.
            AGGSYM agg = SymMgr.CreateAgg("<" + field.Name + ">e__FixedBuffer", decl);
            AGGDECLSYM aggDecl = SymMgr.CreateAggDecl(agg, decl);
            agg.AggKind = AggKindEnum.Struct;
            agg.Access = ACCESS.PUBLIC;
            agg.IsSealed = agg.IsFabricated = agg.IsFixedBufferStruct = true;
            agg.TypeVariables = BSYMMGR.EmptyTypeArray;
            // The struct declares no type variables of its own but carries all of the outer type's
            // type variables.
            agg.AllTypeVariables = decl.AggSym.AllTypeVariables ?? BSYMMGR.EmptyTypeArray;
            agg.Interfaces = agg.AllInterfaces = BSYMMGR.EmptyTypeArray;
            compiler.SetBaseType(agg, PT(PREDEFTYPE.VALUE));
            // The struct is marked Prepared at once, because its base, interfaces and only member
            // are all set here. EnsureState and member lookup therefore find it complete.
            agg.AggState = AggStateEnum.Prepared;
            MEMBVARSYM first = SymMgr.CreateGlobalSym(SYMKIND.MEMBVARSYM, "FixedElementField", agg) as MEMBVARSYM;
            first.TypeSym = elem;
            first.Access = ACCESS.PUBLIC;
            first.ContainingAggDeclSym = aggDecl;
            first.IsFabricated = first.IsAssigned = first.IsReferenced = true;
            field.FixedAggSym = agg;
            // IsUnevaled leaves the length n for constant evaluation, which passes through
            // CheckFixedLength.
            field.IsUnevaled = field.IsAssigned = true;
        }

        /// <summary>
        /// Returns the length unchanged when it is valid or null. Otherwise it reports the error
        /// and returns null. The field must already carry the pointer type from DefineFixedBuffer.
        /// </summary>
        private CONSTVAL CheckFixedLength(MEMBVARSYM field, BASENODE node, CONSTVAL length)
        {
            TYPESYM elem = (field.TypeSym as PTRSYM).BaseTypeSym;
            // The byte total is computed in long so the product cannot overflow. For example, long
            // buf[300000000] needs 300000000 * 8 = 2400000000 bytes, which exceeds int.MaxValue
            // (2147483647) and gives ERR_FixedOverflow.
            if (length != null && (length.GetInt() <= 0 || (long)length.GetInt() * PrimitiveSize(elem) > int.MaxValue))
            {
                compiler.Error(node, length.GetInt() <= 0 ? CSCERRID.ERR_InvalidFixedArraySize : CSCERRID.ERR_FixedOverflow, new ErrArg(length.GetInt()), new ErrArg(elem));
                return null;
            }
            return length;
        }

        /// <summary>
        /// Pointer types (also as array elements) need an unsafe context and an unmanaged element type.
        /// </summary>
        private void CheckPointerType(TYPESYM type, BASENODE node)
        {
            // Array layers are stripped so that int*[][] is checked as int*. Non-pointer types
            // pass silently.
            while (type.IsARRAYSYM)
            {
                type = (type as ARRAYSYM).ElementTypeSym;
            }
            if (type.IsPTRSYM && CheckUnsafe(node))
            {
                // The managed check on GetMostBaseType runs only after the unsafe check passed, so
                // an unsafe-context error is never paired with a managed-type error.
                CheckManaged((type as PTRSYM).GetMostBaseType(), node);
            }
        }

        /// <summary>
        /// Reports ERR_ManagedAddr for a managed type: reference types, type parameters, constructed
        /// types and structs with a field of a managed type.
        /// </summary>
        private bool CheckManaged(TYPESYM type, BASENODE node)
        {
            if (!IsManaged(type))
            {
                return true;
            }
            compiler.Error(node, CSCERRID.ERR_ManagedAddr, new ErrArg(type));
            return false;
        }

        /// <summary>
        /// The target of a pointer type (also under arrays and ref) of a member signature when it is
        /// certainly managed; non-generic structs are checked where bodies use them.
        /// </summary>
        internal static TYPESYM ManagedPointerTarget(TYPESYM type)
        {
            // Strips arrays, PARAMMODSYM (ref or out) and all but the last pointer level. For
            // example, string**[] steps to string**, then to string*, and stops there with target
            // string.
            while (type.IsARRAYSYM || type.IsPARAMMODSYM || type.IsPTRSYM && (type.ParentSym as TYPESYM).IsPTRSYM)
            {
                type = type.ParentSym as TYPESYM;
            }
            TYPESYM target = type.IsPTRSYM ? type.ParentSym as TYPESYM : null;
            // Returns a target only when it is surely managed without scanning fields: any
            // non-value type, or a value type with type arguments. Void, error types and
            // non-generic structs give null and are left to IsManaged.
            return target != null && !target.IsVOIDSYM && !target.IsERRORSYM && (!target.IsValueType() || !target.IsAGGTYPESYM
                || TypeArray.Size((target as AGGTYPESYM).AllTypeArguments) > 0) ? target : null;
        }

        /// <summary>
        /// The type of sizeof and the element type of stackalloc: neither void nor managed.
        /// </summary>
        private bool CheckElementType(TYPESYM type, BASENODE node)
        {
            // Void gets its own ERR_NoVoidHere before the managed check, which would otherwise
            // pass it, since IsManaged treats void as unmanaged.
            if (type.IsVOIDSYM)
            {
                compiler.Error(node, CSCERRID.ERR_NoVoidHere);
                return false;
            }
            return CheckManaged(type, node);
        }

        private bool IsManaged(TYPESYM type)
        {
            // Pointers, void, error types, simple types and enums are all unmanaged.
            if (type.IsPTRSYM || type.IsVOIDSYM || type.IsERRORSYM || type.IsSimpleOrEnum())
            {
                return false;
            }
            // Only non-generic value types get a field scan. Reference types, constructed structs
            // and any other type leave agg null and count as managed.
            AGGSYM agg = type.IsAGGTYPESYM && type.IsValueType() && TypeArray.Size((type as AGGTYPESYM).AllTypeArguments) == 0 ? type.GetAggregate() : null;
            // Once either cached flag is set, the answer comes from the cache and the struct is
            // never scanned again.
            if (agg == null || agg.IsManagedStruct || agg.IsUnmanagedStruct)
            {
                return agg == null || agg.IsManagedStruct;
            }
            // The state is ensured before the scan so that the struct's field list is complete
            // when walked.
            compiler.EnsureState(agg, AggStateEnum.Prepared);
            // The struct is provisionally marked unmanaged before its fields are scanned, so a
            // struct that reaches itself through its fields returns false instead of recursing
            // forever. For example, struct S { int x; string s; } is flipped to managed when s is
            // reached.
            agg.IsUnmanagedStruct = true;
            for (SYM sym = agg.FirstChildSym; sym != null; sym = sym.NextSym)
            {
                MEMBVARSYM field = sym as MEMBVARSYM;
                // Static fields are not part of the struct's layout, so they never make it
                // managed.
                if (field != null && !field.IsStatic && IsManaged(field.TypeSym))
                {
                    agg.IsUnmanagedStruct = false;
                    return agg.IsManagedStruct = true;
                }
            }
            return false;
        }

        /// <summary>
        /// Locals, value parameters, pointer targets and the fields of these (for value types).
        /// </summary>
        private static bool IsFixedVariable(EXPR expr)
        {
            // A local counts unless it is a reference parameter, and any INDIR counts. A field
            // counts only on a value-typed fixed object: s.a.b with a local struct s is fixed,
            // while o.f with a class-typed o is not. Array elements and all other kinds are
            // movable.
            switch (expr.Kind)
            {
                case EXPRKIND.LOCAL:
                    return !(expr as EXPRLOCAL).LocVarSym.LocSlotInfo.IsReferenceParameter;
                case EXPRKIND.INDIR:
                    return true;
                case EXPRKIND.FIELD:
                    {
                        EXPRFIELD field = expr as EXPRFIELD;
                        return field.ObjectExpr != null && field.ObjectExpr.TypeSym.IsValueType() && IsFixedVariable(field.ObjectExpr);
                    }
            }
            return false;
        }

        /// <summary>
        /// ptr + index (or - index): the index converted to a native integer and scaled by the
        /// element size.
        /// </summary>
        private EXPR PointerAdd(BASENODE tree, EXPRKIND kind, EXPR ptr, EXPR index)
        {
            // The index arrives already converted to int, uint, long or ulong by
            // BindPointerOperator. It is cast to the pointer type here, so the arithmetic runs at
            // pointer width.
            TYPESYM elem = ptr.TypeSym.ParentSym as TYPESYM;
            if (elem.IsVOIDSYM)
            {
                compiler.Error(tree, CSCERRID.ERR_VoidError);
                return NewError(tree);
            }
            EXPR offset = NewCast(index, ptr.TypeSym, 0);
            EXPR size = ElementSize(elem, tree);
            // For example, int* p + 3 becomes p + 3 * 4, moving 12 bytes. When the size is the
            // constant 1, as for byte* or sbyte*, the multiplication is skipped.
            if (!(size.Kind == EXPRKIND.CONSTANT && (size as EXPRCONSTANT).ConstVal.GetInt() == 1))
            {
                offset = NewBinop(EXPRKIND.MUL, ptr.TypeSym, offset, size, tree);
            }
            return NewBinop(kind, ptr.TypeSym, ptr, offset, tree);
        }

        private EXPR ElementSize(TYPESYM type, BASENODE tree)
        {
            // A positive size becomes an int constant. Otherwise a SIZEOF node defers the size to
            // run time; for example, int** + 1 uses sizeof(int*), because PrimitiveSize returns 0
            // for pointers.
            int size = PrimitiveSize(type);
            if (size > 0)
            {
                return NewInt(size, tree);
            }
            EXPRSIZEOF expr = New<EXPRSIZEOF>(EXPRKIND.SIZEOF, tree, PT(PREDEFTYPE.INT));
            expr.SourceTypeSym = type;
            return expr;
        }

        internal static int PrimitiveSize(TYPESYM type)
        {
            if (type.IsPTRSYM)
            {
                return 0;
            }
            // UnderlyingType makes enums take their base size, so an enum based on short gives 2.
            // Only decimal is sized among the remaining types, at 16; everything else gives 0.
            switch (type.UnderlyingType().FundamentalType())
            {
                case FUNDTYPE.I1: case FUNDTYPE.U1: return 1;
                case FUNDTYPE.I2: case FUNDTYPE.U2: return 2;
                case FUNDTYPE.I4: case FUNDTYPE.U4: case FUNDTYPE.R4: return 4;
                case FUNDTYPE.I8: case FUNDTYPE.U8: case FUNDTYPE.R8: return 8;
            }
            return type.IsPredefType(PREDEFTYPE.DECIMAL) ? 16 : 0;
        }

        /// <summary>
        /// Pointer + integer, integer + pointer, pointer - integer, pointer - pointer (a long
        /// count of elements) and comparisons of pointers; null for other operands.
        /// </summary>
        private EXPR BindPointerOperator(BASENODE tree, EXPRKIND kind, EXPR a, EXPR b)
        {
            // Returns null when these operands are not a pointer operator this method handles,
            // including pointer subtraction across different pointer types.
            TYPESYM ta = a.TypeSym, tb = b.TypeSym;
            // Both sides are converted to the pointer type of whichever side is a pointer, so p ==
            // null compares p with a null of p's type. The result is bool.
            if (IsCompare(kind) && ta.IsPTRSYM && (tb.IsPTRSYM || tb.IsNULLSYM) || IsCompare(kind) && ta.IsNULLSYM && tb.IsPTRSYM)
            {
                return NewBinop(kind, PT(PREDEFTYPE.BOOL), Convert(a, ta.IsPTRSYM ? ta : tb, ConvFlags.None, tree), Convert(b, ta.IsPTRSYM ? ta : tb, ConvFlags.None, tree), tree);
            }
            // The two pointers are cast to long and subtracted, then the byte difference is
            // divided by the element size. For example, two int* 12 bytes apart give 3.
            if (kind == EXPRKIND.SUB && ta.IsPTRSYM && tb.IsPTRSYM)
            {
                if (ta != tb)
                {
                    return null;
                }
                if ((ta.ParentSym as TYPESYM).IsVOIDSYM)
                {
                    compiler.Error(tree, CSCERRID.ERR_VoidError);
                    return NewError(tree);
                }
                AGGTYPESYM longType = PT(PREDEFTYPE.LONG);
                EXPR diff = NewBinop(EXPRKIND.SUB, longType, NewCast(a, longType, 0), NewCast(b, longType, 0), tree);
                EXPR size = ElementSize(ta.ParentSym as TYPESYM, tree);
                return NewBinop(EXPRKIND.DIV, longType, diff, NewCast(size, longType, 0), tree);
            }
            // Only + and - remain, and - needs the pointer on the left, so 3 - p returns null.
            if (kind != EXPRKIND.ADD && kind != EXPRKIND.SUB || kind == EXPRKIND.SUB && !ta.IsPTRSYM)
            {
                return null;
            }
            // For +, the pointer may be on either side.
            EXPR ptr = ta.IsPTRSYM ? a : b, index = ta.IsPTRSYM ? b : a;
            // The index is tried against int, uint, long and ulong in that order, and the first
            // conversion that succeeds wins. For example, a short index goes to int and a uint
            // stays uint; if none succeeds, the result is null.
            foreach (PREDEFTYPE pt in new[] { PREDEFTYPE.INT, PREDEFTYPE.UINT, PREDEFTYPE.LONG, PREDEFTYPE.ULONG })
            {
                EXPR conv = Convert(index, PT(pt), ConvFlags.NoError, tree);
                if (conv != null)
                {
                    return PointerAdd(tree, kind, ptr, conv);
                }
            }
            return null;
        }

        /// <summary>
        /// Implicit: any pointer to void*. Explicit: pointer to pointer, pointer to and from the
        /// integral types.
        /// </summary>
        private EXPR PointerConvert(EXPR expr, TYPESYM from, TYPESYM to, bool isExplicit)
        {
            // Pointer to pointer is implicit only toward void* but allowed to any pointer type
            // when explicit.
            if (to.IsPTRSYM && from.IsPTRSYM && ((to.ParentSym as TYPESYM).IsVOIDSYM || isExplicit))
            {
                return NewCast(expr, to, 0);
            }
            if (!isExplicit)
            {
                return null;
            }
            // other is the non-pointer side, covering both pointer-to-integer and
            // integer-to-pointer.
            TYPESYM other = from.IsPTRSYM ? to : from;
            FUNDTYPE ft = other.FundamentalType();
            // Accepts predefined types whose fundamental type lies up to LASTINTEGRAL, excluding
            // bool and char, plus IntPtr and UIntPtr.
            if (other.IsPredefined() && ft != FUNDTYPE.NONE && ft <= FUNDTYPE.LASTINTEGRAL && !other.IsPredefType(PREDEFTYPE.BOOL) && !other.IsPredefType(PREDEFTYPE.CHAR)
                || other.IsPredefType(PREDEFTYPE.INTPTR) || other.IsPredefType(PREDEFTYPE.UINTPTR))
            {
                // The cast carries CHECKOVERFLOW only when CheckedContext.IsNormal holds.
                return NewCast(expr, to, CheckedContext.IsNormal ? EXPRFLAG.CHECKOVERFLOW : 0);
            }
            return null;
        }

        /// <summary>
        /// fixed (T* p = array | string | &amp;v) body: the object is kept in a pinned local for
        /// the body; p points to its first element (null for a null string or a null or empty array).
        /// </summary>
        private EXPRSTMT BindFixed(FORSTMTNODE node)
        {
            // The block scopes the fixed locals and their pins to this statement. Early errors
            // close it with whatever was already listed, and then the body is not bound.
            EXPRBLOCK block = OpenBlock(node, SCOPEFLAGS.NONE);
            StmtList list = new StmtList();
            DECLSTMTNODE declNode = node.InitialNode as DECLSTMTNODE;
            if (declNode == null || !CheckUnsafe(node))
            {
                if (declNode == null)
                {
                    compiler.Error(node, CSCERRID.ERR_FixedMustInit);
                }
                return CloseBlock(block, list);
            }
            TYPESYM type = BindType(declNode.TypeNode);
            if (!type.IsPTRSYM)
            {
                compiler.Error(declNode, CSCERRID.ERR_BadFixedInitType);
                return CloseBlock(block, list);
            }
            // Each declarator is bound independently; the body is bound once, after all of them.
            foreach (BASENODE item in Items(declNode.VariablesNode))
            {
                VARDECLNODE v = item as VARDECLNODE;
                LOCVARSYM local = DeclareLocal(v.NameNode, type, v);
                if (local == null || v.ArgumentsNode == null)
                {
                    compiler.Error(v, CSCERRID.ERR_FixedMustInit);
                    continue;
                }
                // The fixed local is read-only and is marked assigned before its initializer
                // binds.
                local.IsNonWriteable = true;
                NoteAssigned(local, NewError(v));
                EXPRDECL decl = New<EXPRDECL>(EXPRKIND.DECL, v, null);
                decl.LocVarSym = local;
                // A cast initializer is reported and replaced by an error node, and fixedInit
                // stays false for it.
                bool isCast = (v.ArgumentsNode as BINOPNODE)?.Op == OPERATOR.CAST;
                if (isCast)
                {
                    compiler.Error(v.ArgumentsNode, CSCERRID.ERR_BadCastInFixed);
                }
                fixedInit = !isCast;
                EXPR init = isCast ? NewError(v) : BindExpr(v.ArgumentsNode);
                fixedInit = false;
                if (!init.IsOK)
                {
                    decl.InitialExpr = init;
                    list.Add(decl);
                    continue;
                }
                // For &v, a durable pinned temp of by-reference type takes the address of v. The
                // declared local receives that pin cast to T*, and the pin assignment is listed
                // before the declaration.
                if (init.Kind == EXPRKIND.ADDR)
                {
                    EXPR target = (init as EXPRBINOP).Operand1;
                    LOCVARSYM pin = NewTempLocal(SymMgr.GetParamModifier(target.TypeSym, false), TEMP_KIND.DURABLE);
                    pin.LocSlotInfo.IsPinned = true;
                    list.Add(NewStmtExpr(Assign(NewLocalExpr(pin, null), NewBinop(EXPRKIND.ADDR, pin.TypeSym, target, null, v)), v));
                    decl.InitialExpr = MustConvert(NewCast(NewLocalExpr(pin, null), SymMgr.GetPtrType(target.TypeSym), 0), type, v.ArgumentsNode);
                    list.Add(decl);
                }
                else if (init.TypeSym.IsPredefType(PREDEFTYPE.STRING))
                {
                    // For a string, the pinned temp holds the string itself. The pointer is its
                    // byte* address plus RuntimeHelpers.OffsetToStringData, or plus 0 when that
                    // type lookup yields null, then cast to char* and to the declared type.
                    LOCVARSYM pin = NewTempLocal(init.TypeSym, TEMP_KIND.FIXED_STRING);
                    pin.LocSlotInfo.IsPinned = true;
                    list.Add(NewStmtExpr(Assign(NewLocalExpr(pin, null), init), v));
                    AGGTYPESYM helpers = compiler.GetOptPredefTypeErr(PREDEFTYPE.RUNTIMEHELPERS, true);
                    EXPR offset = helpers == null ? NewInt(0, null)
                        : BindPredefCall(v, helpers, compiler.NameManager.GetPredefinedName(PREDEFNAME.OFFSETTOSTRINGDATA), null, null, true);
                    PTRSYM bytePtr = SymMgr.GetPtrType(PT(PREDEFTYPE.BYTE));
                    EXPR start = NewBinop(EXPRKIND.ADD, bytePtr, NewCast(NewLocalExpr(pin, null), bytePtr, 0), offset, v);
                    decl.InitialExpr = MustConvert(NewCast(start, SymMgr.GetPtrType(PT(PREDEFTYPE.CHAR)), 0), type, v.ArgumentsNode);
                    list.Add(decl);
                    EXPRLABEL done = NewExprLabel();
                    // When the pinned string is non-null, control jumps to done. Otherwise the
                    // local is reset to a null pointer, because the start computed above from a
                    // null string plus the offset would not be null.
                    list.Add(NewGotoIf(NewBinop(EXPRKIND.EQ, PT(PREDEFTYPE.BOOL), NewLocalExpr(pin, null), NewConst(pin.TypeSym, null, null), null), done, false, null));
                    list.Add(NewStmtExpr(Assign(NewLocalExpr(local, null), NewConst(type, null, null)), v));
                    list.Add(done);
                }
                else if (init.TypeSym.IsARRAYSYM)
                {
                    ARRAYSYM array = init.TypeSym as ARRAYSYM;
                    // The array is stored once in a short-lived temp, so the initializer is
                    // evaluated only once.
                    LOCVARSYM arr = NewTempLocal(array, TEMP_KIND.SHORTLIVED);
                    LOCVARSYM pin = NewTempLocal(SymMgr.GetParamModifier(array.ElementTypeSym, false), TEMP_KIND.DURABLE);
                    pin.LocSlotInfo.IsPinned = true;
                    EXPRLABEL isNull = NewExprLabel(), done = NewExprLabel();
                    AGGTYPESYM boolType = PT(PREDEFTYPE.BOOL);
                    list.Add(NewStmtExpr(Assign(NewLocalExpr(arr, null), init), v));
                    // A null array or one of length 0 jumps to isNull, where the local is declared
                    // with a null pointer instead.
                    list.Add(NewGotoIf(NewBinop(EXPRKIND.EQ, boolType, NewLocalExpr(arr, null), NewConst(array, null, null), null), isNull, true, null));
                    list.Add(NewGotoIf(NewBinop(EXPRKIND.EQ, boolType, NewBinop(EXPRKIND.ARRLENGTH, PT(PREDEFTYPE.INT), NewLocalExpr(arr, null), null, null), NewInt(0, null), null), isNull, true, null));
                    List<EXPR> zeros = new List<EXPR>();
                    // One zero index is built per dimension; for example, int[,] is pinned at
                    // element [0,0].
                    for (int i = 0; i < array.Rank; i++)
                    {
                        zeros.Add(NewInt(0, null));
                    }
                    EXPR first = NewBinop(EXPRKIND.ARRINDEX, array.ElementTypeSym, NewLocalExpr(arr, null), MakeList(zeros), v);
                    list.Add(NewStmtExpr(Assign(NewLocalExpr(pin, null), NewBinop(EXPRKIND.ADDR, pin.TypeSym, first, null, v)), v));
                    decl.InitialExpr = MustConvert(NewCast(NewLocalExpr(pin, null), SymMgr.GetPtrType(array.ElementTypeSym), 0), type, v.ArgumentsNode);
                    list.Add(decl);
                    // Both paths declare the local: the pinned path jumps over the null path to
                    // done.
                    list.Add(NewGoto(done, null));
                    list.Add(isNull);
                    EXPRDECL nullDecl = New<EXPRDECL>(EXPRKIND.DECL, v, null);
                    nullDecl.LocVarSym = local;
                    nullDecl.InitialExpr = NewConst(type, null, null);
                    list.Add(nullDecl);
                    list.Add(done);
                }
                else
                {
                    // Any other initializer type, such as a plain pointer value, is rejected, and
                    // the local is declared with an error node.
                    compiler.Error(v.ArgumentsNode, CSCERRID.ERR_BadFixedInitType);
                    decl.InitialExpr = NewError(v);
                    list.Add(decl);
                }
            }
            // The body is bound inside the block, after every pin assignment, so the pins stay in
            // scope for all of it.
            list.Add(BindEmbedded(node.StatementNode));
            return CloseBlock(block, list);
        }

        /// <summary>
        /// stackalloc T[n]: LOCALLOC of n * sizeof(T) bytes, typed T*.
        /// </summary>
        private EXPR BindStackAlloc(NEWNODE node)
        {
            TYPESYM elem = BindType(node.TypeNode);
            // The count is bound before the checks, so its own errors come out first.
            EXPR count = BindRValue(node.ArgumentsNode);
            if (elem.IsERRORSYM || !count.IsOK || !CheckUnsafe(node) || !CheckElementType(elem, node))
            {
                return NewError(node);
            }
            // stackalloc is accepted only as the direct initializer of a local declarator, and
            // never inside a field initializer.
            if (!(node.ParentNode is VARDECLNODE) || inFieldInit)
            {
                compiler.Error(node, CSCERRID.ERR_InvalidExprTerm, new ErrArg("stackalloc"));
                return NewError(node);
            }
            // Scopes are walked outward to the root, so a catch or finally at any depth forbids
            // stackalloc.
            for (SCOPESYM scope = curScope; scope != null; scope = scope.ParentSym as SCOPESYM)
            {
                if ((scope.ScopeFlags & (SCOPEFLAGS.CATCHSCOPE | SCOPEFLAGS.FINALLYSCOPE)) != 0)
                {
                    compiler.Error(node, CSCERRID.ERR_StackallocInCatchFinally);
                    return NewError(node);
                }
            }
            count = MustConvert(count, PT(PREDEFTYPE.INT), node.ArgumentsNode);
            if (!count.IsOK)
            {
                return count;
            }
            // Only a constant negative count is rejected here; a non-constant count is not
            // range-checked at this point.
            if (count.Kind == EXPRKIND.CONSTANT && (count as EXPRCONSTANT).ConstVal.GetInt() < 0)
            {
                compiler.Error(node.ArgumentsNode, CSCERRID.ERR_NegativeStackAllocSize);
                return NewError(node);
            }
            // The byte count is count times the element size, with overflow checking. For example,
            // stackalloc long[10] allocates 80 bytes typed long*.
            EXPR bytes = NewBinop(EXPRKIND.MUL, PT(PREDEFTYPE.INT), count, ElementSize(elem, node), node);
            bytes.Flags |= EXPRFLAG.CHECKOVERFLOW;
            return NewBinop(EXPRKIND.LOCALLOC, SymMgr.GetPtrType(elem), bytes, null, node);
        }
    }
}
