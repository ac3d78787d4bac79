/*
 * Binds anonymous object creation expressions. BindAnonymousObject collects a name and a bound
 * value for each initializer item and checks them. It passes both lists to NewAnonymousObject,
 * which gets the class from GetAnonymousType and builds a constructor call with the values in
 * declaration order. GetAnonymousType keeps one generic class per ordered list of member names in
 * anonTypes, so expressions with the same names in the same order share a class and differ only in
 * type arguments. The first time a list of names is seen, it creates the class, its type
 * parameters, fields, getters, constructor and the three object overrides, compiling each
 * fabricated body between a save and a restore of the binder's field context.
 */
using System;
using System.Collections.Generic;

namespace Pelnorex
{
    // Anonymous types: new { A = x, y.B } makes (once per list of member names and types) a sealed
    // class with read-only properties, a constructor taking the values in order, and Equals,
    // GetHashCode and ToString over the values.
    internal partial class FUNCBREC
    {
        /// <summary>
        /// Keyed by the member names joined with ';' in order, so { A, B } and { B, A } get
        /// different classes. The member types are not part of the key because they become type
        /// arguments of the shared class.
        /// </summary>
        private readonly Dictionary<string, AGGSYM> anonTypes = new Dictionary<string, AGGSYM>();

        /// <summary>
        /// Returns an error expression, after reporting, when an item yields no name, repeats a
        /// name, or has a value with no usable type. Otherwise it returns the anonymous object's
        /// constructor call.
        /// </summary>
        private EXPR BindAnonymousObject(NEWNODE node)
        {
            List<string> names = new List<string>();
            List<EXPR> values = new List<EXPR>();
            foreach (BASENODE item in InitializerItems(node.InitialNode))
            {
                BASENODE valueNode = item;
                string name = null;
                // Three item shapes give a name: x = value takes x, a bare name takes itself, and
                // a member access a.b takes b. Any other expression leaves name null and is
                // rejected below.
                if (item.Kind == NODEKIND.BINOP && item.Op == OPERATOR.ASSIGN && (item as BINOPNODE).Operand1 is NAMENODE)
                {
                    name = ((item as BINOPNODE).Operand1 as NAMENODE).Name;
                    valueNode = (item as BINOPNODE).Operand2;
                }
                else if (item is NAMENODE)
                {
                    name = (item as NAMENODE).Name;
                }
                else if (item.Kind == NODEKIND.DOT && (item as BINOPNODE).Operand2 is NAMENODE)
                {
                    name = ((item as BINOPNODE).Operand2 as NAMENODE).Name;
                }
                // The value is bound even when the name is then rejected, so binding errors inside
                // the value are still reported.
                EXPR value = BindRValue(valueNode);
                // Names are compared exactly with List.Contains, so new { a, a = 1 } fails on its
                // second item.
                if (name == null || names.Contains(name))
                {
                    compiler.Error(item, CSCERRID.ERR_InvalidAnonTypeMemberDeclarator);
                    return NewError(node);
                }
                // Only checked when binding succeeded. Null, void, method groups, anonymous
                // methods, lambdas and pointers give no type that can serve as a member's type
                // argument, so they are rejected.
                if (value.IsOK && (value.TypeSym.IsNULLSYM || value.TypeSym.IsVOIDSYM || value.Kind == EXPRKIND.MEMGRP || value.TypeSym.IsANONMETHSYM || value.TypeSym.IsLAMBDAEXPRSYM || value.TypeSym.IsPTRSYM))
                {
                    compiler.Error(item, CSCERRID.ERR_InvalidAnonTypeMemberDeclarator);
                    return NewError(node);
                }
                names.Add(name);
                values.Add(value);
            }
            // An item whose value failed to bind is still added to the lists, so the whole
            // expression becomes an error here rather than building a class over an error type.
            if (!values.TrueForAll(v => v.IsOK))
            {
                return NewError(node);
            }
            return NewAnonymousObject(names, values, node);
        }

