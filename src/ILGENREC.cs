/*
 * Turns a bound method body into IL. Compile resets the per-method state and records which
 * protected block holds each label. It then walks the statements with GenStatement, which hands
 * expressions to GenExpr and its helpers for fields, calls, assignments, addresses, arrays,
 * conversions and conditions. Every emit goes through the one ILGenerator in il, so one method
 * must finish before the next starts. Locals are declared lazily per slot, and scratch locals are
 * recycled through freeTemps. Jumps pick br or leave by comparing the label's recorded region with
 * curRegion, and returns inside protected blocks share one exit label.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.SymbolStore;
using System.Reflection;
using System.Reflection.Emit;
using static System.Reflection.Emit.OpCodes;

namespace Pelnorex
{
    /// <summary>
    /// Generates the IL of a bound method body (the EXPR trees that FUNCBREC builds) through the
    /// ILGenerator of the method's MethodBuilder or ConstructorBuilder.
    /// </summary>
    internal class ILGENREC
    {
        /// <summary>
        /// Filled on first use by ILCodeToOpCode and then shared by every instance; it is null
        /// until that first call.
        /// </summary>
        private static Dictionary<ILCODE, OpCode> opCodeMap;

        // Indexed by FUNDTYPE: NONE, I1, I2, I4, U1, U2, U4, I8, U8, R4, R8, REF, STRUCT, PTR, VAR.
        // Nop means the form that takes a type token (ldobj, stobj, ldelem T, stelem T).
        private static readonly OpCode[] ldindOps = { Nop, Ldind_I1, Ldind_I2, Ldind_I4, Ldind_U1, Ldind_U2, Ldind_U4,
            Ldind_I8, Ldind_I8, Ldind_R4, Ldind_R8, Ldind_Ref, Nop, Ldind_I, Nop };
        /// <summary>
        /// A store truncates, so the unsigned types share the signed stind opcodes of their width,
        /// and U8 uses stind.i8.
        /// </summary>
        private static readonly OpCode[] stindOps = { Nop, Stind_I1, Stind_I2, Stind_I4, Stind_I1, Stind_I2, Stind_I4,
            Stind_I8, Stind_I8, Stind_R4, Stind_R8, Stind_Ref, Nop, Stind_I, Nop };
        /// <summary>
        /// U8 loads with ldelem.i8 because both read the same 64 bits; a Nop entry makes GenElemOp
        /// emit the typed ldelem with the element type.
        /// </summary>
        private static readonly OpCode[] ldelemOps = { Nop, Ldelem_I1, Ldelem_I2, Ldelem_I4, Ldelem_U1, Ldelem_U2, Ldelem_U4,
            Ldelem_I8, Ldelem_I8, Ldelem_R4, Ldelem_R8, Ldelem_Ref, Nop, Ldelem_I, Nop };
        /// <summary>
        /// As with stindOps, unsigned elements use the signed store of their width, since the
        /// stored bits are the same.
        /// </summary>
        private static readonly OpCode[] stelemOps = { Nop, Stelem_I1, Stelem_I2, Stelem_I4, Stelem_I1, Stelem_I2, Stelem_I4,
            Stelem_I8, Stelem_I8, Stelem_R4, Stelem_R8, Stelem_Ref, Nop, Stelem_I, Nop };
        // Conversion to each FUNDTYPE: unchecked, checked, checked from an unsigned source.
        private static readonly OpCode[,] convOps = {
            { Nop, Nop, Nop }, { Conv_I1, Conv_Ovf_I1, Conv_Ovf_I1_Un }, { Conv_I2, Conv_Ovf_I2, Conv_Ovf_I2_Un },
            { Conv_I4, Conv_Ovf_I4, Conv_Ovf_I4_Un }, { Conv_U1, Conv_Ovf_U1, Conv_Ovf_U1_Un }, { Conv_U2, Conv_Ovf_U2, Conv_Ovf_U2_Un },
            { Conv_U4, Conv_Ovf_U4, Conv_Ovf_U4_Un }, { Conv_I8, Conv_Ovf_I8, Conv_Ovf_I8_Un }, { Conv_U8, Conv_Ovf_U8, Conv_Ovf_U8_Un },
            { Conv_R4, Conv_R4, Conv_R4 }, { Conv_R8, Conv_R8, Conv_R8 }, { Nop, Nop, Nop }, { Nop, Nop, Nop },
            { Conv_U, Conv_Ovf_U, Conv_Ovf_U_Un } };
        // Value ranges of the integral FUNDTYPEs (NONE to U8).
        private static readonly long[] ftMin = { 0, sbyte.MinValue, short.MinValue, int.MinValue, 0, 0, 0, long.MinValue, 0 };
        /// <summary>
        /// Together with ftMin, this lets GenConversion decide whether every value of the source
        /// fits the target. For example, U2 spans 0 to 65535, which lies inside I4's range, so a
        /// checked ushort-to-int conversion needs no conv.ovf.
        /// </summary>
        private static readonly ulong[] ftMax = { 0, 127, 32767, int.MaxValue, 255, 65535, uint.MaxValue, long.MaxValue, ulong.MaxValue };
        /// <summary>
        /// Indexed by value + 1, so -1 maps to ldc.i4.m1 at index 0 and 8 maps to ldc.i4.8 at index
        /// 9; EmitInt uses it only for that range.
        /// </summary>
        private static readonly OpCode[] smallInts = { Ldc_I4_M1, Ldc_I4_0, Ldc_I4_1, Ldc_I4_2, Ldc_I4_3, Ldc_I4_4,
            Ldc_I4_5, Ldc_I4_6, Ldc_I4_7, Ldc_I4_8 };
        /// <summary>
        /// GetArrayMethod indexes this array by the integer value of ARRAYMETHOD, so that enum's
        /// order must match these names.
        /// </summary>
        private static readonly string[] arrayMethodNames = { ".ctor", "Get", "Set", "Address" };

        private COMPILER compiler;
        /// <summary>
        /// The generator of the method being compiled. Compile sets it and clears it at the end, so
        /// the Gen helpers can only be used during a Compile call.
        /// </summary>
        private ILGenerator il;
        private METHSYM methSym;
        private AGGSYM classSym;
        private ModuleBuilder module;
        /// <summary>
        /// True only when debug info is requested and the method's METHINFO does not opt out. It
        /// gates sequence points, local names and debug nops.
        /// </summary>
        private bool debugInfo;
        // The try, catch or finally block being generated (null outside them) and the one of each label.
        private EXPRBLOCK curRegion;
        /// <summary>
        /// ScanRegions fills this before any code is emitted, so a forward jump already knows its
        /// label's region; a label missing from the map counts as being in the current region.
        /// </summary>
        private readonly Dictionary<EXPRLABEL, EXPRBLOCK> labelRegions = new Dictionary<EXPRLABEL, EXPRBLOCK>();
        /// <summary>
        /// Slots that have been given a LocalBuilder in this method. The set is cleared per
        /// Compile, so a slot seen in an earlier method gets a new local from the current
        /// generator.
        /// </summary>
        private readonly HashSet<LOCSLOTINFO> declaredSlots = new HashSet<LOCSLOTINFO>();
        /// <summary>
        /// Scratch locals ready for reuse; AllocTemp matches them by exact Type.
        /// </summary>
        private readonly List<LocalBuilder> freeTemps = new List<LocalBuilder>();
        /// <summary>
        /// Scratch locals handed out by StmtTemp during the current statement. GenStatement moves
        /// them to freeTemps when the statement ends.
        /// </summary>
        private readonly List<LocalBuilder> stmtTemps = new List<LocalBuilder>();
        /// <summary>
        /// Symbol documents keyed by source file name. They are valid only for documentsModule,
        /// because each one was defined on that module.
        /// </summary>
        private readonly Dictionary<string, ISymbolDocumentWriter> documents = new Dictionary<string, ISymbolDocumentWriter>();
        private ModuleBuilder documentsModule;
        /// <summary>
        /// Holds the return value for returns that must leave a protected block. It is declared on
        /// the first such return that has a value.
        /// </summary>
        private LocalBuilder retLocal;
        /// <summary>
        /// The shared exit that leave jumps to. It stays null until a return inside a protected
        /// block needs it, and Compile marks it after the body.
        /// </summary>
        private Label? retLabel;
        /// <summary>
        /// IL offset of the last label mark or exception-block end, or -1 at the start. When it
        /// equals ILOffset, a jump target sits at the current position with no instruction after it
        /// yet.
        /// </summary>
        private int lastMarkOffset;

        internal ILGENREC(COMPILER comp)
        {
            compiler = comp;
        }

        /// <summary>
        /// Builds the map once by parsing each public static OpCodes field name as an ILCODE,
        /// ignoring case. A code is found only when its name matches a field such as Ldc_I4_S, and
        /// codes with no such field return false.
        /// </summary>
        internal static bool ILCodeToOpCode(ILCODE code, out OpCode opCode)
        {
            if (opCodeMap == null)
            {
                Dictionary<ILCODE, OpCode> map = new Dictionary<ILCODE, OpCode>();
                foreach (FieldInfo field in typeof(OpCodes).GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    ILCODE c;
                    if (Enum.TryParse(field.Name, true, out c))
                    {
                        map[c] = (OpCode)field.GetValue(null);
                    }
                }
                opCodeMap = map;
            }
            return opCodeMap.TryGetValue(code, out opCode);
        }

        /// <summary>
        /// Writes the IL of block, the bound body of meth, into the builder the emitter made for it.
        /// </summary>
        internal void Compile(METHSYM meth, METHINFO info, EXPRBLOCK block)
        {
            // A method with neither builder has nothing to write into, and this is treated as an
            // internal error.
            if (meth.MethodBuilder == null && meth.ConstructorBuilder == null)
            {
                throw new LogicError("ILGENREC.Compile: no builder for " + meth.Name);
            }
            methSym = meth;
            classSym = meth.ClassSym;
            // Constructors and methods use different builder types, and each has its own
            // ILGenerator.
            il = meth.MethodBuilder != null ? meth.MethodBuilder.GetILGenerator() : meth.ConstructorBuilder.GetILGenerator();
            module = classSym.TypeBuilder.Module as ModuleBuilder;
            debugInfo = compiler.OptionManager.GenerateDebugInfo && !info.NoDebugInfo;
            // Documents are defined per module, so the cache is dropped only when the module
            // changes and is otherwise kept across the methods of one module.
            if (documentsModule != module)
            {
                documents.Clear();
                documentsModule = module;
            }
            // All per-method state is reset because one ILGENREC compiles many methods in turn;
            // labels, locals and temps from the previous generator are meaningless in this one.
            curRegion = null;
            retLocal = null;
            retLabel = null;
            lastMarkOffset = -1;
            labelRegions.Clear();
            declaredSlots.Clear();
            freeTemps.Clear();
            stmtTemps.Clear();

            // Regions must be known before generation starts, so that a goto to a label later in
            // the body already chooses between br and leave correctly.
            ScanRegions(block, null);
            GenStatement(block);
            // Only a void method whose body can run off its end gets a final ret here.
            if (block.ReachableEnd() && (meth.ReturnTypeSym == null || meth.ReturnTypeSym.IsVOIDSYM))
            {
                il.Emit(Ret);
            }
            // The common return is placed after the body, outside every protected block, so the
            // leave instructions from returns land there; the value parked in retLocal is loaded
            // back before ret.
            if (retLabel != null)
            {
                Mark(retLabel.Value);
                if (retLocal != null)
                {
                    il.Emit(Ldloc, retLocal);
                }
                il.Emit(Ret);
            }
            if (lastMarkOffset == il.ILOffset)
            {
                // A label (or the end of an exception block) ends the code: only dead jumps reach it.
                il.Emit(Ldnull);
                il.Emit(Throw);
            }
            // After this, any helper call outside Compile fails on the null generator instead of
            // writing into the previous method.
            il = null;
            methSym = null;
            classSym = null;
            module = null;
        }

        //------------------------------------------------------------
        // Statements
        //------------------------------------------------------------

        private void ScanRegions(EXPRSTMT stmt, EXPRBLOCK region)
        {
            // Records, for each label, the innermost try, catch or finally block that contains it,
            // or null at method level. Only blocks, switch labels, switches and try statements are
            // descended into.
            for (; stmt != null; stmt = stmt.NextStatement)
            {
                switch (stmt.Kind)
                {
                    case EXPRKIND.LABEL:
                        labelRegions[stmt as EXPRLABEL] = region;
                        break;
                    case EXPRKIND.SWITCHLABEL:
                        labelRegions[stmt as EXPRLABEL] = region;
                        ScanRegions((stmt as EXPRSWITCHLABEL).StatementsExpr, region);
                        break;
                    case EXPRKIND.BLOCK:
                        ScanRegions((stmt as EXPRBLOCK).StatementsExpr, region);
                        break;
                    case EXPRKIND.SWITCH:
                        ScanRegions((stmt as EXPRSWITCH).BodiesExpr, region);
                        break;
                    case EXPRKIND.TRY:
                        EXPRTRY tryExpr = stmt as EXPRTRY;
                        // The try block's statements get the try block itself as their region, and
                        // each handler's statements get that handler's block.
                        ScanRegions(tryExpr.TryBlockExpr.StatementsExpr, tryExpr.TryBlockExpr);
                        for (EXPRSTMT h = tryExpr.HandlersExpr; h != null; h = h.NextStatement)
                        {
                            // A finally handler is stored as a plain EXPRBLOCK, while a catch is
                            // an EXPRHANDLER that wraps its block.
                            EXPRBLOCK b = h as EXPRBLOCK ?? (h as EXPRHANDLER).HandlerBlock;
                            ScanRegions(b.StatementsExpr, b);
                        }
                        break;
                }
            }
        }

        private void GenStatements(EXPRSTMT stmt)
        {
            for (; stmt != null; stmt = stmt.NextStatement)
            {
                GenStatement(stmt);
            }
        }

        private void GenStatement(EXPRSTMT stmt)
        {
            // Labels and blocks may be reached by jumps even when flow does not fall into them.
            if (!stmt.Reachable() && stmt.Kind != EXPRKIND.LABEL && stmt.Kind != EXPRKIND.SWITCHLABEL && stmt.Kind != EXPRKIND.BLOCK)
            {
                return;
            }
            // Blocks and labels get no sequence point of their own; the statements inside them do.
            if (debugInfo && stmt.TreeNode != null && stmt.Kind != EXPRKIND.BLOCK && !(stmt is EXPRLABEL))
            {
                MarkSequencePoint(stmt.TreeNode);
            }
            switch (stmt.Kind)
            {
                case EXPRKIND.BLOCK:
                    GenStatements((stmt as EXPRBLOCK).StatementsExpr);
                    break;
                case EXPRKIND.STMTAS:
                    // The value of a statement expression is discarded, so GenExpr either never
                    // pushes it or pops it.
                    GenExpr((stmt as EXPRSTMTAS).Expr, false);
                    break;
                case EXPRKIND.DECL:
                    EXPRDECL decl = stmt as EXPRDECL;
                    if (decl.InitialExpr != null)
                    {
                        // A declaration with an initializer stores the value just like an
                        // assignment to the local.
                        GenExpr(decl.InitialExpr, true);
                        StoreLocal(decl.LocVarSym);
                    }
                    else if (debugInfo)
                    {
                        // Without an initializer the local is still declared under debug info, so
                        // its name appears in the symbols even if it is never assigned; otherwise
                        // it is declared on first use.
                        GetLocal(decl.LocVarSym);
                    }
                    break;
                case EXPRKIND.RETURN:
                    GenReturn(stmt as EXPRRETURN);
                    break;
                case EXPRKIND.THROW:
                    EXPR thrown = (stmt as EXPRTHROW).ObjectExpr;
                    // A throw with no operand rethrows the exception currently being handled.
                    if (thrown == null)
                    {
                        il.Emit(Rethrow);
                    }
                    else
                    {
                        GenExpr(thrown, true);
                        il.Emit(Throw);
                    }
                    break;
                case EXPRKIND.LABEL:
                    Mark(GetLabel(stmt as EXPRLABEL));
                    break;
                case EXPRKIND.GOTO:
                    GenJump((stmt as EXPRGOTO).LabelExpr);
                    break;
                case EXPRKIND.GOTOIF:
                    GenGotoIf(stmt as EXPRGOTOIF);
                    break;
                case EXPRKIND.SWITCH:
                    GenSwitch(stmt as EXPRSWITCH);
                    break;
                case EXPRKIND.SWITCHLABEL:
                    Mark(GetLabel(stmt as EXPRLABEL));
                    // A switch label carries its own statements, which are generated right after
                    // the label is marked.
                    GenStatements((stmt as EXPRSWITCHLABEL).StatementsExpr);
                    break;
                case EXPRKIND.TRY:
                    GenTry(stmt as EXPRTRY);
                    break;
                case EXPRKIND.DEBUGNOOP:
                    // The nop is emitted only for debug builds that are not optimized.
                    if (debugInfo && !compiler.OptionManager.Optimize)
                    {
                        il.Emit(Nop);
                    }
                    break;
                // NOOP and DELIM statements produce no IL.
                case EXPRKIND.NOOP:
                case EXPRKIND.DELIM:
                    break;
                default:
                    // Any other statement kind is an internal error.
                    throw new LogicError("ILGENREC.GenStatement: " + stmt.Kind);
            }
            // Temps taken with StmtTemp during this statement become reusable once it ends; nested
            // statements release theirs first, because each of them also passes through here.
            freeTemps.AddRange(stmtTemps);
            stmtTemps.Clear();
        }

        /// <summary>
        /// Maps the code that follows to the source position of node (with /debug).
        /// </summary>
        private void MarkSequencePoint(BASENODE node)
        {
            ERRLOC loc = new ERRLOC(compiler.MainSymbolManager, node, true);
            // Nodes that have no source position get no sequence point.
            if (!loc.HasLocation)
            {
                return;
            }
            // A mapped position (MappedLineIndex >= 0) replaces both the real file name and the
            // real line.
            string file = loc.MappedLineIndex >= 0 ? loc.SourceMapFileName : loc.SourceFileName;
            ISymbolDocumentWriter doc;
            if (!documents.TryGetValue(file, out doc))
            {
                // Each document is defined once per file name and reused; the three Guid.Empty
                // values leave language, vendor and document type unspecified.
                documents[file] = doc = module.DefineDocument(file, Guid.Empty, Guid.Empty, Guid.Empty);
            }
            int line = (loc.MappedLineIndex >= 0 ? loc.MappedLineIndex : loc.LineIndex) + 1;
            il.MarkSequencePoint(doc, line, loc.CharIndex + 1, line, loc.CharIndex + 1 + loc.Extent);
        }

        /// <summary>
        /// Pushes the return value, then exits with ret at method level. Inside a try, catch or
        /// finally block the value is parked in retLocal and control leaves to retLabel, which
        /// Compile emits after the body.
        /// </summary>
        private void GenReturn(EXPRRETURN ret)
        {
            if (ret.ObjectExpr != null)
            {
                GenExpr(ret.ObjectExpr, true);
            }
            if (curRegion == null)
            {
                il.Emit(Ret);
                return;
            }
            // Inside a protected block: leave to the common return at the end of the method.
            if (ret.ObjectExpr != null)
            {
                if (retLocal == null)
                {
                    // The local has the method's return type and is shared by every return that
                    // leaves a protected block.
                    retLocal = il.DeclareLocal(T(methSym.ReturnTypeSym));
                }
                il.Emit(Stloc, retLocal);
            }
            if (retLabel == null)
            {
                retLabel = il.DefineLabel();
            }
            // leave also empties the evaluation stack and runs any enclosing finally blocks on the
            // way out.
            il.Emit(Leave, retLabel.Value);
        }

        /// <summary>
        /// A jump stays inside its region when the label's recorded region equals curRegion; a
        /// label that ScanRegions never saw also counts as local.
        /// </summary>
        private bool SameRegion(EXPRLABEL label)
        {
            EXPRBLOCK region;
            return !labelRegions.TryGetValue(label, out region) || region == curRegion;
        }

        private void GenJump(EXPRLABEL label)
        {
            // br may not cross a protected-block boundary, so a jump to a label in another region
            // uses leave.
            il.Emit(SameRegion(label) ? Br : Leave, GetLabel(label));
        }

        private void GenGotoIf(EXPRGOTOIF gotoIf)
        {
            EXPR cond = gotoIf.ConditionExpr;
            // When the outcome is fixed, the condition is still evaluated for its side effects
            // with the value dropped, and only an always-jump emits the jump.
            if (gotoIf.FNeverJumps() || gotoIf.AlwaysJumps())
            {
                GenExpr(cond, false);
                if (gotoIf.AlwaysJumps())
                {
                    GenJump(gotoIf.LabelExpr);
                }
            }
            else if (SameRegion(gotoIf.LabelExpr))
            {
                GenCondBranch(cond, GetLabel(gotoIf.LabelExpr), gotoIf.HasSense);
            }
            else
            {
                // Conditional branches cannot leave a protected block, so the test is inverted to
                // skip over an unconditional leave. With HasSense true, a false condition branches
                // to skip and a true one reaches the leave.
                Label skip = il.DefineLabel();
                GenCondBranch(cond, skip, !gotoIf.HasSense);
                il.Emit(Leave, GetLabel(gotoIf.LabelExpr));
                Mark(skip);
            }
        }

        private void GenTry(EXPRTRY tryExpr)
        {
            // The enclosing region is saved so it can be restored once the whole try statement is
            // done.
            EXPRBLOCK outer = curRegion;
            if (lastMarkOffset == il.ILOffset)
            {
                il.Emit(Nop); // a label just before the try must lie outside it, so a jump to it leaves the try
            }
            il.BeginExceptionBlock();
            curRegion = tryExpr.TryBlockExpr;
            GenStatement(tryExpr.TryBlockExpr);
            // LITERALCONST on the try marks the try-finally form, whose HandlersExpr is the
            // finally block itself; otherwise HandlersExpr is a chain of EXPRHANDLER catch
            // clauses.
            if ((tryExpr.Flags & EXPRFLAG.LITERALCONST) != 0)
            {
                il.BeginFinallyBlock();
                curRegion = tryExpr.HandlersExpr as EXPRBLOCK;
                GenStatement(curRegion);
            }
            else
            {
                for (EXPRSTMT stmt = tryExpr.HandlersExpr; stmt != null; stmt = stmt.NextStatement)
                {
                    EXPRHANDLER handler = stmt as EXPRHANDLER;
                    // BeginCatchBlock starts the handler with the caught exception on the stack,
                    // typed as the catch type.
                    il.BeginCatchBlock(T(handler.TypeSym));
                    if (handler.ParameterSym != null)
                    {
                        // When the catch type is a type variable, the object is converted with
                        // unbox.any to that type before it is stored in the parameter.
                        if (handler.TypeSym.IsTYVARSYM)
                        {
                            il.Emit(Unbox_Any, T(handler.TypeSym));
                        }
                        StoreLocal(handler.ParameterSym);
                    }
                    else
                    {
                        // Without a parameter the exception object is popped, so the handler body
                        // starts with an empty stack.
                        il.Emit(Pop);
                    }
                    // curRegion switches to each handler block in turn, so jumps and returns
                    // inside it see the right region.
                    curRegion = handler.HandlerBlock;
                    GenStatement(handler.HandlerBlock);
                }
            }
            // EndExceptionBlock places the label that ends the try. Recording its offset lets a
            // following try, or the end of Compile, see that a target sits at the current
            // position.
            il.EndExceptionBlock();
            curRegion = outer;
            lastMarkOffset = il.ILOffset;
        }

        /// <summary>
        /// Compares strings one by one; integral keys go through jump tables where they are dense
        /// enough and through single compares elsewhere.
        /// </summary>
        private void GenSwitch(EXPRSWITCH sw)
        {
            TYPESYM type = sw.ArgumentExpr.TypeSym;
            FUNDTYPE ft = type.FundamentalType();
            Type sysType = T(type);
            GenExpr(sw.ArgumentExpr, true);
            // The argument is evaluated once into a statement temp, because every compare reloads
            // it.
            LocalBuilder value = StmtTemp(sysType);
            il.Emit(Stloc, value);
            EXPRLABEL deflt = sw.BreakLabelExpr;
            // For a string switch, strEquals is the static two-argument Equals of the argument's
            // type. Integral switches leave it null and collect their keys instead.
            MethodInfo strEquals = ft == FUNDTYPE.REF ? sysType.GetMethod("Equals", new Type[] { sysType, sysType }) : null;
            List<KeyValuePair<long, EXPRLABEL>> keys = new List<KeyValuePair<long, EXPRLABEL>>();
            // Only the first LabelCount entries of LabelArray are used.
            for (int i = 0; i < sw.LabelCount && i < sw.LabelArray.Count; i++)
            {
                EXPRSWITCHLABEL label = sw.LabelArray[i];
                EXPRCONSTANT key = label.KeyExpr as EXPRCONSTANT;
                // The label with no key is the default, and it replaces the break label as the
                // fallback target.
                if (label.KeyExpr == null)
                {
                    deflt = label;
                }
                else if (strEquals == null)
                {
                    keys.Add(new KeyValuePair<long, EXPRLABEL>(key.ConstVal.GetLong(), label));
                }
                else
                {
                    il.Emit(Ldloc, value);
                    // A null case key is tested with brfalse on the value itself rather than
                    // through Equals.
                    if (key.ConstVal.IsNull)
                    {
                        il.Emit(Brfalse, GetLabel(label));
                        continue;
                    }
                    // Non-null string keys are compared in label order, and the first equal key
                    // branches.
                    il.Emit(Ldstr, key.GetStringValue());
                    il.Emit(Call, strEquals);
                    il.Emit(Brtrue, GetLabel(label));
                }
            }
            // Sorting puts neighbouring keys next to each other so that dense runs can be grouped
            // into tables.
            keys.Sort((a, b) => a.Key.CompareTo(b.Key));
            // 64-bit keys are never grouped: each one gets its own ldc.i8 and beq.
            bool isLong = ft == FUNDTYPE.I8 || ft == FUNDTYPE.U8;
            for (int i = 0; i < keys.Count;)
            {
                int j = i + 1;
                // A run grows while its span stays under twice its key count. For keys 1, 2, 3 and
                // 10: 3 - 1 = 2 < 6 keeps 3, but 10 - 1 = 9 is not below 8, so the run is 1 to 3
                // and 10 is left alone.
                while (!isLong && j < keys.Count && keys[j].Key - keys[i].Key < 2 * (j - i + 1))
                {
                    j++;
                }
                // Runs of three or more keys get a jump table. In the example above, the table for
                // 1 to 3 has three slots, and 10 gets a single beq.
                if (j - i >= 3)
                {
                    long low = keys[i].Key;
                    // The table covers every value from the lowest to the highest key of the run;
                    // the slots without a key point to the default.
                    Label[] table = new Label[keys[j - 1].Key - low + 1];
                    for (int k = 0; k < table.Length; k++)
                    {
                        table[k] = GetLabel(deflt);
                    }
                    for (int k = i; k < j; k++)
                    {
                        table[keys[k].Key - low] = GetLabel(keys[k].Value);
                    }
                    il.Emit(Ldloc, value);
                    // switch indexes from zero, so the lowest key is subtracted first. A value
                    // below it wraps to a large unsigned index that lies past the table.
                    if (low != 0)
                    {
                        EmitInt(unchecked((int)low));
                        il.Emit(Sub);
                    }
                    // When the index is past the table, switch falls through to the next group's
                    // compares or to the final jump to the default.
                    il.Emit(Switch, table);
                }
                else
                {
                    // Shorter runs compare each key in turn with beq.
                    for (int k = i; k < j; k++)
                    {
                        il.Emit(Ldloc, value);
                        if (isLong)
                        {
                            il.Emit(Ldc_I8, keys[k].Key);
                        }
                        else
                        {
                            EmitInt(unchecked((int)keys[k].Key));
                        }
                        il.Emit(Beq, GetLabel(keys[k].Value));
                    }
                }
                i = j;
            }
            // A value that matched nothing jumps to the default label, or to the break label when
            // there is none; the bodies follow, each starting at its own label.
            GenJump(deflt);
            GenStatements(sw.BodiesExpr);
        }

        //------------------------------------------------------------
        // Expressions
        //------------------------------------------------------------

        /// <summary>
        /// Generates expr; its value is left on the stack only when used.
        /// </summary>
        private void GenExpr(EXPR expr, bool used)
        {
            // Read by the cases for binary operators.
            EXPRBINOP bin = expr.AsBIN;
            // Cases that return handle used themselves. Cases that break always push exactly one
            // value, which the Pop after the switch drops when it is unused.
            switch (expr.Kind)
            {
                // Constants and locals have no side effects, so an unused one emits nothing.
                case EXPRKIND.CONSTANT:
                    if (used)
                    {
                        GenConstant(expr as EXPRCONSTANT);
                    }
                    return;
                case EXPRKIND.LOCAL:
                    if (used)
                    {
                        LoadLocal((expr as EXPRLOCAL).LocVarSym);
                    }
                    return;
                case EXPRKIND.FIELD:
                    GenField(expr as EXPRFIELD);
                    break;
                case EXPRKIND.PROP:
                    EXPRPROP prop = expr as EXPRPROP;
                    // A property read is a call to its getter, with the property's arguments.
                    GenInvoke(prop.GetMethodWithType.MethSym, prop.GetMethodWithType.AggTypeSym, null, prop.ObjectExpr, prop.ArgumentsExpr, null, prop.Flags, used);
                    return;
                case EXPRKIND.CALL:
                    EXPRCALL call = expr as EXPRCALL;
                    GenInvoke(call.MethodWithInst.MethSym, call.MethodWithInst.AggTypeSym, call.MethodWithInst.TypeArguments, call.ObjectExpr, call.ArgumentsExpr, null, call.Flags, used);
                    return;
                case EXPRKIND.FUNCPTR:
                    EXPRFUNCPTR funcPtr = expr as EXPRFUNCPTR;
                    METHSYM target = funcPtr.MethWithInst.MethSym;
                    MethodInfo targetInfo = GetMethodInfo(target, funcPtr.MethWithInst.AggTypeSym, funcPtr.MethWithInst.TypeArguments);
                    // A function-pointer expression of aggregate type pushes the method's runtime
                    // handle instead of a callable pointer.
                    if (funcPtr.TypeSym.IsAGGTYPESYM)
                    {
                        // the method's handle, for a method of an expression tree
                        il.Emit(Ldtoken, targetInfo);
                    }
                    else if (funcPtr.ObjectExpr != null)
                    {
                        // The delegate's target object is the argument just pushed; the verifier takes no boxed struct to ldvirtftn.
                        if (funcPtr.ObjectExpr.Kind == EXPRKIND.CAST && (funcPtr.ObjectExpr as EXPRCAST).Operand.TypeSym.IsValueType())
                        {
                            il.Emit(Castclass, T(funcPtr.ObjectExpr.TypeSym));
                        }
                        // dup keeps the target object for the delegate constructor, while
                        // ldvirtftn consumes the copy to find the method to call.
                        il.Emit(Dup);
                        il.Emit(Ldvirtftn, targetInfo);
                    }
                    else
                    {
                        // Without an object, ldftn pushes the pointer to the method itself.
                        il.Emit(Ldftn, targetInfo);
                    }
                    break;
                case EXPRKIND.CAST:
                    GenCast(expr as EXPRCAST);
                    break;
                case EXPRKIND.ZEROINIT:
                    EXPRZEROINIT zero = expr as EXPRZEROINIT;
                    // With no operand, zero-init stands for the default value of its type.
                    if (zero.Operand == null)
                    {
                        if (used)
                        {
                            GenDefault(zero.TypeSym);
                        }
                        return;
                    }
                    // With an operand, the storage is zeroed in place through its address and read
                    // back only when the value is used.
                    GenAddr(zero.Operand);
                    il.Emit(Initobj, T(zero.Operand.TypeSym));
                    if (used)
                    {
                        GenExpr(zero.Operand, true);
                    }
                    return;
                case EXPRKIND.TYPEOF:
                    // ldtoken pushes the type handle, and the EXPRTYPEOF's method is called on it
                    // to produce the result.
                    il.Emit(Ldtoken, T((expr as EXPRTYPEOF).SourceTypeSym));
                    il.Emit(Call, (expr as EXPRTYPEOF).MethodSym.MethodInfo);
                    break;
                case EXPRKIND.SIZEOF:
                    il.Emit(Sizeof, T((expr as EXPRSIZEOF).SourceTypeSym));
                    break;
                case EXPRKIND.ARRINIT:
                    GenArrInit(expr as EXPRARRINIT);
                    break;
                case EXPRKIND.STTMP:
                    EXPRSTTMP st = expr as EXPRSTTMP;
                    // The source value goes into a new temporary recorded in a fresh LOCSLOTINFO,
                    // which later LDTMP and assignment nodes reach through TmpExpr. The temp is
                    // not tied to the statement and stays reserved until a FREETMP releases it.
                    GenExpr(st.SourceExpr, true);
                    if (used)
                    {
                        // dup leaves a copy on the stack when the stored value is also the
                        // expression's result.
                        il.Emit(Dup);
                    }
                    st.LocSlotInfo = new LOCSLOTINFO { TypeSym = st.TypeSym, IsTemporary = true, LocalBuilder = AllocTemp(T(st.TypeSym)) };
                    il.Emit(Stloc, st.LocSlotInfo.LocalBuilder);
                    return;
                case EXPRKIND.LDTMP:
                    if (used)
                    {
                        il.Emit(Ldloc, (expr as EXPRLDTMP).TmpExpr.LocSlotInfo.LocalBuilder);
                    }
                    return;
                case EXPRKIND.FREETMP:
                    // FREETMP hands the temporary back for reuse; any LDTMP after this point would
                    // read a local that may already hold another value.
                    freeTemps.Add((expr as EXPRFREETMP).TmpExpr.LocSlotInfo.LocalBuilder);
                    return;
                case EXPRKIND.DBLQMARK:
                    EXPRDBLQMARK dbl = expr as EXPRDBLQMARK;
                    Label haveValue = il.DefineLabel();
                    GenExpr(dbl.TestExpr, true);
                    // The test value is duplicated, so one copy feeds the null check and the other
                    // is the result when it is not null.
                    il.Emit(Dup);
                    if (dbl.TestExpr.TypeSym.IsTYVARSYM)
                    {
                        // A type-variable value is boxed so that brtrue tests a reference.
                        il.Emit(Box, T(dbl.TestExpr.TypeSym));
                    }
                    il.Emit(Brtrue, haveValue);
                    // On the null path the leftover copy is dropped and the else expression
                    // supplies the result.
                    il.Emit(Pop);
                    GenExpr(dbl.ElseExpr, true);
                    if (expr.TypeSym.IsInterfaceType())
                    {
                        il.Emit(Castclass, T(expr.TypeSym)); // as for ?: below
                    }
                    Mark(haveValue);
                    break;
                case EXPRKIND.SEQUENCE:
                    // SEQUENCE evaluates the first operand only for its effects and yields the
                    // second; SEQREV yields the first and then evaluates the second for its
                    // effects.
                    GenExpr(bin.Operand1, false);
                    GenExpr(bin.Operand2, used);
                    return;
                case EXPRKIND.SEQREV:
                    GenExpr(bin.Operand1, used);
                    GenExpr(bin.Operand2, false);
                    return;
                case EXPRKIND.ASSG:
                    // GenAssign decides for itself whether the assigned value is left as the
                    // result.
                    GenAssign(bin.Operand1, bin.Operand2, used);
                    return;
                case EXPRKIND.ARRINDEX:
                    ARRAYSYM arr = bin.Operand1.TypeSym as ARRAYSYM;
                    GenExpr(bin.Operand1, true);
                    // Indexes are converted by GenIndexes before the element load chosen by the
                    // array's rank and element type.
                    GenIndexes(bin.Operand2, arr.Rank);
                    GenElemOp(arr, ldelemOps, Ldelem, ARRAYMETHOD.Get);
                    break;
                case EXPRKIND.ARRLENGTH:
                    GenExpr(bin.Operand1, true);
                    // ldlen yields a native unsigned int, which is converted to int for the
                    // length.
                    il.Emit(Ldlen);
                    il.Emit(Conv_I4);
                    break;
                case EXPRKIND.NEWARRAY:
                    ARRAYSYM newArr = expr.TypeSym as ARRAYSYM;
                    // The sizes are pushed first, since newarr and the array constructor take them
                    // from the stack.
                    GenIndexes(bin.Operand1, newArr.Rank);
                    GenNewArray(newArr);
                    break;
                case EXPRKIND.QMARK:
                    Label falseLabel = il.DefineLabel(), endLabel = il.DefineLabel();
                    // Operand2 holds both branches as a binary node: its Operand1 is the true
                    // branch and its Operand2 the false one. Both get the same used, so the stack
                    // depth matches at endLabel.
                    GenCondBranch(bin.Operand1, falseLabel, false);
                    GenExpr(bin.Operand2.AsBIN.Operand1, used);
                    il.Emit(Br, endLabel);
                    Mark(falseLabel);
                    GenExpr(bin.Operand2.AsBIN.Operand2, used);
                    if (used && expr.TypeSym.IsInterfaceType())
                    {
                        il.Emit(Castclass, T(expr.TypeSym)); // the verifier merges two classes to a class, not to their interface
                    }
                    Mark(endLabel);
                    return;
                case EXPRKIND.IS:
                    GenObjectRef(bin.Operand1);
                    il.Emit(Isinst, T(bin.Operand2.TypeSym));
                    // isinst leaves the object or null, and comparing it with null through cgt.un
                    // turns that into 1 or 0.
                    il.Emit(Ldnull);
                    il.Emit(Cgt_Un);
                    break;
                case EXPRKIND.AS:
                    GenObjectRef(bin.Operand1);
                    il.Emit(Isinst, T(expr.TypeSym));
                    // For a target that is not a reference type to the verifier, the isinst result
                    // is converted with unbox.any, so a failed test yields that type's default.
                    if (!expr.TypeSym.IsReferenceTypeInVerifier())
                    {
                        il.Emit(Unbox_Any, T(expr.TypeSym));
                    }
                    break;
                case EXPRKIND.ADDR:
                    GenAddr(bin.Operand1);
                    // A pointer-typed result turns the address into a native unsigned int with
                    // conv.u.
                    if (expr.TypeSym.IsPTRSYM)
                    {
                        il.Emit(Conv_U);
                    }
                    break;
                case EXPRKIND.INDIR:
                    GenExpr(bin.Operand1, true);
                    GenIndirect(expr.TypeSym, ldindOps, Ldobj);
                    break;
                case EXPRKIND.LOCALLOC:
                    GenExpr(bin.Operand1, true);
                    // localloc takes the byte count from the stack and pushes the address of the
                    // new block.
                    il.Emit(Localloc);
                    break;
                case EXPRKIND.ADD:
                case EXPRKIND.SUB:
                case EXPRKIND.MUL:
                case EXPRKIND.DIV:
                case EXPRKIND.MOD:
                case EXPRKIND.BITAND:
                case EXPRKIND.BITOR:
                case EXPRKIND.BITXOR:
                case EXPRKIND.LSHIFT:
                case EXPRKIND.RSHIFT:
                    GenExpr(bin.Operand1, true);
                    GenExpr(bin.Operand2, true);
                    // Both operands are pushed in order and combined by the single opcode that
                    // ArithOp chooses.
                    il.Emit(ArithOp(bin));
                    break;
                case EXPRKIND.NEG:
                    FUNDTYPE negType = expr.TypeSym.FundamentalType();
                    // Checked integral negation is done as 0 - x with sub.ovf, so
                    // checked(-int.MinValue) throws OverflowException instead of wrapping back to
                    // int.MinValue.
                    if ((expr.Flags & EXPRFLAG.CHECKOVERFLOW) != 0 && negType <= FUNDTYPE.LASTINTEGRAL)
                    {
                        EmitInt(0);
                        if (negType == FUNDTYPE.I8 || negType == FUNDTYPE.U8)
                        {
                            // The zero is widened to int64 so that both operands of sub.ovf are
                            // 64-bit.
                            il.Emit(Conv_I8);
                        }
                        GenExpr(bin.Operand1, true);
                        il.Emit(Sub_Ovf);
                        break;
                    }
                    GenExpr(bin.Operand1, true);
                    il.Emit(Neg);
                    break;
                case EXPRKIND.UPLUS:
                    // Unary plus emits only its operand.
                    GenExpr(bin.Operand1, used);
                    return;
                case EXPRKIND.BITNOT:
                    GenExpr(bin.Operand1, true);
                    il.Emit(Not);
                    break;
                case EXPRKIND.LOGNOT:
                case EXPRKIND.LOGAND:
                case EXPRKIND.LOGOR:
                case EXPRKIND.EQ:
                case EXPRKIND.NE:
                case EXPRKIND.LT:
                case EXPRKIND.LE:
                case EXPRKIND.GT:
                case EXPRKIND.GE:
                    // Comparisons and logical operators produce 1 or 0 here; in branch positions
                    // GenCondBranch handles them without making a value.
                    GenCondValue(bin);
                    break;
                default:
                    throw new LogicError("ILGENREC.GenExpr: " + expr.Kind);
            }
            // Drops the single value left by every case that reaches this point.
            if (!used)
            {
                il.Emit(Pop);
            }
        }

        private void GenConstant(EXPRCONSTANT constant)
        {
            CONSTVAL value = constant.ConstVal;
            TYPESYM type = constant.TypeSym;
            if (type.IsPredefType(PREDEFTYPE.DECIMAL))
            {
                // GetBits gives lo, mid, hi and a flags word. For example, 1.5m gives 15, 0, 0 and
                // 0x00010000, so 15, 0, 0, false and scale 1 are pushed.
                int[] bits = decimal.GetBits(value.GetDecimal());
                EmitInt(bits[0]);
                EmitInt(bits[1]);
                EmitInt(bits[2]);
                // Bit 31 of the flags word is the sign, so a negative flags word means a negative
                // decimal.
                EmitInt(bits[3] < 0 ? 1 : 0);
                // The scale sits in bits 16 to 23 of the flags word.
                EmitInt((bits[3] >> 16) & 0xFF);
                // The five values feed the decimal constructor taking lo, mid, hi, isNegative and
                // scale.
                il.Emit(Newobj, T(type).GetConstructor(new Type[] { typeof(int), typeof(int), typeof(int), typeof(bool), typeof(byte) }));
                return;
            }
            switch (type.FundamentalType())
            {
                case FUNDTYPE.I8:
                case FUNDTYPE.U8:
                    // Both 64-bit types load with ldc.i8 from the same long bits.
                    il.Emit(Ldc_I8, value.GetLong());
                    break;
                case FUNDTYPE.R4:
                    // The stored double is narrowed to float for ldc.r4.
                    il.Emit(Ldc_R4, (float)value.GetDouble());
                    break;
                case FUNDTYPE.R8:
                    il.Emit(Ldc_R8, value.GetDouble());
                    break;
                case FUNDTYPE.REF:
                    // A null reference constant loads null; any other reference constant is a
                    // string literal.
                    if (value.IsNull)
                    {
                        il.Emit(Ldnull);
                    }
                    else
                    {
                        il.Emit(Ldstr, constant.GetStringValue());
                    }
                    break;
                case FUNDTYPE.PTR:
                case FUNDTYPE.STRUCT:
                case FUNDTYPE.VAR:
                    // Struct, pointer and type-variable constants are generated as the default
                    // value of their type.
                    GenDefault(type);
                    break;
                default:
                    // All other fundamental types load as a 32-bit integer.
                    EmitInt(value.GetInt());
                    break;
            }
        }

        private void GenDefault(TYPESYM type)
        {
            FUNDTYPE ft = type.FundamentalType();
            switch (ft)
            {
                case FUNDTYPE.REF:
                    il.Emit(Ldnull);
                    return;
                case FUNDTYPE.R4:
                    il.Emit(Ldc_R4, 0f);
                    return;
                case FUNDTYPE.R8:
                    il.Emit(Ldc_R8, 0.0);
                    return;
                case FUNDTYPE.STRUCT:
                case FUNDTYPE.VAR:
                    // A struct or type-variable default is made by zeroing a statement temp with
                    // initobj and loading it.
                    LocalBuilder temp = StmtTemp(T(type));
                    il.Emit(Ldloca, temp);
                    il.Emit(Initobj, T(type));
                    il.Emit(Ldloc, temp);
                    return;
            }
            // Integral defaults start as an int32 zero, which is widened for the 64-bit types and
            // converted to a native unsigned int for pointers.
            EmitInt(0);
            if (ft == FUNDTYPE.I8 || ft == FUNDTYPE.U8)
            {
                il.Emit(Conv_I8);
            }
            else if (ft == FUNDTYPE.PTR)
            {
                il.Emit(Conv_U);
            }
        }

        private void GenField(EXPRFIELD field)
        {
            FieldInfo info = GetFieldInfo(field);
            // A static field needs no receiver.
            if (field.ObjectExpr == null)
            {
                EmitVolatile(field);
                il.Emit(Ldsfld, info);
                return;
            }
            // ldfld also takes a struct value, so an rvalue receiver need not be stored first.
            if (field.ObjectExpr.TypeSym.IsValueType() && !IsAddressable(field.ObjectExpr))
            {
                GenExpr(field.ObjectExpr, true);
            }
            else
            {
                // Storage is read through its address, and a reference type through its reference.
                GenObject(field.ObjectExpr);
            }
            EmitVolatile(field);
            il.Emit(Ldfld, info);
        }

        /// <summary>
        /// The volatile. prefix must come directly before the field instruction, so callers emit it
        /// last, just before that instruction.
        /// </summary>
        private void EmitVolatile(EXPRFIELD field)
        {
            if (field.FieldWithType.FieldSym.IsVolatile)
            {
                il.Emit(Volatile);
            }
        }

        /// <summary>
        /// Pushes the receiver of a field access: the address of a struct, the reference otherwise.
        /// </summary>
        private void GenObject(EXPR obj)
        {
            // A struct receiver is passed by address so that the field is read or written in
            // place; GenAddr makes a temp copy when the struct is not storage.
            if (obj.TypeSym.IsValueType())
            {
                GenAddr(obj);
            }
            else
            {
                GenExpr(obj, true);
            }
        }

        /// <summary>
        /// Calls meth (a constructor with NEWOBJCALL); value, when given, is the last argument of
        /// a property setter and is also the result when used.
        /// </summary>
        private void GenInvoke(METHSYM meth, AGGTYPESYM ats, TypeArray typeArgs, EXPR obj, EXPR args, EXPR value, EXPRFLAG flags, bool used)
        {
            // NEWOBJCALL turns a constructor call into newobj, which takes no receiver and creates
            // the object itself.
            bool isNew = (flags & EXPRFLAG.NEWOBJCALL) != 0;
            OpCode op = isNew ? Newobj : Call;
            Type constrained = null;
            // A receiver is pushed only for an instance call that has an object expression.
            if (!isNew && obj != null && !meth.IsStatic)
            {
                TYPESYM type = obj.TypeSym;
                // A PARAMMODSYM receiver type means the expression already yields an address, so
                // the parameter's own type decides how the call is made.
                bool isAddress = type.IsPARAMMODSYM;
                if (isAddress)
                {
                    type = (type as PARAMMODSYM).ParamTypeSym;
                }
                // Value types and type variables are called through an address.
                if (type.IsTYVARSYM || type.IsValueType())
                {
                    if (isAddress)
                    {
                        GenExpr(obj, true);
                    }
                    else
                    {
                        GenAddr(obj);
                    }
                    // constrained. with callvirt is used for any method on a type variable, and
                    // for methods that the struct's own aggregate does not declare; a method of
                    // the struct itself is called directly on the address.
                    if (type.IsTYVARSYM || type.AsATSorNUBSYM().GetAggregate() != meth.ClassSym)
                    {
                        constrained = T(type);
                        op = Callvirt;
                    }
                }
                else
                {
                    GenExpr(obj, true);
                    if (isAddress)
                    {
                        // A ref to a reference type holds the address of the reference, which
                        // ldind.ref loads.
                        il.Emit(Ldind_Ref);
                    }
                    // Reference receivers use callvirt, except base calls, which use call so that
                    // they bind to the named method and not to an override.
                    if ((flags & EXPRFLAG.BASECALL) == 0)
                    {
                        op = Callvirt;
                    }
                }
            }
            GenArgs(args);
            // For a setter the value is the last argument. When used, a copy kept in a temp
            // becomes the expression's result after the call.
            LocalBuilder keep = value == null ? null : GenValue(value, used);
            if (constrained != null)
            {
                // constrained. must come directly before the callvirt it modifies.
                il.Emit(Constrained, constrained);
            }
            if (meth.IsCtor)
            {
                // Constructor and method handles are resolved in the context of the current class
                // and method.
                ConstructorInfo ctor = SymUtil.GetConstructorInfo(meth, ats, classSym, methSym);
                if (ctor == null)
                {
                    throw new LogicError("ILGENREC: no ConstructorInfo for " + meth.Name);
                }
                il.Emit(op, ctor);
            }
            else
            {
                il.Emit(op, GetMethodInfo(meth, ats, typeArgs));
            }
            // The kept setter value is pushed as the result. Otherwise an unused result of newobj
            // or of a non-void method is popped, while a void call leaves nothing to pop.
            if (keep != null)
            {
                Reload(keep);
            }
            else if (!used && (isNew || meth.ReturnTypeSym != null && !meth.ReturnTypeSym.IsVOIDSYM))
            {
                il.Emit(Pop);
            }
        }

        private void GenArgs(EXPR args)
        {
            // Arguments form a right-nested LIST chain whose last Operand2 is the final argument
            // itself; they are pushed left to right.
            for (; args != null && args.Kind == EXPRKIND.LIST; args = args.AsBIN.Operand2)
            {
                GenExpr(args.AsBIN.Operand1, true);
            }
            if (args != null)
            {
                GenExpr(args, true);
            }
        }

        /// <summary>
        /// Pushes value; when it is also needed after the store that follows, keeps a copy in a
        /// temporary that Reload pushes again.
        /// </summary>
        private LocalBuilder GenValue(EXPR value, bool keep)
        {
            GenExpr(value, true);
            if (!keep)
            {
                return null;
            }
            // dup leaves one copy for the store while the temp keeps the other; Reload pushes it
            // back and releases the temp.
            LocalBuilder temp = AllocTemp(T(value.TypeSym));
            il.Emit(Dup);
            il.Emit(Stloc, temp);
            return temp;
        }

        private void Reload(LocalBuilder temp)
        {
            il.Emit(Ldloc, temp);
            // The temp becomes free right after it is reloaded, because its value is now on the
            // stack.
            freeTemps.Add(temp);
        }

        /// <summary>
        /// Pushes the target's location parts (address, object, or array and indexes) before the
        /// value, in the order the store instructions take them, then stores. When used, the
        /// assigned value is left as the result.
        /// </summary>
        private void GenAssign(EXPR target, EXPR value, bool used)
        {
            LocalBuilder keep;
            switch (target.Kind)
            {
                case EXPRKIND.LOCAL:
                    LOCVARSYM local = (target as EXPRLOCAL).LocVarSym;
                    // A ref parameter holds an address: the argument is loaded, then the value,
                    // then an indirect store by the parameter's type.
                    if (local.LocSlotInfo.IsReferenceParameter)
                    {
                        LdArg(local.LocSlotInfo.Index);
                        keep = GenValue(value, used);
                        GenIndirect(local.TypeSym, stindOps, Stobj);
                        break;
                    }
                    // A plain local or by-value parameter is stored directly, with dup first when
                    // the value is also the result.
                    GenExpr(value, true);
                    if (used)
                    {
                        il.Emit(Dup);
                    }
                    StoreLocal(local);
                    return;
                case EXPRKIND.FIELD:
                    EXPRFIELD field = target as EXPRFIELD;
                    FieldInfo info = GetFieldInfo(field);
                    // A static field takes only the value, so dup is enough to keep the result.
                    if (field.ObjectExpr == null)
                    {
                        GenExpr(value, true);
                        if (used)
                        {
                            il.Emit(Dup);
                        }
                        EmitVolatile(field);
                        il.Emit(Stsfld, info);
                        return;
                    }
                    // An instance field store needs the receiver below the value, so a kept result
                    // goes through a temp rather than dup.
                    GenObject(field.ObjectExpr);
                    keep = GenValue(value, used);
                    EmitVolatile(field);
                    il.Emit(Stfld, info);
                    break;
                case EXPRKIND.ARRINDEX:
                    ARRAYSYM arr = target.AsBIN.Operand1.TypeSym as ARRAYSYM;
                    // An element store takes the array, the indexes and then the value.
                    GenExpr(target.AsBIN.Operand1, true);
                    GenIndexes(target.AsBIN.Operand2, arr.Rank);
                    keep = GenValue(value, used);
                    GenElemOp(arr, stelemOps, Stelem, ARRAYMETHOD.Set);
                    break;
                case EXPRKIND.INDIR:
                    GenExpr(target.AsBIN.Operand1, true);
                    keep = GenValue(value, used);
                    GenIndirect(target.TypeSym, stindOps, Stobj);
                    break;
                case EXPRKIND.PROP:
                    EXPRPROP prop = target as EXPRPROP;
                    // An assignment to a property calls its setter with the value, and GenInvoke
                    // handles used.
                    GenInvoke(prop.SetMethodWithType.MethSym, prop.SetMethodWithType.AggTypeSym, null, prop.ObjectExpr, prop.ArgumentsExpr, value, prop.Flags, used);
                    return;
                case EXPRKIND.LDTMP:
                    EXPRSTTMP st = (target as EXPRLDTMP).TmpExpr;
                    // A temp holding an address is stored through indirectly; any other temp is
                    // overwritten directly.
                    if (st.TypeSym.IsPARAMMODSYM)
                    {
                        il.Emit(Ldloc, st.LocSlotInfo.LocalBuilder);
                        keep = GenValue(value, used);
                        GenIndirect((st.TypeSym as PARAMMODSYM).ParamTypeSym, stindOps, Stobj);
                        break;
                    }
                    GenExpr(value, true);
                    if (used)
                    {
                        il.Emit(Dup);
                    }
                    il.Emit(Stloc, st.LocSlotInfo.LocalBuilder);
                    return;
                default:
                    throw new LogicError("ILGENREC.GenAssign: " + target.Kind);
            }
            if (keep != null)
            {
                Reload(keep);
            }
        }

        /// <summary>
        /// True when expr denotes storage whose address may be taken and written through. A
        /// readonly field is a value outside the constructors of its class (the static one for a static field).
        /// </summary>
        private bool IsAddressable(EXPR expr)
        {
            switch (expr.Kind)
            {
                case EXPRKIND.LOCAL:
                case EXPRKIND.ARRINDEX:
                case EXPRKIND.INDIR:
                case EXPRKIND.LDTMP:
                    return true;
                case EXPRKIND.FIELD:
                    EXPRFIELD field = expr as EXPRFIELD;
                    MEMBVARSYM fieldSym = field.FieldWithType.FieldSym;
                    // A readonly field is addressable only in a constructor of its own class whose
                    // static-ness matches the field. For example, a readonly instance field of C
                    // is addressable in C's instance constructor, but in C's other methods GenAddr
                    // copies it to a temp.
                    if (fieldSym.IsReadOnly && !(methSym.IsCtor && methSym.IsStatic == fieldSym.IsStatic && fieldSym.ClassSym == classSym))
                    {
                        return false;
                    }
                    // A field of a struct receiver is storage only when the receiver itself is, so
                    // a field of a struct returned by a call is not.
                    return field.ObjectExpr == null || !field.ObjectExpr.TypeSym.IsValueType() || IsAddressable(field.ObjectExpr);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Pushes the address of expr; a value that is not storage is copied to a temporary first.
        /// </summary>
        private void GenAddr(EXPR expr)
        {
            // Expressions that are not addressable are routed to the default case through ERROR.
            switch (IsAddressable(expr) ? expr.Kind : EXPRKIND.ERROR)
            {
                case EXPRKIND.LOCAL:
                    LOCVARSYM local = (expr as EXPRLOCAL).LocVarSym;
                    LOCSLOTINFO slot = local.LocSlotInfo;
                    // Locals use ldloca, ref parameters already hold an address, and by-value
                    // parameters use ldarga, with the short form below index 256.
                    if (!slot.IsParameter)
                    {
                        il.Emit(Ldloca, GetLocal(local));
                    }
                    else if (slot.IsReferenceParameter)
                    {
                        LdArg(slot.Index);
                    }
                    else if (slot.Index < 256)
                    {
                        il.Emit(Ldarga_S, (byte)slot.Index);
                    }
                    else
                    {
                        il.Emit(Ldarga, (short)slot.Index);
                    }
                    return;
                case EXPRKIND.FIELD:
                    EXPRFIELD field = expr as EXPRFIELD;
                    if (field.ObjectExpr == null)
                    {
                        il.Emit(Ldsflda, GetFieldInfo(field));
                        return;
                    }
                    GenObject(field.ObjectExpr);
                    il.Emit(Ldflda, GetFieldInfo(field));
                    return;
                case EXPRKIND.ARRINDEX:
                    ARRAYSYM arr = expr.AsBIN.Operand1.TypeSym as ARRAYSYM;
                    GenExpr(expr.AsBIN.Operand1, true);
                    GenIndexes(expr.AsBIN.Operand2, arr.Rank);
                    // Vectors use ldelema with the element type; other arrays call the Address
                    // pseudo-method obtained from GetArrayMethod.
                    if (arr.Rank == 1)
                    {
                        il.Emit(Ldelema, T(arr.ElementTypeSym));
                    }
                    else
                    {
                        il.Emit(Call, GetArrayMethod(arr, ARRAYMETHOD.SetAddress));
                    }
                    return;
                case EXPRKIND.INDIR:
                    GenExpr(expr.AsBIN.Operand1, true);
                    return;
                case EXPRKIND.LDTMP:
                    EXPRSTTMP st = (expr as EXPRLDTMP).TmpExpr;
                    // A temp of PARAMMODSYM type already holds an address, so it is loaded; any
                    // other temp has its own address taken.
                    il.Emit(st.TypeSym.IsPARAMMODSYM ? Ldloc : Ldloca, st.LocSlotInfo.LocalBuilder);
                    return;
                default:
                    // The value is stored into a statement temp and that temp's address is pushed,
                    // so writes through the address change only the copy, which is released when
                    // the statement ends.
                    GenExpr(expr, true);
                    LocalBuilder temp = StmtTemp(T(expr.TypeSym));
                    il.Emit(Stloc, temp);
                    il.Emit(Ldloca, temp);
                    return;
            }
        }

        /// <summary>
        /// Pushes array indexes or sizes; vectors take native ints, the methods of other arrays ints.
        /// </summary>
        private void GenIndexes(EXPR indexes, int rank)
        {
            // Walks a LIST chain like GenArgs, pushing each index in order.
            while (indexes != null)
            {
                EXPR index = indexes.Kind == EXPRKIND.LIST ? indexes.AsBIN.Operand1 : indexes;
                indexes = indexes.Kind == EXPRKIND.LIST ? indexes.AsBIN.Operand2 : null;
                GenExpr(index, true);
                // I4 and smaller indexes are pushed unchanged. A ulong index on a rank-2 array
                // goes through conv.ovf.i4.un, so a value of 2^40 throws OverflowException instead
                // of wrapping.
                switch (index.TypeSym.FundamentalType())
                {
                    case FUNDTYPE.U4:
                        // A uint index on a vector is zero-extended with conv.u, which cannot
                        // overflow.
                        il.Emit(rank == 1 ? Conv_U : Conv_Ovf_I4_Un);
                        break;
                    case FUNDTYPE.I8:
                        il.Emit(rank == 1 ? Conv_Ovf_I : Conv_Ovf_I4);
                        break;
                    case FUNDTYPE.U8:
                        il.Emit(rank == 1 ? Conv_Ovf_I_Un : Conv_Ovf_I4_Un);
                        break;
                }
            }
        }

        private void GenNewArray(ARRAYSYM arr)
        {
            // newarr takes one length. Multi-dimensional arrays call the constructor pseudo-method
            // with one size per dimension.
            if (arr.Rank == 1)
            {
                il.Emit(Newarr, T(arr.ElementTypeSym));
            }
            else
            {
                il.Emit(Newobj, GetArrayMethod(arr, ARRAYMETHOD.Array));
            }
        }

        /// <summary>
        /// Loads or stores an element: ops by FUNDTYPE (typed form for structs and type
        /// variables) for a vector, the Get or Set method otherwise.
        /// </summary>
        private void GenElemOp(ARRAYSYM arr, OpCode[] ops, OpCode typedOp, ARRAYMETHOD method)
        {
            if (arr.Rank != 1)
            {
                il.Emit(Call, GetArrayMethod(arr, method));
                return;
            }
            // The table is indexed by the element's FUNDTYPE; Nop entries, used for structs and
            // type variables, need the form that takes a type token.
            OpCode op = ops[(int)arr.ElementTypeSym.FundamentalType()];
            if (op == Nop)
            {
                il.Emit(typedOp, T(arr.ElementTypeSym));
            }
            else
            {
                il.Emit(op);
            }
        }

        private void GenIndirect(TYPESYM type, OpCode[] ops, OpCode typedOp)
        {
            // Uses the same table scheme as GenElemOp for loads and stores through an address; Nop
            // entries fall back to ldobj or stobj with the type.
            OpCode op = ops[(int)type.FundamentalType()];
            if (op == Nop)
            {
                il.Emit(typedOp, T(type));
            }
            else
            {
                il.Emit(op);
            }
        }

        private MethodInfo GetArrayMethod(ARRAYSYM arr, ARRAYMETHOD method)
        {
            Type arrType = T(arr);
            // The method is cached per ARRAYSYM in ArrayPseudoMethods. A cached entry is rebuilt
            // when it is missing or is declared on a different System.Type than T now gives.
            MethodInfo info = arr.ArrayPseudoMethods[(int)method];
            if (info == null || info.DeclaringType != arrType)
            {
                Type elem = T(arr.ElementTypeSym);
                // There is one int per dimension, plus the element for Set. For int[,], Set is
                // (int, int, int) returning void, Get is (int, int) returning int, and Address
                // returns int by reference.
                Type[] args = new Type[arr.Rank + (method == ARRAYMETHOD.Set ? 1 : 0)];
                for (int i = 0; i < args.Length; i++)
                {
                    args[i] = i < arr.Rank ? typeof(int) : elem;
                }
                Type ret = method == ARRAYMETHOD.Get ? elem : method == ARRAYMETHOD.SetAddress ? elem.MakeByRefType() : typeof(void);
                // The module supplies the runtime's method of that name on the array type, with an
                // instance calling convention.
                info = module.GetArrayMethod(arrType, arrayMethodNames[(int)method], CallingConventions.HasThis, ret, args);
                arr.ArrayPseudoMethods[(int)method] = info;
            }
            return info;
        }

        /// <summary>
        /// Creates the array and stores its elements (in row-major order), leaving out the zeros.
        /// </summary>
        private void GenArrInit(EXPRARRINIT init)
        {
            ARRAYSYM arr = init.TypeSym as ARRAYSYM;
            // Each dimension size is pushed as a constant before the array is created.
            foreach (int size in init.DimSizes)
            {
                EmitInt(size);
            }
            GenNewArray(arr);
            // A row-major odometer over the dimensions, which starts at all zeros.
            int[] index = new int[arr.Rank];
            for (EXPR list = init.ArgumentsExpr; list != null;)
            {
                EXPR elem = list.Kind == EXPRKIND.LIST ? list.AsBIN.Operand1 : list;
                list = list.Kind == EXPRKIND.LIST ? list.AsBIN.Operand2 : null;
                FUNDTYPE ft = elem.TypeSym.FundamentalType();
                // A new array is already zeroed, so ZEROINIT elements and zero constants of
                // non-floating, non-struct types need no store.
                if (elem.Kind != EXPRKIND.ZEROINIT && !(elem.IsZero(true) && ft != FUNDTYPE.R4 && ft != FUNDTYPE.R8 && ft != FUNDTYPE.STRUCT)) // -0.0 and 0.00m are no default
                {
                    // dup keeps the array on the stack for the next element and as the final
                    // result.
                    il.Emit(Dup);
                    foreach (int i in index)
                    {
                        EmitInt(i);
                    }
                    GenExpr(elem, true);
                    GenElemOp(arr, stelemOps, Stelem, ARRAYMETHOD.Set);
                }
                // The last dimension advances first and carries into earlier ones. For a 2x3
                // array, [0,2] becomes [1,0]. The d > 0 test stops the carry at the first
                // dimension, which ends the walk once it reaches its size.
                int d = arr.Rank - 1;
                while (++index[d] == init.DimSizes[d] && d > 0)
                {
                    index[d--] = 0;
                }
            }
        }

        /// <summary>
        /// Pushes an object reference; a value of a type variable (one constrained to be a class)
        /// is boxed, as isinst and castclass want.
        /// </summary>
        private void GenObjectRef(EXPR expr)
        {
            GenExpr(expr, true);
            // isinst, castclass and unbox.any need an object, so a type-variable value is boxed
            // first.
            if (expr.TypeSym.IsTYVARSYM)
            {
                il.Emit(Box, T(expr.TypeSym));
            }
        }

        private void GenCast(EXPRCAST cast)
        {
            // Unboxing and checked reference casts need an object reference, so GenObjectRef is
            // used and boxes type variables.
            if ((cast.Flags & (EXPRFLAG.UNBOX | EXPRFLAG.REFCHECK)) != 0)
            {
                GenObjectRef(cast.Operand);
            }
            else
            {
                GenExpr(cast.Operand, true);
            }
            if ((cast.Flags & EXPRFLAG.BOX) != 0)
            {
                // Boxing uses the operand's type, not the cast's target type.
                il.Emit(Box, T(cast.Operand.TypeSym));
            }
            else if ((cast.Flags & EXPRFLAG.UNBOX) != 0 || (cast.Flags & EXPRFLAG.REFCHECK) != 0 && !cast.TypeSym.IsReferenceTypeInVerifier())
            {
                // An unbox, or a checked cast to a type that is not a reference type to the
                // verifier, uses unbox.any, which unboxes a value type and casts a reference.
                il.Emit(Unbox_Any, T(cast.TypeSym));
            }
            else if ((cast.Flags & EXPRFLAG.REFCHECK) != 0)
            {
                // A checked cast to a reference type uses castclass, which throws
                // InvalidCastException on a mismatch.
                il.Emit(Castclass, T(cast.TypeSym));
            }
            else if (cast.TypeSym.IsPTRSYM && cast.Operand.TypeSym.IsReferenceType())
            {
                // A reference converted to a pointer becomes a native unsigned int.
                il.Emit(Conv_U);
            }
            else
            {
                // All remaining casts are numeric or pointer conversions chosen by fundamental
                // type.
                GenConversion(cast.Operand.TypeSym.FundamentalType(), cast.TypeSym.FundamentalType(), (cast.Flags & EXPRFLAG.CHECKOVERFLOW) != 0);
            }
        }

        private static bool IsNumericOrPointer(FUNDTYPE ft)
        {
            // Relies on FUNDTYPE order: the numeric types lie above NONE, up to LASTNUMERIC.
            return ft > FUNDTYPE.NONE && ft <= FUNDTYPE.LASTNUMERIC || ft == FUNDTYPE.PTR;
        }

        private static bool IsUnsignedFt(FUNDTYPE ft)
        {
            // Pointers count as unsigned, so conversions from them zero-extend and use the .un
            // overflow forms.
            return ft == FUNDTYPE.U1 || ft == FUNDTYPE.U2 || ft == FUNDTYPE.U4 || ft == FUNDTYPE.U8 || ft == FUNDTYPE.PTR;
        }

        /// <summary>
        /// Numeric and pointer conversions; enums convert as their underlying types. Checked
        /// conversions use conv.ovf only where the value may not fit.
        /// </summary>
        private void GenConversion(FUNDTYPE from, FUNDTYPE to, bool check)
        {
            // The same type, or a side that is neither numeric nor a pointer, emits nothing.
            if (from == to || !IsNumericOrPointer(from) || !IsNumericOrPointer(to))
            {
                return;
            }
            bool fromUnsigned = IsUnsignedFt(from);
            bool fromFloat = from == FUNDTYPE.R4 || from == FUNDTYPE.R8;
            if (to == FUNDTYPE.R4 || to == FUNDTYPE.R8)
            {
                if (fromUnsigned)
                {
                    // conv.r.un reads the source as unsigned first, so a uint of 4000000000
                    // becomes 4e9 rather than a negative number.
                    il.Emit(Conv_R_Un);
                }
                il.Emit(to == FUNDTYPE.R4 ? Conv_R4 : Conv_R8);
                return;
            }
            // The conversion fits when the source's whole range lies inside the target's; floats
            // and pointers never count as fitting.
            bool fits = !fromFloat && from != FUNDTYPE.PTR && to != FUNDTYPE.PTR
                && ftMin[(int)from] >= ftMin[(int)to] && ftMax[(int)from] <= ftMax[(int)to];
            if (check && !fits)
            {
                // Checked conversions that may not fit use conv.ovf, with the .un form for
                // unsigned sources. For example, long to int gives conv.ovf.i4 and ulong to int
                // gives conv.ovf.i4.un.
                il.Emit(convOps[(int)to, fromUnsigned ? 2 : 1]);
            }
            else if (!fromFloat && (to == FUNDTYPE.I8 || to == FUNDTYPE.U8))
            {
                // Widening follows the sign of the source; between I8 and U8 nothing changes.
                if (from != FUNDTYPE.I8 && from != FUNDTYPE.U8)
                {
                    // int to long uses conv.i8, so -1 stays -1; uint to long uses conv.u8, so
                    // 4294967295 stays positive.
                    il.Emit(fromUnsigned ? Conv_U8 : Conv_I8);
                }
            }
            else if (to == FUNDTYPE.PTR && !fromUnsigned && !fromFloat)
            {
                // Signed integers sign-extend to a pointer with conv.i.
                il.Emit(Conv_I);
            }
            else if (fromFloat || from > FUNDTYPE.LASTNONLONG || (to != FUNDTYPE.I4 && to != FUNDTYPE.U4))
            {
                // The rest use the unchecked conv for the target, except that integers up to
                // LASTNONLONG going to I4 or U4 need nothing. For example, short to byte emits
                // conv.u1.
                il.Emit(convOps[(int)to, 0]);
            }
        }

        private OpCode ArithOp(EXPRBINOP bin)
        {
            FUNDTYPE ft = bin.TypeSym.FundamentalType();
            bool unsigned = bin.TypeSym.IsUnsigned();
            // Overflow checks apply only to integral and pointer results; floating-point
            // arithmetic uses the plain opcodes even in checked code.
            bool check = (bin.Flags & EXPRFLAG.CHECKOVERFLOW) != 0 && (ft <= FUNDTYPE.LASTINTEGRAL || ft == FUNDTYPE.PTR);
            switch (bin.Kind)
            {
                case EXPRKIND.ADD:
                    return check ? (unsigned ? Add_Ovf_Un : Add_Ovf) : Add;
                case EXPRKIND.SUB:
                    return check ? (unsigned ? Sub_Ovf_Un : Sub_Ovf) : Sub;
                case EXPRKIND.MUL:
                    return check ? (unsigned ? Mul_Ovf_Un : Mul_Ovf) : Mul;
                case EXPRKIND.DIV:
                    // The signedness of the result type chooses between div and div.un, and
                    // between rem and rem.un.
                    return unsigned ? Div_Un : Div;
                case EXPRKIND.MOD:
                    return unsigned ? Rem_Un : Rem;
                case EXPRKIND.BITAND:
                    return And;
                case EXPRKIND.BITOR:
                    return Or;
                case EXPRKIND.BITXOR:
                    return Xor;
                case EXPRKIND.LSHIFT:
                    return Shl;
                default:
                    // A right shift follows the left operand's signedness: a uint 0x80000000 >> 1
                    // uses shr.un and gives 0x40000000, where shr would keep the sign bit set.
                    return bin.Operand1.TypeSym.IsUnsigned() ? Shr_Un : Shr;
            }
        }

        /// <summary>
        /// Pushes 1 or 0 for a comparison or logical operator.
        /// </summary>
        private void GenCondValue(EXPRBINOP bin)
        {
            switch (bin.Kind)
            {
                case EXPRKIND.LOGNOT:
                    GenExpr(bin.Operand1, true);
                    // Logical not is computed as x == 0.
                    EmitInt(0);
                    il.Emit(Ceq);
                    return;
                case EXPRKIND.LOGAND:
                case EXPRKIND.LOGOR:
                    Label falseLabel = il.DefineLabel(), endLabel = il.DefineLabel();
                    // && and || are generated as branches, then 1 or 0 is pushed at the two exits.
                    GenCondBranch(bin, falseLabel, false);
                    EmitInt(1);
                    il.Emit(Br, endLabel);
                    Mark(falseLabel);
                    EmitInt(0);
                    Mark(endLabel);
                    return;
            }
            GenExpr(bin.Operand1, true);
            GenExpr(bin.Operand2, true);
            FUNDTYPE ft = bin.Operand1.TypeSym.FundamentalType();
            // For floats, the unordered forms let the negated tests below come out false when NaN
            // is involved.
            bool unordered = ft == FUNDTYPE.R4 || ft == FUNDTYPE.R8 || bin.Operand1.TypeSym.IsUnsigned();
            switch (bin.Kind)
            {
                case EXPRKIND.EQ:
                case EXPRKIND.NE:
                    il.Emit(Ceq);
                    break;
                case EXPRKIND.LT:
                    // Less-than and greater-than map directly to clt and cgt, and these give 0 for
                    // NaN.
                    il.Emit(bin.Operand1.TypeSym.IsUnsigned() ? Clt_Un : Clt);
                    return;
                case EXPRKIND.GT:
                    il.Emit(bin.Operand1.TypeSym.IsUnsigned() ? Cgt_Un : Cgt);
                    return;
                case EXPRKIND.LE:
                    // a <= b is computed as not (a > b). For doubles, cgt.un gives 1 when either
                    // side is NaN, so NaN <= 1 yields 0.
                    il.Emit(unordered ? Cgt_Un : Cgt);
                    break;
                default:
                    // a >= b is computed as not (a < b), with clt.un giving the same NaN result as
                    // in the LE case.
                    il.Emit(unordered ? Clt_Un : Clt);
                    break;
            }
            // Only EQ keeps its ceq result; NE, LE and GE negate theirs.
            if (bin.Kind != EXPRKIND.EQ)
            {
                EmitInt(0);
                il.Emit(Ceq);
            }
        }

        /// <summary>
        /// Jumps to target when cond evaluates to sense, with short-circuit logic.
        /// </summary>
        private void GenCondBranch(EXPR cond, Label target, bool sense)
        {
            EXPRBINOP bin = cond.AsBIN;
            switch (cond.Kind)
            {
                case EXPRKIND.CONSTANT:
                    // A constant condition either jumps unconditionally or emits nothing.
                    if ((cond as EXPRCONSTANT).ConstVal.GetBool() == sense)
                    {
                        il.Emit(Br, target);
                    }
                    return;
                case EXPRKIND.LOGNOT:
                    // Logical not is handled by flipping the sense instead of computing a value.
                    GenCondBranch(bin.Operand1, target, !sense);
                    return;
                case EXPRKIND.LOGAND:
                case EXPRKIND.LOGOR:
                    // Jumping on true for && or on false for ||, as when sense is true for a && b,
                    // must skip past the second test when the first fails. The other two
                    // combinations jump as soon as either test matches.
                    if ((cond.Kind == EXPRKIND.LOGAND) == sense)
                    {
                        Label skip = il.DefineLabel();
                        GenCondBranch(bin.Operand1, skip, !sense);
                        GenCondBranch(bin.Operand2, target, sense);
                        Mark(skip);
                    }
                    else
                    {
                        GenCondBranch(bin.Operand1, target, sense);
                        GenCondBranch(bin.Operand2, target, sense);
                    }
                    return;
                case EXPRKIND.SEQUENCE:
                    // A sequence runs its first operand for effects, then branches on the second.
                    GenExpr(bin.Operand1, false);
                    GenCondBranch(bin.Operand2, target, sense);
                    return;
                case EXPRKIND.IS:
                    GenObjectRef(bin.Operand1);
                    il.Emit(Isinst, T(bin.Operand2.TypeSym));
                    // isinst leaves null or the object, which brtrue and brfalse test directly.
                    il.Emit(sense ? Brtrue : Brfalse, target);
                    return;
                case EXPRKIND.EQ:
                case EXPRKIND.NE:
                case EXPRKIND.LT:
                case EXPRKIND.LE:
                case EXPRKIND.GT:
                case EXPRKIND.GE:
                    break;
                default:
                    // Any other boolean expression is evaluated to a value and branched on.
                    GenExpr(cond, true);
                    il.Emit(sense ? Brtrue : Brfalse, target);
                    return;
            }
            FUNDTYPE ft = bin.Operand1.TypeSym.FundamentalType();
            bool isFloat = ft == FUNDTYPE.R4 || ft == FUNDTYPE.R8;
            EXPRKIND kind = cond.Kind;
            if (!sense)
            {
                // A false sense negates the comparison, so the branch fires exactly when the
                // original test fails.
                kind = kind == EXPRKIND.EQ ? EXPRKIND.NE : kind == EXPRKIND.NE ? EXPRKIND.EQ : kind == EXPRKIND.LT ? EXPRKIND.GE
                    : kind == EXPRKIND.GE ? EXPRKIND.LT : kind == EXPRKIND.LE ? EXPRKIND.GT : EXPRKIND.LE;
            }
            GenExpr(bin.Operand1, true);
            // Comparing a non-float against zero or null uses brfalse or brtrue without loading
            // the zero; floats always use a compare-branch.
            if ((kind == EXPRKIND.EQ || kind == EXPRKIND.NE) && !isFloat && bin.Operand2.IsZero(true))
            {
                il.Emit(kind == EXPRKIND.EQ ? Brfalse : Brtrue, target);
                return;
            }
            GenExpr(bin.Operand2, true);
            // A negated float comparison must also jump when an operand is NaN.
            bool un = isFloat ? !sense : bin.Operand1.TypeSym.IsUnsigned();
            // For floats un equals !sense. For example, the negated a < b becomes GE and emits
            // bge.un, which also jumps when an operand is NaN.
            switch (kind)
            {
                case EXPRKIND.EQ:
                    il.Emit(Beq, target);
                    break;
                case EXPRKIND.NE:
                    // bne.un also jumps when float operands are unordered, matching a != b for
                    // NaN.
                    il.Emit(Bne_Un, target);
                    break;
                case EXPRKIND.LT:
                    il.Emit(un ? Blt_Un : Blt, target);
                    break;
                case EXPRKIND.LE:
                    il.Emit(un ? Ble_Un : Ble, target);
                    break;
                case EXPRKIND.GT:
                    il.Emit(un ? Bgt_Un : Bgt, target);
                    break;
                default:
                    il.Emit(un ? Bge_Un : Bge, target);
                    break;
            }
        }

        //------------------------------------------------------------
        // Locals, labels, members and constants
        //------------------------------------------------------------

        private LocalBuilder GetLocal(LOCVARSYM local)
        {
            LOCSLOTINFO slot = local.LocSlotInfo;
            // The local is declared the first time the slot is seen in this method, using the
            // slot's own type when it has one.
            if (declaredSlots.Add(slot))
            {
                TYPESYM type = slot.TypeSym ?? local.TypeSym;
                // The slot's pinned flag or a PINNEDSYM type makes the local pinned.
                slot.LocalBuilder = il.DeclareLocal(T(type), slot.IsPinned || type.IsPINNEDSYM);
                // Only named locals that are not temporaries get a name in the debug info.
                if (debugInfo && !slot.IsTemporary && local.Name != null)
                {
                    slot.LocalBuilder.SetLocalSymInfo(local.Name);
                }
            }
            return slot.LocalBuilder;
        }

        private void LoadLocal(LOCVARSYM local)
        {
            LOCSLOTINFO slot = local.LocSlotInfo;
            if (!slot.IsParameter)
            {
                il.Emit(Ldloc, GetLocal(local));
                return;
            }
            LdArg(slot.Index);
            // A ref parameter holds an address, so its value is loaded indirectly by the
            // parameter's type.
            if (slot.IsReferenceParameter)
            {
                GenIndirect(local.TypeSym, ldindOps, Ldobj);
            }
        }

        /// <summary>
        /// Stores the value on the stack into a local or a by-value parameter.
        /// </summary>
        private void StoreLocal(LOCVARSYM local)
        {
            // Writes a parameter slot directly with starg; stores through ref parameters go
            // through GenAssign's indirect path instead.
            LOCSLOTINFO slot = local.LocSlotInfo;
            if (!slot.IsParameter)
            {
                il.Emit(Stloc, GetLocal(local));
            }
            else if (slot.Index < 256)
            {
                il.Emit(Starg_S, (byte)slot.Index);
            }
            else
            {
                il.Emit(Starg, (short)slot.Index);
            }
        }

        private void LdArg(int index)
        {
            // Indexes 0 to 3 have one-byte opcodes, and below 256 the short form with a byte
            // operand is used.
            if (index < 4)
            {
                il.Emit(index == 0 ? Ldarg_0 : index == 1 ? Ldarg_1 : index == 2 ? Ldarg_2 : Ldarg_3);
            }
            else if (index < 256)
            {
                il.Emit(Ldarg_S, (byte)index);
            }
            else
            {
                il.Emit(Ldarg, (short)index);
            }
        }

        private void EmitInt(int value)
        {
            // For example, 5 emits ldc.i4.5 from smallInts[6], -100 emits ldc.i4.s and 1000 emits
            // ldc.i4.
            if (value >= -1 && value <= 8)
            {
                il.Emit(smallInts[value + 1]);
            }
            else if (value >= sbyte.MinValue && value <= sbyte.MaxValue)
            {
                il.Emit(Ldc_I4_S, (sbyte)value);
            }
            else
            {
                il.Emit(Ldc_I4, value);
            }
        }

        private LocalBuilder AllocTemp(Type type)
        {
            // A free temp is reused only when its type is exactly the same; otherwise a new local
            // is declared.
            int i = freeTemps.FindIndex(t => t.LocalType == type);
            if (i < 0)
            {
                return il.DeclareLocal(type);
            }
            LocalBuilder temp = freeTemps[i];
            freeTemps.RemoveAt(i);
            return temp;
        }

        /// <summary>
        /// A temporary that lives until the end of the current statement.
        /// </summary>
        private LocalBuilder StmtTemp(Type type)
        {
            LocalBuilder temp = AllocTemp(type);
            // Registering the temp makes GenStatement release it when the current statement ends.
            stmtTemps.Add(temp);
            return temp;
        }

        private Label GetLabel(EXPRLABEL label)
        {
            // A label's BBLOCK belongs to one generator, so a label met again under another
            // ILGenerator gets a new BBLOCK made for this one.
            if (label.BBlock == null || label.BBlock.Generator != il)
            {
                label.BBlock = new BBLOCK(il);
            }
            return label.BBlock.Label;
        }

        private void Mark(Label label)
        {
            il.MarkLabel(label);
            // Records where the label sits so that Compile and GenTry can tell when a target lies
            // at the current end of the code.
            lastMarkOffset = il.ILOffset;
        }

        private Type T(TYPESYM type)
        {
            // Types are resolved in the context of the current class and method, and a type that
            // cannot be resolved is an internal error.
            Type sysType = SymUtil.GetSystemTypeFromSym(type, classSym, methSym);
            if (sysType == null)
            {
                throw new LogicError("ILGENREC: no System.Type for " + type.Name);
            }
            return sysType;
        }

        private MethodInfo GetMethodInfo(METHSYM meth, AGGTYPESYM ats, TypeArray typeArgs)
        {
            // Methods are resolved with their type arguments in the current class and method
            // context; a missing result is an internal error.
            MethodInfo info = SymUtil.GetMethodInfo(meth, ats, typeArgs, classSym, methSym);
            if (info == null)
            {
                throw new LogicError("ILGENREC: no MethodInfo for " + meth.Name);
            }
            return info;
        }

        private FieldInfo GetFieldInfo(EXPRFIELD field)
        {
            // The field is resolved on the aggregate type it was reached through, in the current
            // class and method context; a missing result is an internal error.
            FieldInfo info = SymUtil.GetFieldInfo(field.FieldWithType.FieldSym, field.FieldWithType.AggTypeSym, classSym, methSym);
            if (info == null)
            {
                throw new LogicError("ILGENREC: no FieldInfo for " + field.FieldWithType.FieldSym.Name);
            }
            return info;
        }
    }
}
