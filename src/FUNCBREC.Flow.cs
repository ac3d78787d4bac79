/*
 * Checks that every tracked local, out parameter and struct-constructor this is assigned before it
 * is read and before the method ends. CheckDefiniteAssignment first numbers the variables and then
 * drives DAPass. DAPass threads one state by ref through DAStmts, DAStmt, DAExpr and DACond, and
 * DACond splits that state into a true state and a false state at each condition. Jumps store
 * their states in labelStates through MergeLabel, after ThroughFinallies adds whatever any finally
 * block they leave assigns, and EnterLabel picks those states up again where the label stands. The
 * fields are shared across the whole walk of one method, and CheckDefiniteAssignment must reset
 * them before any pass runs.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Pelnorex
{
    // Definite assignment. Each tracked variable (locals, out parameters, this in a struct
    // constructor) owns a range of bits, one per field for structs. States are
    // BitSets of assigned bits; null stands for unreachable code. Label states are intersected over
    // the jumps to them, and the passes repeat until they are stable; errors are reported by a
    // final pass.
    internal partial class FUNCBREC
    {
        /// <summary>
        /// Out parameters of the body being walked; the ANONMETH case reassigns it to an anonymous
        /// function's own list and restores it afterwards.
        /// </summary>
        private List<LOCVARSYM> outParams = new List<LOCVARSYM>();
        /// <summary>
        /// For each label, the intersection of the states of every reachable jump seen to it. It is
        /// kept across passes and is only ever narrowed, which is what lets the repeated passes
        /// settle.
        /// </summary>
        private readonly Dictionary<EXPRLABEL, BitSet> labelStates = new Dictionary<EXPRLABEL, BitSet>();
        /// <summary>
        /// Symbols already reported as read before assignment, so that each one gets at most one
        /// error per method.
        /// </summary>
        private readonly HashSet<SYM> daReported = new HashSet<SYM>();
        /// <summary>
        /// Next free bit. It starts at 1 because a slot bit of 0 marks a variable that is not
        /// tracked.
        /// </summary>
        private int daBits;
        /// <summary>
        /// daReport turns errors on, and only the final pass sets it. daChanged records a new or
        /// narrowed label state in the current pass. daInAnon marks a walk inside an anonymous
        /// function body.
        /// </summary>
        private bool daReport, daChanged, daInAnon;

        // the enclosing finally blocks: what each assigns, and the labels inside its try block (a
        // jump to any other label, and a return, leave the try through the finally)
        private readonly List<KeyValuePair<BitSet, HashSet<EXPRLABEL>>> daFinallies = new List<KeyValuePair<BitSet, HashSet<EXPRLABEL>>>();

        private void CheckDefiniteAssignment(EXPRBLOCK block)
        {
            // Every shared field is reset here, because otherwise it would still hold the bits and
            // label states of the previously checked method.
            daBits = 1;
            labelStates.Clear();
            daReported.Clear();
            daFinallies.Clear();
            AssignBits(outerScope);
            // Out parameters of anonymous functions are numbered in the same bit space, after the
            // method's own scopes.
            anonMethods.ForEach(i => i.OutParams.ForEach(TrackVariable));
            // this gets bits only in a struct constructor, where each of its fields must be
            // assigned before the constructor returns.
            if (thisPointer != null && methSym.IsCtor && parentAgg.IsStruct)
            {
                TrackVariable(thisPointer);
            }
            // When nothing was numbered, no read or exit can fail, so the passes are skipped.
            if (daBits == 1)
            {
                return;
            }
            // The walk repeats until no label state changes. States only shrink, so the loop
            // settles, and the cap of 100 bounds it in any case.
            int passes = 0;
            do
            {
                daChanged = false;
                daReport = false;
                DAPass(block);
            }
            while (daChanged && ++passes < 100);
            // The final pass runs against the settled label states, so each read is judged once
            // against them, and errors come only from this pass.
            daReport = true;
            DAPass(block);
        }

        private void AssignBits(SCOPESYM scope)
        {
            for (SYM sym = scope.FirstChildSym; sym != null; sym = sym.NextSym)
            {
                if (sym.IsSCOPESYM)
                {
                    // Nested scopes are numbered depth first, in declaration order.
                    AssignBits(sym as SCOPESYM);
                }
                else if (sym.IsLOCVARSYM)
                {
                    LOCVARSYM local = sym as LOCVARSYM;
                    // Constants, this, compiler temporaries and parameters that are not out are
                    // skipped, so ordinary value and ref parameters always count as assigned.
                    if (!local.IsConst && !local.IsThis && !local.LocSlotInfo.IsTemporary && (!local.LocSlotInfo.IsParameter || outParams.Contains(local)))
                    {
                        TrackVariable(local);
                    }
                }
            }
        }

        private void TrackVariable(LOCVARSYM local)
        {
            local.LocSlotInfo.SetJbitDefAssg(daBits);
            // A struct takes one bit per field. For example, a variable of a two-int struct
            // numbered at bit 5 owns bits 5 and 6, and the next variable starts at 7.
            daBits += BitCount(local.TypeSym, 0);
        }

        /// <summary>
        /// The number of bits a variable of type needs: one per field (recursively) for a struct
        /// (declared in source or imported), one for any other type.
        /// </summary>
        private int BitCount(TYPESYM type, int depth)
        {
            AGGTYPESYM ats = type as AGGTYPESYM;
            // Past depth 20, a nested struct field is counted as a single bit, which bounds the
            // recursion.
            if (ats == null || !ats.GetAggregate().IsStruct || depth > 20)
            {
                return 1;
            }
            // The count is cached on the type symbol, so each constructed struct type is measured
            // once.
            if (ats.IsBitDefAssgCountSet)
            {
                return ats.BitDefAssgCount;
            }
            int count = 0, fields = 0;
            // The members must be defined before the field list can be walked.
            compiler.EnsureState(ats, AggStateEnum.DefinedMembers);
            foreach (MEMBVARSYM field in InstanceFields(ats.GetAggregate()))
            {
                // Field types are substituted with the struct's type arguments, so two
                // constructions of one generic struct can differ in width.
                count += BitCount(SymMgr.SubstType(field.TypeSym, ats), depth + 1);
                fields++;
            }
            // An imported struct's fields that are not imported (such as property backing fields)
            // share one more bit, set only when the whole variable is assigned.
            if (!ats.GetAggregate().IsSource && ats.GetAggregate().Type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly).Length > fields)
            {
                count++;
            }
            ats.BitDefAssgCount = count;
            return count;
        }

        /// <summary>
        /// Yields instance fields in declaration order. BitCount, GetVarBits and CheckOutParams all
        /// walk this same order, which keeps a field's bit offset consistent among them.
        /// </summary>
        private static IEnumerable<MEMBVARSYM> InstanceFields(AGGSYM agg)
        {
            for (SYM sym = agg.FirstChildSym; sym != null; sym = sym.NextSym)
            {
                MEMBVARSYM field = sym as MEMBVARSYM;
                if (field != null && !field.IsStatic && !field.IsConst)
                {
                    yield return field;
                }
            }
        }

        /// <summary>
        /// The bits of a tracked variable or of a field of one.
        /// </summary>
        private bool GetVarBits(EXPR expr, out int jbit, out int count)
        {
            jbit = count = 0;
            switch (expr.Kind)
            {
                case EXPRKIND.LOCAL:
                    {
                        LOCVARSYM local = (expr as EXPRLOCAL).LocVarSym;
                        jbit = local.LocSlotInfo.JbitDefAssg();
                        // Untracked locals have bit 0. this counts as a variable only inside a
                        // struct constructor; everywhere else it is never unassigned.
                        if (jbit <= 0 || local.IsThis && !(methSym != null && methSym.IsCtor && parentAgg.IsStruct))
                        {
                            return false;
                        }
                        count = BitCount(local.TypeSym, 0);
                        return true;
                    }
                case EXPRKIND.FIELD:
                    {
                        EXPRFIELD field = expr as EXPRFIELD;
                        MEMBVARSYM sym = field.FieldWithType.FieldSym;
                        AGGTYPESYM owner = field.FieldWithType.AggTypeSym;
                        // Only an instance field of a struct whose object is itself a tracked
                        // variable, or a tracked field, has bits of its own. Static fields, class
                        // fields and fields of untracked objects return false.
                        if (field.ObjectExpr == null || sym.IsStatic || !owner.GetAggregate().IsStruct || !GetVarBits(field.ObjectExpr, out jbit, out count))
                        {
                            return false;
                        }
                        // The field's offset is found by adding the widths of the fields before
                        // it. For struct S { int a; P p; int c; }, with P holding two ints and S
                        // starting at bit 4, a is bit 4, p is bits 5 and 6, and c is bit 7.
                        foreach (MEMBVARSYM f in InstanceFields(owner.GetAggregate()))
                        {
                            int n = BitCount(SymMgr.SubstType(f.TypeSym, owner), 1);
                            if (f == sym)
                            {
                                count = n;
                                return true;
                            }
                            jbit += n;
                        }
                        return false;
                    }
            }
            return false;
        }

        /// <summary>
        /// A null (unreachable) state acts as the neutral element. The result is always a fresh
        /// set, so callers may mutate it without touching either input.
        /// </summary>
        private static BitSet Meet(BitSet a, BitSet b)
        {
            if (a == null)
            {
                return b == null ? null : new BitSet(b);
            }
            BitSet result = new BitSet(a);
            if (b != null)
            {
                result.Intersect(b);
            }
            return result;
        }

        private static BitSet Copy(BitSet st)
        {
            return st == null ? null : new BitSet(st);
        }

        private void DAPass(EXPRBLOCK block)
        {
            // On entry nothing is assigned, since the numbered variables are exactly those that
            // need assignment.
            BitSet st = new BitSet();
            DAStmts(block, ref st);
            // Out parameters are checked at the closing brace only when the end of the body is
            // reachable; each return checks them on its own.
            if (st != null)
            {
                CheckOutParams(st, EndNode(methSym.ParseTreeNode));
            }
        }

        private void CheckOutParams(BitSet st, BASENODE tree)
        {
            if (!daReport || st == null)
            {
                return;
            }
            foreach (LOCVARSYM param in outParams)
            {
                int jbit = param.LocSlotInfo.JbitDefAssg();
                // Every bit of an out parameter must be set, which for a struct means every one of
                // its fields.
                if (!st.TestAllRange(jbit, BitCount(param.TypeSym, 0)))
                {
                    compiler.Error(tree, CSCERRID.ERR_ParamUnassigned, new ErrArg(param.Name));
                }
            }
            // Inside an anonymous function the fields of this are not checked; they are checked
            // only for the constructor body itself.
            if (!daInAnon && methSym.IsCtor && parentAgg.IsStruct && thisPointer != null)
            {
                int jbit = thisPointer.LocSlotInfo.JbitDefAssg();
                foreach (MEMBVARSYM field in InstanceFields(parentAgg))
                {
                    int n = BitCount(field.TypeSym, 1);
                    // Each field of this is reported separately, using the same offsets that
                    // GetVarBits computes.
                    if (!st.TestAllRange(jbit, n))
                    {
                        compiler.Error(tree, CSCERRID.ERR_UnassignedThis, new ErrArg(field));
                    }
                    jbit += n;
                }
            }
        }

        private void MergeLabel(EXPRLABEL label, BitSet st)
        {
            // An unreachable jump adds nothing to the label.
            if (st == null || label == null)
            {
                return;
            }
            BitSet old;
            if (!labelStates.TryGetValue(label, out old))
            {
                // The first state stored for a label also counts as a change. That forces another
                // pass, so a label entered before its backward jumps were seen gets walked again
                // with their states.
                labelStates[label] = new BitSet(st);
                daChanged = true;
                return;
            }
            BitSet merged = new BitSet(old);
            merged.Intersect(st);
            if (!merged.IsEqual(old))
            {
                labelStates[label] = merged;
                daChanged = true;
            }
        }

        private BitSet EnterLabel(EXPRLABEL label, BitSet st)
        {
            BitSet jumped;
            labelStates.TryGetValue(label, out jumped);
            // If no reachable jump has been recorded, only fall-through reaches the label. In
            // early passes this can leave code unreachable when its label is reached only by a
            // later backward jump.
            if (jumped == null)
            {
                return st;
            }
            // When fall-through is unreachable the jumped state is used alone; otherwise the two
            // paths meet.
            return st == null ? new BitSet(jumped) : Meet(st, jumped);
        }

        private void DAStmts(EXPRSTMT stmt, ref BitSet st)
        {
            for (; stmt != null; stmt = stmt.NextStatement)
            {
                DAStmt(stmt, ref st);
            }
        }

        private void DAStmt(EXPRSTMT stmt, ref BitSet st)
        {
            switch (stmt.Kind)
            {
                case EXPRKIND.BLOCK:
                    DAStmts((stmt as EXPRBLOCK).StatementsExpr, ref st);
                    break;
                case EXPRKIND.STMTAS:
                    DAExpr((stmt as EXPRSTMTAS).Expr, ref st);
                    break;
                case EXPRKIND.DECL:
                    {
                        EXPRDECL decl = stmt as EXPRDECL;
                        // The initializer is read first and then the local counts as assigned; a
                        // declaration without an initializer changes nothing.
                        if (decl.InitialExpr != null)
                        {
                            DAExpr(decl.InitialExpr, ref st);
                            SetAssigned(decl.LocVarSym, st);
                        }
                        break;
                    }
                case EXPRKIND.RETURN:
                    DAExpr((stmt as EXPRRETURN).ObjectExpr, ref st);
                    // A return that has a value and carries this flag leaves the state reachable
                    // and skips the out parameter check.
                    if ((stmt.Flags & EXPRFLAG.LITERALCONST) != 0 && (stmt as EXPRRETURN).ObjectExpr != null)
                    {
                        break;
                    }
                    // A return passes through every enclosing finally, so the assignments those
                    // blocks make count when out parameters are checked.
                    CheckOutParams(ThroughFinallies(st, null), stmt.TreeNode);
                    st = null;
                    break;
                case EXPRKIND.THROW:
                    DAExpr((stmt as EXPRTHROW).ObjectExpr, ref st);
                    // Nothing after a throw is reachable until a label brings a state back.
                    st = null;
                    break;
                case EXPRKIND.LABEL:
                case EXPRKIND.SWITCHLABEL:
                    // Fall-through and recorded jumps meet at the label; a switch label then walks
                    // its own statements in the resulting state.
                    st = EnterLabel(stmt as EXPRLABEL, st);
                    if (stmt.Kind == EXPRKIND.SWITCHLABEL)
                    {
                        DAStmts((stmt as EXPRSWITCHLABEL).StatementsExpr, ref st);
                    }
                    break;
                case EXPRKIND.GOTO:
                    // The jump's state includes whatever the finally blocks it leaves assign. Code
                    // after an unconditional goto is unreachable.
                    MergeLabel((stmt as EXPRGOTO).LabelExpr, ThroughFinallies(st, (stmt as EXPRGOTO).LabelExpr));
                    st = null;
                    break;
                case EXPRKIND.GOTOIF:
                    {
                        EXPRGOTOIF gt = stmt as EXPRGOTOIF;
                        BitSet t, f;
                        // HasSense picks which outcome of the condition jumps. With sense true,
                        // the true state goes to the label and the false state falls through; with
                        // sense false it is the other way round.
                        DACond(gt.ConditionExpr, st, out t, out f);
                        MergeLabel(gt.LabelExpr, ThroughFinallies(gt.HasSense ? t : f, gt.LabelExpr));
                        st = gt.HasSense ? f : t;
                        break;
                    }
                case EXPRKIND.SWITCH:
                    {
                        EXPRSWITCH sw = stmt as EXPRSWITCH;
                        DAExpr(sw.ArgumentExpr, ref st);
                        // With a known constant target, only that label receives the state. The
                        // other labels are merged with null and stay unreached unless some other
                        // jump reaches them.
                        EXPRLABEL target = ConstantSwitchTarget(sw);
                        for (EXPRSTMT s = sw.BodiesExpr; s != null; s = s.NextStatement)
                        {
                            MergeLabel(s as EXPRLABEL, target == null || s == target ? st : null);
                        }
                        // The break label receives the state directly when there is no constant
                        // target and the switch lacks INDEXER, or when the constant target is the
                        // break label itself.
                        MergeLabel(sw.BreakLabelExpr, (target == null ? (sw.Flags & EXPRFLAG.INDEXER) == 0 : target == sw.BreakLabelExpr) ? st : null);
                        // The bodies start unreachable, and each case label brings in its merged
                        // state through EnterLabel.
                        BitSet inner = null;
                        DAStmts(sw.BodiesExpr, ref inner);
                        // Whatever follows the switch is reached only through the break label's
                        // merged state.
                        st = null;
                        break;
                    }
                case EXPRKIND.TRY:
                    {
                        EXPRTRY tr = stmt as EXPRTRY;
                        // The state on entering the try is the only one known to hold when a
                        // handler or a finally starts, because control may leave the try at any
                        // point.
                        BitSet start = Copy(st);
                        // With this flag, the handler expression is the finally block.
                        if ((tr.Flags & EXPRFLAG.LITERALCONST) != 0)
                        {
                            // What the finally assigns is measured first with errors turned off,
                            // since the same block is walked again below with reporting on.
                            BitSet assigned = Copy(start);
                            bool report = daReport;
                            daReport = false;
                            DAStmt(tr.HandlersExpr, ref assigned);
                            daReport = report;
                            HashSet<EXPRLABEL> inner = new HashSet<EXPRLABEL>();
                            // Jumps to labels inside the try stay inside it and do not run this
                            // finally.
                            LabelsIn(tr.TryBlockExpr, inner);
                            daFinallies.Add(new KeyValuePair<BitSet, HashSet<EXPRLABEL>>(assigned, inner));
                        }
                        DAStmt(tr.TryBlockExpr, ref st);
                        if ((tr.Flags & EXPRFLAG.LITERALCONST) != 0)
                        {
                            // The finally no longer encloses what follows the try.
                            daFinallies.RemoveAt(daFinallies.Count - 1);
                            BitSet fin = Copy(start);
                            DAStmt(tr.HandlersExpr, ref fin);
                            // After a try-finally, a variable is assigned if either the try or the
                            // finally assigned it. If the try or the finally cannot end, the whole
                            // statement cannot end.
                            if (st != null && fin != null)
                            {
                                st.Union(fin);
                            }
                            else
                            {
                                st = null;
                            }
                        }
                        else
                        {
                            for (EXPRSTMT h = tr.HandlersExpr; h != null; h = h.NextStatement)
                            {
                                EXPRHANDLER handler = h as EXPRHANDLER;
                                // Each catch starts from the try's entry state with its exception
                                // variable assigned. The end state is the meet of the try's end
                                // and every handler's end.
                                BitSet hs = Copy(start);
                                if (handler.ParameterSym != null)
                                {
                                    SetAssigned(handler.ParameterSym, hs);
                                }
                                DAStmt(handler.HandlerBlock, ref hs);
                                st = Meet(st, hs);
                            }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// The state st at a jump to label (a return when null) with what the finally blocks it
        /// leaves assign; null when one of them does not end.
        /// </summary>
        private BitSet ThroughFinallies(BitSet st, EXPRLABEL label)
        {
            foreach (KeyValuePair<BitSet, HashSet<EXPRLABEL>> fin in daFinallies)
            {
                // A finally runs unless the target label lies inside its try. A null label means a
                // return, which leaves every enclosing finally.
                if (st != null && (label == null || !fin.Value.Contains(label)))
                {
                    // A finally that never ends means the jump never arrives. Otherwise the state
                    // is copied before the union, so the caller's set is untouched. For example, x
                    // unassigned before the try but assigned in the finally counts as assigned at
                    // a return from inside the try.
                    st = fin.Key == null ? null : Copy(st);
                    if (st != null)
                    {
                        st.Union(fin.Key);
                    }
                }
            }
            return st;
        }

        private static void LabelsIn(EXPRSTMT stmt, HashSet<EXPRLABEL> labels)
        {
            for (; stmt != null; stmt = stmt.NextStatement)
            {
                if (stmt is EXPRLABEL)
                {
                    labels.Add(stmt as EXPRLABEL);
                }
                // ForEachChild is used to descend into nested statements, so labels in inner
                // blocks are collected as well.
                ForEachChild(stmt, e => e, s => LabelsIn(s, labels));
            }
        }

        private void SetAssigned(LOCVARSYM local, BitSet st)
        {
            int jbit = local.LocSlotInfo.JbitDefAssg();
            // An unreachable state, or a variable that is not tracked, is left alone.
            if (st != null && jbit > 0)
            {
                // The whole range is set, so assigning a struct variable assigns every one of its
                // fields.
                st.SetBitRange(jbit, BitCount(local.TypeSym, 0));
            }
        }

        private void DAUse(EXPR expr, BitSet st)
        {
            int jbit, count;
            // A read passes when the state is unreachable, when the target is untracked, or when
            // its range is fully set. For a field, only that field's own range must be set.
            if (st == null || !GetVarBits(expr, out jbit, out count) || st.TestAllRange(jbit, count))
            {
                return;
            }
            if (daReport)
            {
                SYM sym = expr.Kind == EXPRKIND.LOCAL ? (expr as EXPRLOCAL).LocVarSym : (expr as EXPRFIELD).FieldWithType.Sym;
                // A symbol is reported only at its first failing read.
                if (daReported.Add(sym))
                {
                    LOCVARSYM local = sym as LOCVARSYM;
                    if (local != null && local.IsThis)
                    {
                        compiler.Error(expr.TreeNode, CSCERRID.ERR_UseDefViolationThis);
                    }
                    else if (local != null)
                    {
                        compiler.Error(expr.TreeNode, outParams.Contains(local) ? CSCERRID.ERR_UseDefViolationOut : CSCERRID.ERR_UseDefViolation, new ErrArg(local.Name));
                    }
                    else
                    {
                        compiler.Error(expr.TreeNode, CSCERRID.ERR_UseDefViolationField, new ErrArg(sym.Name));
                    }
                }
            }
            // The bits are set after the check in every pass. This stops one missing assignment
            // from being reported again further on, and lets the non-report passes compute the
            // same label states as the report pass.
            st.SetBitRange(jbit, count);
        }

        private void DAAssign(EXPR lhs, BitSet st)
        {
            int jbit, count;
            if (st != null && GetVarBits(lhs, out jbit, out count))
            {
                st.SetBitRange(jbit, count);
            }
        }

        /// <summary>
        /// The parts of an assignment target that are evaluated (objects and indexes).
        /// </summary>
        private void DATargetParts(EXPR lhs, ref BitSet st)
        {
            int jbit, count;
            // A tracked target is written, not read, so no part of it is evaluated.
            if (GetVarBits(lhs, out jbit, out count))
            {
                return;
            }
            switch (lhs.Kind)
            {
                case EXPRKIND.FIELD:
                    DAExpr((lhs as EXPRFIELD).ObjectExpr, ref st);
                    break;
                case EXPRKIND.PROP:
                    DAExpr((lhs as EXPRPROP).ObjectExpr, ref st);
                    DAExpr((lhs as EXPRPROP).ArgumentsExpr, ref st);
                    break;
                // Plain locals and temporaries have nothing to evaluate.
                case EXPRKIND.LOCAL:
                case EXPRKIND.LDTMP:
                    break;
                default:
                    // Any other target, such as an array element, is evaluated as a read.
                    DAExpr(lhs, ref st);
                    break;
            }
        }

        private void DAExpr(EXPR expr, ref BitSet st)
        {
            if (expr == null || st == null)
            {
                return;
            }
            switch (expr.Kind)
            {
                case EXPRKIND.LOCAL:
                    DAUse(expr, st);
                    return;
                case EXPRKIND.FIELD:
                    {
                        int jbit, count;
                        // A tracked field path checks only that field's bits; any other field
                        // reads its object expression normally.
                        if (GetVarBits(expr, out jbit, out count))
                        {
                            DAUse(expr, st);
                        }
                        else
                        {
                            DAExpr((expr as EXPRFIELD).ObjectExpr, ref st);
                        }
                        return;
                    }
                case EXPRKIND.ASSG:
                    {
                        EXPRBINOP assg = expr as EXPRBINOP;
                        // Target parts are evaluated first, then the value, then the assignment is
                        // recorded, so x = x still reports a read of x.
                        DATargetParts(assg.Operand1, ref st);
                        DAExpr(assg.Operand2, ref st);
                        DAAssign(assg.Operand1, st);
                        return;
                    }
                case EXPRKIND.ADDR:
                    {
                        EXPR target = (expr as EXPRBINOP).Operand1;
                        // Taking an address for a pointer or for an out argument assigns the
                        // target. For a ref argument, the target must already be assigned.
                        if (expr.TypeSym.IsPTRSYM || expr.TypeSym.IsPARAMMODSYM && (expr.TypeSym as PARAMMODSYM).IsOut)
                        {
                            DATargetParts(target, ref st);
                            DAAssign(target, st);
                        }
                        else
                        {
                            DAExpr(target, ref st);
                        }
                        return;
                    }
                case EXPRKIND.LOGAND:
                case EXPRKIND.LOGOR:
                case EXPRKIND.LOGNOT:
                    {
                        BitSet t, f;
                        DACond(expr, st, out t, out f);
                        // Used as a value, a logical operator keeps only what both outcomes
                        // assign.
                        st = Meet(t, f);
                        return;
                    }
                case EXPRKIND.QMARK:
                    {
                        EXPRBINOP colon = (expr as EXPRBINOP).Operand2 as EXPRBINOP;
                        BitSet t, f;
                        DACond((expr as EXPRBINOP).Operand1, st, out t, out f);
                        // Each arm runs in the state of its own branch of the condition.
                        DAExpr(colon.Operand1, ref t);
                        DAExpr(colon.Operand2, ref f);
                        st = Meet(t, f);
                        return;
                    }
                case EXPRKIND.DBLQMARK:
                    {
                        EXPRDBLQMARK q = expr as EXPRDBLQMARK;
                        DAExpr(q.TestExpr, ref st);
                        // The right side may not run, so it is still checked for reads but what it
                        // assigns is dropped; only the left side's assignments survive.
                        BitSet other = Copy(st);
                        DAExpr(q.ElseExpr, ref other);
                        return;
                    }
                case EXPRKIND.CALL:
                    {
                        EXPRCALL call = expr as EXPRCALL;
                        // A constructor call on this must not read this while it is unassigned; it
                        // assigns all of this after its arguments are read.
                        bool ctorOnThis = call.MethodWithInst.MethSym.IsCtor && call.ObjectExpr != null && IsThisPointer(call.ObjectExpr);
                        if (!ctorOnThis)
                        {
                            DAExpr(call.ObjectExpr, ref st);
                        }
                        DAExpr(call.ArgumentsExpr, ref st);
                        if (ctorOnThis)
                        {
                            DAAssign(call.ObjectExpr, st);
                        }
                        return;
                    }
                case EXPRKIND.PROP:
                    DAExpr((expr as EXPRPROP).ObjectExpr, ref st);
                    DAExpr((expr as EXPRPROP).ArgumentsExpr, ref st);
                    return;
                case EXPRKIND.EVENT:
                    DAExpr((expr as EXPREVENT).ObjectExpr, ref st);
                    return;
                case EXPRKIND.FUNCPTR:
                    // A function pointer reads no variable.
                    return;
                case EXPRKIND.CAST:
                    DAExpr((expr as EXPRCAST).Operand, ref st);
                    return;
                case EXPRKIND.STTMP:
                    DAExpr((expr as EXPRSTTMP).SourceExpr, ref st);
                    return;
                case EXPRKIND.ARRINIT:
                    DAExpr((expr as EXPRARRINIT).ArgumentsExpr, ref st);
                    return;
                case EXPRKIND.ZEROINIT:
                    // A zero initializer that has an operand assigns that operand.
                    if ((expr as EXPRZEROINIT).Operand != null)
                    {
                        DAAssign((expr as EXPRZEROINIT).Operand, st);
                    }
                    return;
                case EXPRKIND.ANONMETH:
                    {
                        // a return of an anonymous function does not leave the method
                        AnonMethInfo info = (expr as EXPRANONMETH).AnonymousMethodInfo;
                        // The body starts from a copy of the current state, so captured variables
                        // must be assigned where the function appears, and nothing the body
                        // assigns flows back out.
                        BitSet inner = Copy(st);
                        bool outer = daInAnon;
                        List<LOCVARSYM> outerParams = outParams;
                        // The outer finally blocks, out parameters and daInAnon are saved and
                        // replaced. A return in the body then checks only the function's own out
                        // parameters and passes through no outer finally. All three are restored
                        // afterwards.
                        List<KeyValuePair<BitSet, HashSet<EXPRLABEL>>> finallies = new List<KeyValuePair<BitSet, HashSet<EXPRLABEL>>>(daFinallies);
                        daInAnon = true;
                        outParams = info.OutParams;
                        daFinallies.Clear();
                        DAStmts(info.BodyBlockExpr, ref inner);
                        CheckOutParams(inner, EndNode(info.ParseTreeNode));
                        daInAnon = outer;
                        outParams = outerParams;
                        daFinallies.AddRange(finallies);
                        return;
                    }
            }
            // Other binary nodes read their operands left to right; any other node reads nothing.
            EXPRBINOP bin = expr as EXPRBINOP;
            if (bin != null)
            {
                DAExpr(bin.Operand1, ref st);
                DAExpr(bin.Operand2, ref st);
            }
        }

        /// <summary>
        /// The states after a boolean expression when it is true and when it is false.
        /// </summary>
        private void DACond(EXPR expr, BitSet st, out BitSet t, out BitSet f)
        {
            if (st == null)
            {
                // An unreachable input makes both outcomes unreachable.
                t = f = null;
                return;
            }
            switch (expr.Kind)
            {
                case EXPRKIND.CONSTANT:
                    {
                        bool value = (expr as EXPRCONSTANT).ConstVal.GetBool();
                        // A constant condition leaves the impossible outcome unreachable; with a
                        // true constant, for example, the false state is null.
                        t = value ? st : null;
                        f = value ? null : st;
                        return;
                    }
                case EXPRKIND.LOGNOT:
                    // Not swaps the true and false states.
                    DACond((expr as EXPRBINOP).Operand1, st, out f, out t);
                    return;
                case EXPRKIND.LOGAND:
                    {
                        BitSet at, af, bt, bf;
                        DACond((expr as EXPRBINOP).Operand1, st, out at, out af);
                        // The right operand runs only when the left one is true. So in if (b && (x
                        // = 1) > 0), x is assigned in the true branch but not in the false one.
                        DACond((expr as EXPRBINOP).Operand2, at, out bt, out bf);
                        t = bt;
                        f = Meet(af, bf);
                        return;
                    }
                case EXPRKIND.QMARK:
                    {
                        BitSet ct, cf, at, af, bt, bf;
                        EXPRBINOP colon = (expr as EXPRBINOP).Operand2 as EXPRBINOP;
                        DACond((expr as EXPRBINOP).Operand1, st, out ct, out cf);
                        DACond(colon.Operand1, ct, out at, out af);
                        DACond(colon.Operand2, cf, out bt, out bf);
                        t = Meet(at, bt);
                        f = Meet(af, bf);
                        return;
                    }
                case EXPRKIND.LOGOR:
                    {
                        BitSet at, af, bt, bf;
                        DACond((expr as EXPRBINOP).Operand1, st, out at, out af);
                        // The right operand runs only when the left one is false, and the whole
                        // expression is false only when both operands are false.
                        DACond((expr as EXPRBINOP).Operand2, af, out bt, out bf);
                        t = Meet(at, bt);
                        f = bf;
                        return;
                    }
            }
            // Any other condition is read once and both outcomes share the resulting state. The
            // false outcome gets a copy, so the two can later be changed independently.
            DAExpr(expr, ref st);
            t = st;
            f = Copy(st);
        }
    }
}