        private EXPR NewAnonymousObject(List<string> names, List<EXPR> values, BASENODE node)
        {
            // The value types become the type arguments, so new { A = 1 } and new { A = "x" } use
            // the same class instantiated with int and with string.
            AGGTYPESYM type = GetAnonymousType(names, values.ConvertAll(v => v.TypeSym));
            METHSYM ctor = FindMember(compiler.NameManager.GetPredefinedName(PREDEFNAME.CTOR), type.GetAggregate(), SYMBMASK.METHSYM) as METHSYM;
            EXPR call = BuildCall(node, new MethWithInst(ctor, type, null), null, values, false);
            // Marks the call as an object creation and gives it the instantiated class as its type
            // instead of the constructor's void return.
            call.Flags |= EXPRFLAG.NEWOBJCALL;
            call.TypeSym = type;
            return call;
        }

        /// <summary>
        /// The anonymous class for these member names (generic over the member types, made and
        /// compiled the first time) instantiated with these types.
        /// </summary>
        private AGGTYPESYM GetAnonymousType(List<string> names, List<TYPESYM> types)
        {
            // For names A and B the key is "A;B".
            string key = string.Join(";", names.ToArray());
            AGGSYM agg;
            if (anonTypes.TryGetValue(key, out agg))
            {
                return SymMgr.GetInstAgg(agg, SymMgr.AllocParams(types));
            }
            // The class is placed in the outermost namespace declaration, reached through
            // ParentNsDeclSym, wherever the expression appears.
            NSDECLSYM root = parentDecl.GetNsDecl();
            while (root.ParentNsDeclSym != null)
            {
                root = root.ParentNsDeclSym;
            }
            // The count before insertion numbers the classes 0, 1, 2 in creation order, so each
            // new key gets a distinct class name.
            agg = SymMgr.CreateAgg("<>f__AnonymousType" + anonTypes.Count, root);
            AGGDECLSYM decl = SymMgr.CreateAggDecl(agg, root);
            agg.AggKind = AggKindEnum.Class;
            agg.Access = ACCESS.INTERNAL;
            agg.IsSealed = true;
            agg.IsFabricated = true;
            agg.Interfaces = agg.AllInterfaces = BSYMMGR.EmptyTypeArray;
            List<TYPESYM> vars = new List<TYPESYM>();
            for (int i = 0; i < names.Count; i++)
            {
                // One type parameter per member, indexed by member position, so type argument i is
                // the type of value i.
                TYVARSYM var = SymMgr.CreateGlobalSym(SYMKIND.TYVARSYM, "<" + names[i] + ">j__TPar", agg) as TYVARSYM;
                var.Index = var.TotalIndex = i;
                var.Access = ACCESS.PRIVATE;
                var.AggState = AggStateEnum.Declared;
                compiler.SetBounds(var, BSYMMGR.EmptyTypeArray, false);
                compiler.ResolveBounds(var, false);
                vars.Add(var);
            }
            agg.TypeVariables = agg.AllTypeVariables = SymMgr.AllocParams(vars);
            compiler.SetBaseType(agg, PT(PREDEFTYPE.OBJECT));
            agg.AggState = AggStateEnum.Prepared;
            // Recorded in the cache before the members are built, so a later lookup with the same
            // names finds it by key. It is emitted as a definition with its bases before any
            // member.
            anonTypes[key] = agg;
            compiler.Emitter.EmitAggregateDef(agg);
            compiler.Emitter.EmitAggregateBases(agg);
            AGGTYPESYM type = agg.GetThisType();
            AGGTYPESYM obj = PT(PREDEFTYPE.OBJECT), str = PT(PREDEFTYPE.STRING), intType = PT(PREDEFTYPE.INT), boolType = PT(PREDEFTYPE.BOOL);

            // The fabricated bodies below are bound with this binder's own state, which is saved
            // here and restored once all bodies are compiled.
            FieldContext saved = SaveContext();
            // self stands for this in every fabricated body: getters, constructor, ToString,
            // Equals and GetHashCode.
            LOCVARSYM self = NewFabricatedThis(type);
            List<MEMBVARSYM> fields = new List<MEMBVARSYM>();
            for (int i = 0; i < names.Count; i++)
            {
                // Each member gets a private read-only backing field typed by its type parameter,
                // and a public property of the member's own name whose getter returns that field.
                MEMBVARSYM field = NewFabricatedField(agg, "<" + names[i] + ">i__Field", vars[i]);
                field.Access = ACCESS.PRIVATE;
                field.IsReadOnly = true;
                fields.Add(field);
                PROPSYM prop = SymMgr.CreateGlobalSym(SYMKIND.PROPSYM, names[i], agg) as PROPSYM;
                prop.Access = ACCESS.PUBLIC;
                prop.ReturnTypeSym = vars[i];
                prop.ParameterTypes = BSYMMGR.EmptyTypeArray;
                prop.ContainingAggDeclSym = decl;
                prop.IsFabricated = true;
                METHSYM getter = NewFabricatedMethod(agg, "get_" + names[i], vars[i], BSYMMGR.EmptyTypeArray, false);
                getter.Access = ACCESS.PUBLIC;
                getter.MethodKind = MethodKindEnum.PropAccessor;
                getter.AccessorKind = AccessorKindEnum.Get;
                getter.PropertySym = prop;
                prop.GetMethodSym = getter;
                // The getter body is a single return of self.field, compiled immediately.
                CompileFabricated(getter, IterReturn(FieldOf(NewLocalExpr(self, null), field, type), false, null), false);
                compiler.Emitter.EmitPropertyDef(prop);
            }

            // The constructor takes one parameter per member, in member order, typed by the type
            // parameters.
            METHSYM ctor = NewFabricatedMethod(agg, compiler.NameManager.GetPredefinedName(PREDEFNAME.CTOR), SymMgr.GetVoid(), SymMgr.AllocParams(vars), false);
            ctor.Access = ACCESS.PUBLIC;
            ctor.MethodKind = MethodKindEnum.Ctor;
            StmtList ctorBody = new StmtList();
            METHSYM objCtor = FindMember(ctor.Name, obj.GetAggregate(), SYMBMASK.METHSYM) as METHSYM;
            // The body first calls object's constructor on this, before any field is assigned.
            ctorBody.Add(NewStmtExpr(BuildCall(null, new MethWithInst(objCtor, obj, null), NewLocalExpr(self, null), null, false), null));
            for (int i = 0; i < names.Count; i++)
            {
                LOCVARSYM arg = NewTempLocal(vars[i], TEMP_KIND.SHORTLIVED);
                arg.LocSlotInfo.IsParameter = true;
                // Parameter slots start at 1 because slot 0 holds this, so parameter i lands in
                // slot i + 1 and is assigned to field i.
                arg.LocSlotInfo.Index = i + 1;
                ctorBody.Add(NewStmtExpr(Assign(FieldOf(NewLocalExpr(self, null), fields[i], type), NewLocalExpr(arg, null)), null));
            }
            CompileFabricated(ctor, ctorBody.First, false);

            // ToString: "{ A = " + a + ", B = " + b + " }"
            EXPR text = NewConst(str, "{ ", null);
            // For members A and B this builds "{ " + "A = " + a + ", B = " + b + " }".
            for (int i = 0; i < names.Count; i++)
            {
                text = BindConcat(null, text, NewConst(str, (i == 0 ? "" : ", ") + names[i] + " = ", null));
                text = BindConcat(null, text, FieldOf(NewLocalExpr(self, null), fields[i], type));
            }
            // With no members the closing text is "}", so the result is "{ }" rather than "{  }".
            text = BindConcat(null, text, NewConst(str, names.Count == 0 ? "}" : " }", null));
            OverrideObjectMethod(agg, PREDEFNAME.TOSTRING, str, BSYMMGR.EmptyTypeArray, IterReturn(text, false, null));

            // Equals(object): same class and every value equal (object.Equals)
            LOCVARSYM other = NewTempLocal(obj, TEMP_KIND.SHORTLIVED);
            other.LocSlotInfo.IsParameter = true;
            // The Equals parameter is in slot 1. that is a local holding the parameter converted
            // with as, which is null when the argument is not of this class.
            other.LocSlotInfo.Index = 1;
            LOCVARSYM that = NewTempLocal(type, TEMP_KIND.SHORTLIVED);
            EXPR asType = NewBinop(EXPRKIND.AS, type, NewLocalExpr(other, null), New<EXPRTYPE>(EXPRKIND.TYPE, null, type), null);
            // The test starts with that != null and then, for each field, is combined by logical
            // and with object.Equals(field, that.field), with both values boxed to object. With no
            // members Equals is just that != null.
            EXPR equal = NewBinop(EXPRKIND.NE, boolType, NewLocalExpr(that, null), NewConst(type, null, null), null);
            string equalsName = compiler.NameManager.GetPredefinedName(PREDEFNAME.EQUALS);
            for (int i = 0; i < names.Count; i++)
            {
                List<EXPR> pair = new List<EXPR> {
                    Convert(FieldOf(NewLocalExpr(self, null), fields[i], type), obj, ConvFlags.None, null),
                    Convert(FieldOf(NewLocalExpr(that, null), fields[i], type), obj, ConvFlags.None, null) };
                equal = NewBinop(EXPRKIND.LOGAND, boolType, equal, BindPredefCall(null, obj, equalsName, null, pair, false), null);
            }
            StmtList equalsBody = new StmtList();
            // The as conversion is stored in that before the comparison is returned, because the
            // comparison reads it.
            equalsBody.Add(NewStmtExpr(Assign(NewLocalExpr(that, null), asType), null));
            equalsBody.Add(IterReturn(equal, false, null));
            OverrideObjectMethod(agg, PREDEFNAME.EQUALS, boolType, SymMgr.AllocParams(obj), equalsBody.First);

            // GetHashCode: the values' hash codes (0 for null) combined
            EXPR hash = NewInt(0x1a2b3c4d, null);
            string hashName = compiler.NameManager.GetPredefinedName(PREDEFNAME.GETHASHCODE);
            for (int i = 0; i < names.Count; i++)
            {
                // Each field is boxed into a temporary once, so the null test and the GetHashCode
                // call read the same value. A null value contributes 0.
                EXPRSTTMP boxed = NewTemp(Convert(FieldOf(NewLocalExpr(self, null), fields[i], type), obj, ConvFlags.None, null));
                EXPR code = NewBinop(EXPRKIND.QMARK, intType, NewBinop(EXPRKIND.EQ, boolType, LoadTemp(boxed), NewConst(obj, null, null), null),
                    NewBinop(EXPRKIND.COLON, intType, NewInt(0, null), BindPredefCall(null, obj, hashName, LoadTemp(boxed), null, false), null), null);
                hash = NewBinop(EXPRKIND.BITXOR, intType, NewBinop(EXPRKIND.MUL, intType, hash, NewInt(-1521134295, null), null), Seq(boxed, code), null);
            }
            OverrideObjectMethod(agg, PREDEFNAME.GETHASHCODE, intType, BSYMMGR.EmptyTypeArray, IterReturn(hash, false, null));
            // Restores the binder state saved before the bodies were built.
            RestoreContext(saved);
            FabricatedAggs.Add(agg);
            // Both the cached path and the creating path return the class instantiated with the
            // caller's member types.
            return SymMgr.GetInstAgg(agg, SymMgr.AllocParams(types));
        }

        /// <summary>
        /// Declares a public virtual override with a predefined name and the given return and
        /// parameter types, and compiles body as its code. ToString, Equals and GetHashCode of the
        /// anonymous class are made this way.
        /// </summary>
        private void OverrideObjectMethod(AGGSYM agg, PREDEFNAME name, TYPESYM ret, TypeArray ps, EXPRSTMT body)
        {
            METHSYM meth = NewFabricatedMethod(agg, compiler.NameManager.GetPredefinedName(name), ret, ps, false);
            meth.Access = ACCESS.PUBLIC;
            meth.IsVirtual = meth.IsOverride = true;
            CompileFabricated(meth, body, false);
        }
    }
}
