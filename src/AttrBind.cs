/*
 * Attributes of a type or field go through a fixed pipeline. ProcessSection keeps only the
 * sections aimed at this element, binds the attribute type and then its constructor call, and
 * hands the result to VerifyAndEmitPredef. VerifyAndEmitPredef then passes it to
 * VerifyAndEmitCore, which checks usage targets, duplicates and CLS rules. EmitAttribute either
 * builds a CustomAttributeBuilder or folds a security attribute into a per-action permission set.
 * The per-attribute fields are overwritten for every attribute, so one binder handles one
 * attribute at a time. The static explicitLayouts set links types to their fields: a late
 * StructLayout(Explicit) on a type adds the type, and FieldOffset checks read it, so a type must
 * be processed before its fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Reflection.Emit;
using System.Security;
using System.Security.Permissions;

namespace Pelnorex
{
    /// <summary>
    /// Binds the attribute sections of one symbol through FUNCBREC and emits each attribute with
    /// a CustomAttributeBuilder. An early binder only records what later phases need (Obsolete,
    /// CLSCompliant, Conditional, ...) and emits nothing. The subclasses pick the attributes they
    /// bind (BindAttr), handle the predefined ones (VerifyAndEmitPredef) and say where an
    /// attribute goes (EmitCustomAttribute). AttrBind itself serves types and fields.
    /// </summary>
    internal class AttrBind
    {
        protected COMPILER compiler;
        /// <summary>
        /// When true, binding errors are suppressed and nothing is emitted; only symbol flags such
        /// as Obsolete and Conditional names are recorded.
        /// </summary>
        protected bool isEarly;
        protected SYM sym;
        /// <summary>
        /// Scope used to bind attribute names; when null, sym itself is used if it is a PARENTSYM.
        /// </summary>
        protected PARENTSYM contextSym;
        protected AttributeTargets elementKind;
        protected ATTRTARGET attrTarget;
        protected ATTRNODE attrNode;
        protected PREDEFATTR predefinedAttribute;
        protected AGGTYPESYM attributeTypeSym;
        /// <summary>
        /// The bound constructor call (an EXPRCALL) of the current attribute; null once binding
        /// fails.
        /// </summary>
        protected EXPR ctorExpr;
        /// <summary>
        /// Named arguments as a LIST chain of BIN nodes whose Operand1 is the field or property and
        /// Operand2 the value.
        /// </summary>
        protected EXPR namedArgumentsExpr;
        protected bool hasLinkDemand;
        /// <summary>
        /// addDefaultCharSet is cleared before each attribute; hadGuid stays set for the whole
        /// binder so CompileAndEmitSym can pair it with ComImport.
        /// </summary>
        protected bool addDefaultCharSet, hadGuid;
        protected ATTRNODE comImportNode;
        /// <summary>
        /// Attribute types already applied to this element, used for the duplicate check; reset by
        /// Init.
        /// </summary>
        protected List<AGGTYPESYM> customAttributeList;
        /// <summary>
        /// Null for non-type symbols, so their security attributes are validated but stored
        /// nowhere.
        /// </summary>
        protected Dictionary<SecurityAction, PermissionSet> permissionSets;

        protected AttrBind(COMPILER compiler, bool early)
        {
            this.compiler = compiler;
            isEarly = early;
        }

        /// <summary>
        /// Binds and emits the attributes of a type (all its declarations) or a field.
        /// </summary>
        internal static void CompileAndEmitSym(COMPILER compiler, SYM sym)
        {
            // A late binder, so errors are reported and attributes are emitted.
            AttrBind binder = new AttrBind(compiler, false);
            binder.Init(sym);
            if (sym.IsAGGSYM)
            {
                // Every partial declaration's attribute node is passed to UnknownAttrBind before
                // this binder walks the sections.
                for (AGGDECLSYM decl = (sym as AGGSYM).FirstDeclSym; decl != null; decl = decl.NextDeclSym)
                {
                    if (decl.GetAttributesNode() != null)
                    {
                        UnknownAttrBind.Compile(compiler, decl, decl.GetAttributesNode());
                    }
                }
                // Filled across all declarations and applied to the TypeBuilder once, after all
                // sections are processed.
                Dictionary<SecurityAction, PermissionSet> permissions = new Dictionary<SecurityAction, PermissionSet>();
                binder.ProcessAll(sym as AGGSYM, permissions);
                // Only types that a late StructLayout(LayoutKind.Explicit) put into
                // explicitLayouts are checked; every instance, non-const, non-fabricated field
                // then needs a FieldOffset.
                for (SYM field = explicitLayouts.Contains(sym) ? (sym as AGGSYM).FirstChildSym : null; field != null; field = field.NextSym)
                {
                    if (field.IsMEMBVARSYM && !(field as MEMBVARSYM).IsStatic && !(field as MEMBVARSYM).IsConst && !field.IsFabricated && !binder.HasAttribute(field, PREDEFTYPE.FIELDOFFSET))
                    {
                        compiler.ErrorRef(null, CSCERRID.ERR_MissingStructOffset, new ErrArgRef(field));
                    }
                }
                // comImportNode and hadGuid were set while ProcessAll ran, so this check must
                // follow it.
                if (binder.comImportNode != null && !binder.hadGuid)
                {
                    compiler.Error(binder.comImportNode.NameNode, CSCERRID.ERR_ComImportWithoutUuidAttribute);
                }
                // A ComImport type may keep only compiler-generated instance constructors; each
                // explicit one is reported.
                for (SYM ctor = binder.comImportNode != null ? (sym as AGGSYM).FirstChildSym : null; ctor != null; ctor = ctor.NextSym)
                {
                    if (ctor.IsMETHSYM && (ctor as METHSYM).IsCtor && !(ctor as METHSYM).IsStatic && !(ctor as METHSYM).IsCompilerGeneratedCtor)
                    {
                        compiler.ErrorRef(null, CSCERRID.ERR_ComImportWithUserCtor, new ErrArgRef(ctor));
                    }
                }
                foreach (KeyValuePair<SecurityAction, PermissionSet> pair in permissions)
                {
                    (sym as AGGSYM).TypeBuilder.AddDeclarativeSecurity(pair.Key, pair.Value);
                }
                return;
            }
            // From here sym is handled as a field.
            BASENODE attrs = sym.GetAttributesNode();
            if (attrs != null)
            {
                // Event fields skip UnknownAttrBind.
                if (!(sym as MEMBVARSYM).IsEvent)
                    UnknownAttrBind.Compile(compiler, sym.ContainingDeclaration(), attrs);
                // A null permission map means security attributes on a field are checked but not
                // added anywhere.
                binder.ProcessAll(attrs, null);
            }
        }

        /// <summary>
        /// The element kind and binding context come from the symbol.
        /// </summary>
        protected void Init(SYM sym)
        {
            this.sym = sym;
            customAttributeList = null;
            // The first declaration is the context for a type, a method is its own context, and
            // other kinds use their containing declaration. Anything not listed, including fields
            // and event fields, counts as Field.
            switch (sym.Kind)
            {
                case SYMKIND.AGGSYM:
                    Init((sym as AGGSYM).GetElementKind(), (sym as AGGSYM).FirstDeclSym);
                    break;
                case SYMKIND.METHSYM:
                    Init((sym as METHSYM).IsCtor ? AttributeTargets.Constructor : AttributeTargets.Method, sym as METHSYM);
                    break;
                case SYMKIND.PROPSYM:
                    Init(AttributeTargets.Property, sym.ContainingDeclaration());
                    break;
                case SYMKIND.EVENTSYM:
                    Init(AttributeTargets.Event, sym.ContainingDeclaration());
                    break;
                case SYMKIND.GLOBALATTRSYM:
                    Init((sym as GLOBALATTRSYM).ElementKind, sym.ParentSym);
                    break;
                case SYMKIND.TYVARSYM:
                    Init(AttributeTargets.GenericParameter, sym.ContainingDeclaration());
                    break;
                default:
                    Init(AttributeTargets.Field, sym.ContainingDeclaration());
                    break;
            }
        }

        /// <summary>
        /// Resetting customAttributeList and hasLinkDemand makes the duplicate check and
        /// link-demand flag apply per element.
        /// </summary>
        protected void Init(AttributeTargets kind, PARENTSYM context)
        {
            elementKind = kind;
            contextSym = context;
            customAttributeList = null;
            hasLinkDemand = false;
        }

        //------------------------------------------------------------
        // Walking the attribute sections
        //------------------------------------------------------------

        internal void ProcessAll(BASENODE attributes, Dictionary<SecurityAction, PermissionSet> permissions)
        {
            permissionSets = permissions;
            // A global attribute symbol given a single ATTRDECLNODE is walked as one section;
            // otherwise the node is treated as a list of sections.
            IEnumerable<BASENODE> sections = sym != null && sym.IsGLOBALATTRSYM && attributes is ATTRDECLNODE ? new BASENODE[] { attributes } : CLSDREC.Nodes(attributes);
            foreach (BASENODE section in sections)
            {
                ProcessSection(section as ATTRDECLNODE);
            }
            // Runs once, after every section, so the hook sees all attributes together.
            ValidateAttrs();
        }

        internal void ProcessAll(AGGSYM agg, Dictionary<SecurityAction, PermissionSet> permissions)
        {
            permissionSets = permissions;
            for (AGGDECLSYM decl = agg.FirstDeclSym; decl != null; decl = decl.NextDeclSym)
            {
                // Names are bound in each partial declaration's own scope, but customAttributeList
                // is not reset between declarations, so a repeated attribute in two partial parts
                // counts as a duplicate.
                contextSym = decl;
                foreach (BASENODE section in CLSDREC.Nodes(decl.GetAttributesNode()))
                {
                    ProcessSection(section as ATTRDECLNODE);
                }
            }
            ValidateAttrs();
        }

        protected void ProcessSection(ATTRDECLNODE section)
        {
            // Entries that are not ATTRDECLNODE arrive here as null and are skipped.
            if (section == null)
            {
                return;
            }
            attrTarget = section.Target;
            if (!TargetMatches(section))
            {
                return;
            }
            foreach (BASENODE node in CLSDREC.Nodes(section.AttributesNode))
            {
                attrNode = node as ATTRNODE;
                // Per-attribute state is cleared so values from the previous attribute in the loop
                // cannot leak into this one.
                ctorExpr = namedArgumentsExpr = null;
                addDefaultCharSet = false;
                // SuppressErrors is saved and restored, so an early binder stays silent without
                // losing an outer caller's setting.
                bool suppressed = compiler.Controller.SuppressErrors;
                compiler.Controller.SuppressErrors |= isEarly;
                // The as binds before ??, so sym is used only when contextSym is null and sym is a
                // PARENTSYM.
                attributeTypeSym = compiler.FuncBRec.BindAttributeType(attrNode, contextSym ?? sym as PARENTSYM);
                compiler.Controller.SuppressErrors = suppressed;
                if (attributeTypeSym == null)
                {
                    // An unresolved attribute name is skipped; the error (if not suppressed) was
                    // reported while binding.
                    continue;
                }
                // Predefined attribute types look up their PREDEFATTR through the InfoTable,
                // indexed by predefined type; all others are UNKNOWN.
                predefinedAttribute = attributeTypeSym.IsPredefined() ? PredefType.InfoTable[(int)attributeTypeSym.GetPredefType()].attr : PREDEFATTR.UNKNOWN;
                if (BindAttr(attrNode))
                {
                    VerifyAndEmitPredef(attrNode);
                }
            }
        }

        /// <summary>
        /// Constructors share the method target, and every kind not listed (class, struct, enum,
        /// interface, delegate) maps to the type target.
        /// </summary>
        private static ATTRTARGET DefaultTarget(AttributeTargets kind)
        {
            switch (kind)
            {
                case AttributeTargets.Assembly: return ATTRTARGET.ASSEMBLY;
                case AttributeTargets.Module: return ATTRTARGET.MODULE;
                case AttributeTargets.Method: case AttributeTargets.Constructor: return ATTRTARGET.METHOD;
                case AttributeTargets.Field: return ATTRTARGET.FIELD;
                case AttributeTargets.Property: return ATTRTARGET.PROPERTY;
                case AttributeTargets.Event: return ATTRTARGET.EVENT;
                case AttributeTargets.Parameter: return ATTRTARGET.PARAMETER;
                case AttributeTargets.ReturnValue: return ATTRTARGET.RETURN;
                case AttributeTargets.GenericParameter: return ATTRTARGET.TYPEVAR;
                default: return ATTRTARGET.TYPE;
            }
        }

        /// <summary>
        /// Whether the attributes of section apply to this binder's element. Return value
        /// attributes need "return:"; a known target that suits no part of the declaration is
        /// warned about once, by the late binder of the declaration itself.
        /// </summary>
        protected virtual bool TargetMatches(ATTRDECLNODE section)
        {
            // def is the target a section may name without being redundant; for example, a
            // Property element gives PROPERTY.
            ATTRTARGET target = section.Target, def = DefaultTarget(elementKind);
            // A return-value binder takes only "return:" sections. A section whose target is
            // UNKNOWN is dropped here without a warning.
            if (elementKind == AttributeTargets.ReturnValue || target == ATTRTARGET.UNKNOWN)
            {
                return target == ATTRTARGET.RETURN;
            }
            // The field and accessors of a field-like event take only the sections aimed at them.
            bool eventPart = (sym is MEMBVARSYM && (sym as MEMBVARSYM).IsEvent) || (sym is METHSYM && (sym as METHSYM).ParseTreeNode is VARDECLNODE);
            if (target == ATTRTARGET.NONE || target == def)
            {
                // A section with no target matches every element except event parts, which take
                // only sections that name their own target.
                return target == def || !eventPart;
            }
            METHSYM meth = sym as METHSYM;
            // Methods other than constructors and destructors, and delegates, may also take
            // "return:".
            bool isMethodLike = (def == ATTRTARGET.METHOD && !(meth != null && (meth.IsCtor || meth.IsDtor))) || (sym != null && sym.IsAGGSYM && (sym as AGGSYM).IsDelegate);
            // Event accessors and property setters have an implicit value parameter, so "param:"
            // is valid on them.
            bool hasValue = meth != null && (meth.IsEventAccessor || (meth.IsPropertyAccessor && meth.PropertySym.SetMethodSym == meth));
            // The warning is left out where another binder takes the section: return or param
            // targets on elements that have them, event parts, and field or method targets on a
            // field-like event. Early and parameter binders never warn, so the warning is reported
            // once.
            if (!isEarly && elementKind != AttributeTargets.Parameter && !(target == ATTRTARGET.RETURN && isMethodLike) && !eventPart && !(target == ATTRTARGET.PARAMETER && hasValue)
                && !(sym is EVENTSYM && (sym as EVENTSYM).ParseTreeNode is VARDECLNODE && (target == ATTRTARGET.FIELD || target == ATTRTARGET.METHOD)))
            {
                // For example, "field:" on a method reports "method, return" as the valid targets.
                string valid = def.ToString().ToLowerInvariant() + (isMethodLike ? ", return" : "");
                compiler.Error(section.NameNode ?? (BASENODE)section, CSCERRID.WRN_AttributeLocationOnBadDeclaration,
                    new ErrArg(section.NameNode == null ? target.ToString().ToLowerInvariant() : section.NameNode.Name), new ErrArg(valid));
            }
            // A target that differs from the element's own target is never taken here, even when
            // it is valid; the return or parameter binder takes it instead.
            return false;
        }

        //------------------------------------------------------------
        // Binding and checking one attribute
        //------------------------------------------------------------

        /// <summary>
        /// Binds the constructor call and named arguments of the current attribute; false when it
        /// is not to be processed further.
        /// </summary>
        protected virtual bool BindAttr(ATTRNODE attr)
        {
            // Same suppression pattern as for the type, so early binding adds no errors.
            bool suppressed = compiler.Controller.SuppressErrors;
            compiler.Controller.SuppressErrors |= isEarly;
            ctorExpr = compiler.FuncBRec.BindAttribute(attr, attributeTypeSym, contextSym ?? sym as PARENTSYM, out namedArgumentsExpr);
            compiler.Controller.SuppressErrors = suppressed;
            return ctorExpr != null;
        }

        /// <summary>
        /// Records what the predefined attributes mean for the symbol, then emits.
        /// </summary>
        protected virtual void VerifyAndEmitPredef(ATTRNODE attrNode)
        {
            // Parameter and return-value binders do not change the flags of the symbol itself.
            bool onSym = sym != null && elementKind != AttributeTargets.Parameter && elementKind != AttributeTargets.ReturnValue;
            EXPR first = FirstArg();
            switch (predefinedAttribute)
            {
                case PREDEFATTR.OBSOLETE:
                    // Only the early pass records Obsolete, with an empty message when none is
                    // given and isError from the second argument.
                    if (onSym && isEarly)
                    {
                        string message = null;
                        bool isError = false;
                        if (first != null)
                        {
                            GetValue(first, out message);
                        }
                        EXPR second = ArgAt(1);
                        if (second != null)
                        {
                            GetValue(second, out isError);
                        }
                        AttrUtil.SetObsolete(sym, message ?? "", isError);
                    }
                    break;
                case PREDEFATTR.CLSCOMPLIANT:
                    bool isCls;
                    // Both passes set the CLS flags; the late pass also warns about an externally
                    // visible symbol when compiler.CheckForCLS is false.
                    if (onSym && first != null && GetValue(first, out isCls))
                    {
                        sym.HasCLSAttribute = true;
                        sym.IsCLS = isCls;
                        if (!isEarly && !compiler.CheckForCLS && compiler.AllowCLSErrors() && sym.HasExternalAccess() && !sym.IsGLOBALATTRSYM)
                        {
                            compiler.ErrorRef(null, isCls ? CSCERRID.WRN_CLS_AssemblyNotCLS : CSCERRID.WRN_CLS_AssemblyNotCLS2, new ErrArgRef(sym));
                        }
                    }
                    break;
                case PREDEFATTR.STRUCTLAYOUT:
                    if (sym.IsAGGSYM)
                    {
                        (sym as AGGSYM).HasExternReference = true; // fields of interop types are not warned about
                    }
                    int layout;
                    // Only the late pass records explicit layout; the constant is compared with
                    // LayoutKind.Explicit as an int.
                    if (!isEarly && first != null && GetValue(first, out layout) && layout == (int)LayoutKind.Explicit)
                    {
                        explicitLayouts.Add(sym);
                    }
                    break;
                case PREDEFATTR.FIXED:
                    if (!isEarly)
                    {
                        compiler.Error(attrNode.NameNode, CSCERRID.ERR_DoNotUseFixedBufferAttr);
                    }
                    // Returning skips VerifyAndEmitCore, so this attribute is never emitted.
                    return;
                case PREDEFATTR.COMIMPORT:
                    // Read by CompileAndEmitSym after all sections are processed.
                    comImportNode = attrNode;
                    break;
                case PREDEFATTR.DEFAULTMEMBER:
                    // The loop runs only in the late pass on a type. An implicit (non-explicit)
                    // indexer makes DefaultMember an error, and the attribute is not emitted.
                    for (SYM child = !isEarly && sym.IsAGGSYM ? (sym as AGGSYM).FirstChildSym : null; child != null; child = child.NextSym)
                    {
                        if (child.IsPROPSYM && (child as PROPSYM).IsIndexer && !(child as PROPSYM).IsExplicitImplementation)
                        {
                            compiler.Error(attrNode.NameNode, CSCERRID.ERR_DefaultMemberOnIndexedType);
                            return;
                        }
                    }
                    break;
                case PREDEFATTR.GUID:
                    string guid;
                    // Set in both passes; only the late pass checks the format.
                    hadGuid = true;
                    // The "D" format is 32 hex digits in 8-4-4-4-12 hyphenated groups; a null
                    // string is checked as "" and so fails.
                    if (!isEarly && first != null && GetValue(first, out guid) && !Guid.TryParseExact(guid ?? "", "D", out _))
                    {
                        compiler.Error(first.TreeNode, CSCERRID.ERR_InvalidAttributeArgument, new ErrArgNameNode(attrNode.NameNode, ErrArgFlagsEnum.None));
                        return;
                    }
                    break;
                case PREDEFATTR.FIELDOFFSET:
                    // Static and const fields cannot take an offset.
                    if (!isEarly && sym.IsMEMBVARSYM && ((sym as MEMBVARSYM).IsStatic || (sym as MEMBVARSYM).IsConst))
                    {
                        compiler.Error(attrNode.NameNode, CSCERRID.ERR_StructOffsetOnBadField);
                        return;
                    }
                    // The containing type's late pass must already have run; otherwise its parent
                    // is not yet in explicitLayouts and this error is reported.
                    if (!isEarly && sym.IsMEMBVARSYM && !explicitLayouts.Contains(sym.ParentSym))
                    {
                        compiler.Error(attrNode.NameNode, CSCERRID.ERR_StructOffsetOnBadStruct);
                        return;
                    }
                    break;
                case PREDEFATTR.CONDITIONAL:
                    string name;
                    // Only the early pass collects names, and only names that pass the identifier
                    // check reach AddConditionalName.
                    if (isEarly && first != null && GetValue(first, out name))
                    {
                        if (compiler.CheckForValidIdentifier(name, true, first.TreeNode, CSCERRID.ERR_BadArgumentToAttribute, new ErrArg(attributeTypeSym)))
                        {
                            AddConditionalName(name);
                        }
                    }
                    break;
            }
            // Predefined attributes that did not return above, and all other attributes, go on to
            // the common checks.
            VerifyAndEmitCore(attrNode);
        }

        /// <summary>
        /// Checks where the attribute may go and how often, then emits it (a security attribute
        /// goes into the permission sets instead).
        /// </summary>
        protected void VerifyAndEmitCore(ATTRNODE attrNode)
        {
            if (isEarly)
            {
                return;
            }
            // Walks base classes until one has an AttributeUsage (nonzero AttributeClass). For
            // example, an attribute derived from one limited to Method, with none of its own, is
            // limited to Method. Zero at the root means All.
            AGGSYM attrAgg = attributeTypeSym.GetAggregate();
            AGGSYM usage = attrAgg;
            while (usage.GetBaseAgg() != null && usage.AttributeClass == 0)
            {
                usage = usage.GetBaseAgg();
            }
            AttributeTargets valid = usage.AttributeClass == 0 ? AttributeTargets.All : usage.AttributeClass;
            if (predefinedAttribute == PREDEFATTR.ATTRIBUTEUSAGE && sym != null && sym.IsAGGSYM && !(sym as AGGSYM).IsAttribute)
            {
                compiler.Error(attrNode.NameNode, CSCERRID.ERR_AttributeUsageOnNonAttributeClass, new ErrArgNameNode(attrNode.NameNode, ErrArgFlagsEnum.None));
                return;
            }
            // An elementKind of zero skips the target check.
            if (elementKind != 0 && (valid & elementKind) == 0)
            {
                compiler.Error(attrNode.NameNode, CSCERRID.ERR_AttributeOnBadSymbolType, new ErrArgNameNode(attrNode.NameNode, ErrArgFlagsEnum.None),
                    new ErrArg(AttrUtil.BuildAttrTargetString(valid)));
                return;
            }
            if (customAttributeList == null)
            {
                customAttributeList = new List<AGGTYPESYM>();
            }
            // The duplicate check compares type symbols. It errors only when the usage class does
            // not allow multiple uses.
            if (customAttributeList.Contains(attributeTypeSym) && !usage.IsMultipleAttribute)
            {
                compiler.Error(attrNode.NameNode, CSCERRID.ERR_DuplicateAttribute, new ErrArgNameNode(attrNode.NameNode, ErrArgFlagsEnum.None));
                return;
            }
            customAttributeList.Add(attributeTypeSym);
            METHSYM delegateMember = sym as METHSYM;   // the parameters of a delegate's Invoke are warned about once
            // With CLS checks on, an array argument to an externally visible symbol or a global
            // attribute warns. Members of a delegate other than Invoke are skipped.
            if (compiler.CheckForCLS && compiler.AllowCLSErrors() && sym != null && (sym.IsGLOBALATTRSYM || sym.HasExternalAccess() && compiler.CheckSymForCLS(sym, false))
                && !(delegateMember != null && delegateMember.ClassSym.IsDelegate && !delegateMember.IsInvoke))
            {
                // Positional arguments are searched first, then named values; the first whose type
                // after casts is an array is used.
                EXPR array = Items((ctorExpr as EXPRCALL).ArgumentsExpr).Concat(Items(namedArgumentsExpr).Select(n => n.AsBIN.Operand2)).FirstOrDefault(a => StripCasts(a).TypeSym.IsARRAYSYM);
                if (array != null)
                {
                    compiler.Error(StripCasts(array).TreeNode ?? attrNode, CSCERRID.WRN_CLS_ArrayArgumentToAttribute);
                }
            }
            // Climbs to the nearest enclosing aggregate, so attributes on members are counted for
            // their type.
            SYM owner = sym;
            while (owner != null && !owner.IsAGGSYM)
            {
                owner = owner.ParentSym;
            }
            // Records source attribute classes a type uses, except when the type applies its own
            // attribute.
            if (owner != null && owner != attrAgg && attrAgg.IsSource)
            {
                AttrUtil.AttributeClassesUsedBy(owner as AGGSYM).Add(attrAgg);
            }
            // Nodes already marked Emitted are not written again.
            if (!IsConditionallyOmitted(attrAgg) && !attrNode.Emitted)
            {
                EmitAttribute();
            }
        }

        /// <summary>
        /// An attribute class with [Conditional] is left out unless one of its symbols is defined
        /// in the file of the use.
        /// </summary>
        private bool IsConditionallyOmitted(AGGSYM attrAgg)
        {
            // Source attribute classes use the names collected in ConditionalSymbolNameList;
            // imported ones read ConditionalAttribute from their runtime type.
            List<string> names = attrAgg.IsSource ? attrAgg.ConditionalSymbolNameList : new List<string>();
            if (!attrAgg.IsSource && attrAgg.Type != null)
            {
                foreach (System.Diagnostics.ConditionalAttribute c in attrAgg.Type.GetCustomAttributes(typeof(System.Diagnostics.ConditionalAttribute), false))
                {
                    names.Add(c.ConditionString);
                }
            }
            INFILESYM file = (contextSym ?? sym).GetInputFile();
            // Omitted only when there are names, the use's file has source data, and none of the
            // names is defined there. For example, [Conditional("DEBUG")] in a file without DEBUG
            // is dropped.
            return names != null && names.Count > 0 && file != null && file.SourceData != null && !names.Exists(file.IsSymbolDefined);
        }

        private void EmitAttribute()
        {
            try
            {
                // Security attributes never become custom attributes; they are merged into
                // permission sets.
                if (attributeTypeSym.IsSecurityAttribute())
                {
                    AddPermission();
                    return;
                }
                CustomAttributeBuilder builder = BuildCustomAttribute();
                if (builder != null)
                {
                    EmitCustomAttribute(builder);
                }
            }
            catch (Exception ex)
            {
                // Any exception from building or emitting becomes a compiler error carrying its
                // message, so the remaining attributes are still processed.
                compiler.Error(attrNode, CSCERRID.ERR_CustomAttributeError, new ErrArg(attributeTypeSym), new ErrArg(ex.Message));
            }
        }

        private CustomAttributeBuilder BuildCustomAttribute()
        {
            METHSYM ctor = (ctorExpr as EXPRCALL).MethodWithInst.MethSym;
            ConstructorInfo ctorInfo = ctor.ConstructorInfo;
            // Without a runtime constructor nothing can be emitted, and the attribute is dropped
            // silently.
            if (ctorInfo == null)
            {
                return null;
            }
            List<PropertyInfo> props = new List<PropertyInfo>();
            List<object> propValues = new List<object>(), fieldValues = new List<object>();
            List<FieldInfo> fields = new List<FieldInfo>();
            bool hasCharSet = false;
            // Named arguments are split into field and property lists, with values in the same
            // order as their members.
            foreach (EXPR named in Items(namedArgumentsExpr))
            {
                EXPR target = named.AsBIN.Operand1;
                object value = GetObjectValue(named.AsBIN.Operand2);
                if (target.Kind == EXPRKIND.FIELD)
                {
                    FieldInfo field = (target as EXPRFIELD).FieldWithType.FieldSym.FieldInfo;
                    hasCharSet |= field.Name == "CharSet";
                    fields.Add(field);
                    fieldValues.Add(value);
                }
                else
                {
                    props.Add((target as EXPRPROP).SlotPropWithType.PropSym.PropertyInfo);
                    propValues.Add(value);
                }
            }
            // The default charset is added only when the attribute type has a CharSet field, the
            // user gave none, and the output file's default is not Ansi.
            if (addDefaultCharSet && !hasCharSet)
            {
                OUTFILESYM outfile = compiler.CurrentOutfileSym;
                FieldInfo charSet = ctorInfo.DeclaringType.GetField("CharSet");
                if (outfile != null && charSet != null && outfile.DefaultCharSet != System.Runtime.InteropServices.CharSet.Ansi)
                {
                    fields.Add(charSet);
                    fieldValues.Add(outfile.DefaultCharSet);
                }
            }
            // Cleared so that only values met in this attribute's blob can set it.
            needBlob = false;
            byte[] blob = Blob();
            // When needed, CustomAttributeBuilder's non-public (ConstructorInfo, byte[])
            // constructor takes the blob directly. If it is not found, raw is null and the public
            // constructor is used.
            ConstructorInfo raw = needBlob ? typeof(CustomAttributeBuilder).GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { typeof(ConstructorInfo), typeof(byte[]) }, null) : null;
            return raw != null ? (CustomAttributeBuilder)raw.Invoke(new object[] { ctorInfo, blob })
                : new CustomAttributeBuilder(ctorInfo, Args(), props.ToArray(), propValues.ToArray(), fields.ToArray(), fieldValues.ToArray());
        }

        /// <summary>
        /// Set while Blob runs, by WriteValue and WriteTypeTag.
        /// </summary>
        private bool needBlob;

        /// <summary>
        /// The attribute's blob (prolog, fixed arguments, named arguments) written here, as
        /// CustomAttributeBuilder cannot encode an enum of this compilation that is not created
        /// yet, an enum array given as object nor a string holding NUL; needBlob tells whether one was met.
        /// </summary>
        private byte[] Blob()
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter w = new BinaryWriter(stream);
            // The blob starts with a 16-bit prolog of 1, as ECMA-335 requires.
            w.Write((ushort)1);
            EXPRCALL call = ctorExpr as EXPRCALL;
            int i = 0;
            // Fixed arguments use the constructor's declared parameter types, taken in order by
            // position.
            foreach (EXPR arg in Items(call.ArgumentsExpr))
            {
                WriteValue(w, call.MethodWithInst.MethSym.ParameterTypes[i++], arg);
            }
            List<EXPR> named = new List<EXPR>(Items(namedArgumentsExpr));
            w.Write((ushort)named.Count);
            foreach (EXPR arg in named)
            {
                EXPR target = arg.AsBIN.Operand1;
                // Each named argument has a marker byte (0x53 for a field, 0x54 otherwise), then a
                // type tag, the member name and the value.
                w.Write((byte)(target.Kind == EXPRKIND.FIELD ? 0x53 : 0x54));
                WriteTypeTag(w, target.TypeSym);
                WriteString(w, GetNamedArgumentName(arg));
                WriteValue(w, target.TypeSym, arg.AsBIN.Operand2);
            }
            return stream.ToArray();
        }

        private void WriteValue(BinaryWriter w, TYPESYM type, EXPR value)
        {
            value = StripCasts(value);
            EXPRCONSTANT constant = value as EXPRCONSTANT;
            // A parameter typed object first writes the tag of the actual value's type. An
            // aggregate or array type is tagged as itself; anything else, such as a constant typed
            // object, is tagged as a string.
            if (type.IsPredefType(PREDEFTYPE.OBJECT))
            {
                type = (value.TypeSym.IsAGGTYPESYM && !value.TypeSym.IsPredefType(PREDEFTYPE.OBJECT)) || value.TypeSym.IsARRAYSYM ? value.TypeSym : compiler.GetReqPredefType(PREDEFTYPE.STRING, false);
                WriteTypeTag(w, type);
            }
            if (type.IsARRAYSYM)
            {
                // Only ARRINIT carries items, so a new array without an initializer is written
                // with zero elements.
                List<EXPR> items = new List<EXPR>(Items(value.Kind == EXPRKIND.ARRINIT ? (value as EXPRARRINIT).ArgumentsExpr : null));
                needBlob |= value.Kind == EXPRKIND.CONSTANT; // CustomAttributeBuilder fails on a null array
                // A null array is a constant and is written as length -1.
                w.Write(value.Kind == EXPRKIND.CONSTANT ? -1 : items.Count);
                items.ForEach(item => WriteValue(w, (type as ARRAYSYM).ElementTypeSym, item));
            }
            else if (type.IsPredefType(PREDEFTYPE.TYPE) || type.IsPredefType(PREDEFTYPE.STRING))
            {
                // typeof writes a type name; a null string constant writes the null marker in
                // WriteString.
                string text = value.Kind == EXPRKIND.TYPEOF ? TypeName((value as EXPRTYPEOF).SourceTypeSym) : constant.ConstVal.IsNull ? null : constant.ConstVal.GetString();
                needBlob |= text != null && text.IndexOf('\0') >= 0; // CustomAttributeBuilder cuts a string at its first NUL
                WriteString(w, text);
            }
            else
            {
                needBlob |= type.IsEnumType() && type.GetAggregate().IsSource;
                // The constant is converted to the runtime type underlying the enum or primitive,
                // so its size decides the byte count below.
                object v = Convert.ChangeType(constant.ConstVal.GetObject(), SymUtil.GetSystemTypeFromSym(type.UnderlyingType(), null, null));
                if (v is bool || v is float || v is double)
                {
                    w.Write(v is bool ? BitConverter.GetBytes((bool)v) : v is float ? BitConverter.GetBytes((float)v) : BitConverter.GetBytes((double)v));
                    return;
                }
                // Signed values widen through Int64, so negatives keep their two's-complement
                // bits. For example, short -2 gives bits ending FFFE and writes FE FF.
                ulong bits = v is ulong ? (ulong)v : v is char ? (char)v : (ulong)Convert.ToInt64(v);
                // char is forced to 2 bytes because Marshal.SizeOf reports 1 for char; other sizes
                // come from Marshal.SizeOf.
                for (int i = 0; i < (v is char ? 2 : Marshal.SizeOf(v.GetType())); ++i)
                {
                    w.Write((byte)(bits >> (8 * i)));
                }
            }
        }

        private void WriteTypeTag(BinaryWriter w, TYPESYM type)
        {
            if (type.IsARRAYSYM)
            {
                // An array tag is followed by its element type's tag, recursively.
                w.Write((byte)ELEMENT_TYPE.SZARRAY);
                needBlob |= (type as ARRAYSYM).ElementTypeSym.IsEnumType(); // CustomAttributeBuilder writes an enum array as object badly
                WriteTypeTag(w, (type as ARRAYSYM).ElementTypeSym);
            }
            else if (type.IsEnumType())
            {
                needBlob |= type.GetAggregate().IsSource;
                // An enum is tagged 0x55 followed by its type name.
                w.Write((byte)0x55);
                WriteString(w, TypeName(type));
            }
            else
            {
                // Object gets 0x51, Type gets 0x50, and other types get the element type from the
                // symbol manager.
                w.Write((byte)(type.IsPredefType(PREDEFTYPE.OBJECT) ? 0x51 : type.IsPredefType(PREDEFTYPE.TYPE) ? 0x50 : compiler.MainSymbolManager.GetElementType(type as AGGTYPESYM)));
            }
        }

        private static string TypeName(TYPESYM type)
        {
            Type t = SymUtil.GetSystemTypeFromSym(type, null, null);
            // Types of this compilation (TypeBuilder) use FullName; others use the
            // assembly-qualified name, which names their assembly.
            return t is TypeBuilder ? t.FullName : t.AssemblyQualifiedName;
        }

        private static void WriteString(BinaryWriter w, string s)
        {
            // Lengths count UTF-8 bytes, not characters; "é" counts as 2.
            byte[] bytes = s == null ? null : System.Text.Encoding.UTF8.GetBytes(s);
            int n = bytes == null ? 0 : bytes.Length;
            // Null is the single byte 0xFF. Otherwise the length is packed: under 0x80 in one
            // byte, under 0x4000 in two bytes with the top bits 10, else four bytes with 110. For
            // example, 200 bytes gives 80 C8.
            byte[] size = bytes == null ? new byte[] { 0xFF } : n < 0x80 ? new byte[] { (byte)n } : n < 0x4000 ? new byte[] { (byte)(0x80 | n >> 8), (byte)n }
                : new byte[] { (byte)(0xC0 | n >> 24), (byte)(n >> 16), (byte)(n >> 8), (byte)n };
            w.Write(size);
            // When bytes is null, n is 0 and nothing more is written; size only stands in for the
            // null array.
            w.Write(bytes ?? size, 0, n);
        }

        private object[] Args()
        {
            List<object> args = new List<object>();
            foreach (EXPR arg in Items((ctorExpr as EXPRCALL).ArgumentsExpr))
            {
                args.Add(GetObjectValue(arg));
            }
            return args.ToArray();
        }

        /// <summary>
        /// A security attribute is run (it must come from a referenced assembly) and its permission
        /// is added to the set of its SecurityAction.
        /// </summary>
        private void AddPermission()
        {
            ConstructorInfo ctorInfo = (ctorExpr as EXPRCALL).MethodWithInst.MethSym.ConstructorInfo;
            // A constructor from this compilation (ConstructorBuilder) cannot be invoked, so such
            // a security attribute is skipped without an error.
            if (ctorInfo == null || ctorInfo is ConstructorBuilder)
            {
                return;
            }
            object[] args = Args();
            // The attribute object is created for real, and named arguments are set on it by
            // reflection in source order.
            SecurityAttribute attr = ctorInfo.Invoke(args) as SecurityAttribute;
            foreach (EXPR named in Items(namedArgumentsExpr))
            {
                EXPR target = named.AsBIN.Operand1;
                object value = GetObjectValue(named.AsBIN.Operand2);
                if (target.Kind == EXPRKIND.FIELD)
                {
                    (target as EXPRFIELD).FieldWithType.FieldSym.FieldInfo.SetValue(attr, value);
                }
                else
                {
                    (target as EXPRPROP).SlotPropWithType.PropSym.PropertyInfo.SetValue(attr, value, null);
                }
            }
            // Request actions suit only the assembly, and only they do.
            if (attr.Action < SecurityAction.Demand || attr.Action > SecurityAction.RequestRefuse || (attr.Action >= SecurityAction.RequestMinimum) != (elementKind == AttributeTargets.Assembly))
            {
                compiler.Error(FirstArg()?.TreeNode ?? attrNode, CSCERRID.ERR_CustomAttributeError, new ErrArg(attributeTypeSym), new ErrArg("SecurityAction " + attr.Action + " is not valid on this target"));
                return;
            }
            if (attr.Action == SecurityAction.LinkDemand)
            {
                hasLinkDemand = true;
            }
            // Without a permission map, the attribute is validated only.
            if (permissionSets == null)
            {
                return;
            }
            PermissionSet set;
            // One set is kept per SecurityAction, starting empty; later permissions with the same
            // action are merged into it.
            if (!permissionSets.TryGetValue(attr.Action, out set))
            {
                permissionSets.Add(attr.Action, set = new PermissionSet(PermissionState.None));
            }
            set.AddPermission(attr.CreatePermission());
        }

        /// <summary>
        /// Puts an attribute made by the compiler (type, constructor call, named arguments) on
        /// the symbol.
        /// </summary>
        internal void ProcessSynthAttr(AGGTYPESYM type, EXPR ctor, EXPR namedArgs)
        {
            // A null type or constructor ends this silently.
            if (type == null || ctor == null)
            {
                return;
            }
            attributeTypeSym = type;
            ctorExpr = ctor;
            namedArgumentsExpr = namedArgs;
            // Binding and target checks are skipped; only the predefined kind is worked out before
            // emitting.
            predefinedAttribute = type.IsPredefined() ? PredefType.InfoTable[(int)type.GetPredefType()].attr : PREDEFATTR.UNKNOWN;
            EmitAttribute();
        }

        /// <summary>
        /// Marks a member the compiler made itself with CompilerGenerated.
        /// </summary>
        internal void CompileFabricatedAttr()
        {
            if (sym != null && sym.IsFabricated)
            {
                // GetOptPredefType may return null, in which case ProcessSynthAttr does nothing.
                ProcessSynthAttr(compiler.GetOptPredefType(PREDEFTYPE.COMPILERGENERATED, true), compiler.FuncBRec.BindSimplePredefinedAttribute(PREDEFTYPE.COMPILERGENERATED), null);
            }
        }

        /// <summary>
        /// Gives a DllImport without CharSet the charset of the output file's DefaultCharSet.
        /// </summary>
        protected void AddDefaultCharSet()
        {
            // Cleared for every attribute in ProcessSection, so a subclass must call this while
            // that attribute is being bound or verified.
            addDefaultCharSet = true;
        }

        /// <summary>
        /// Static, so it is shared by every binder; entries are added by late StructLayout handling
        /// and nothing here removes them.
        /// </summary>
        private static readonly HashSet<SYM> explicitLayouts = new HashSet<SYM>();

        /// <summary>
        /// Whether one of the attributes of member is of predefined type pt (only their types are bound).
        /// </summary>
        private bool HasAttribute(SYM member, PREDEFTYPE pt)
        {
            // Errors are suppressed while binding and the previous setting is restored; every
            // attribute is bound even after a match.
            bool suppressed = compiler.Controller.SuppressErrors, found = false;
            compiler.Controller.SuppressErrors = true;
            foreach (BASENODE section in CLSDREC.Nodes(member.GetAttributesNode()))
            {
                foreach (BASENODE node in CLSDREC.Nodes((section as ATTRDECLNODE).AttributesNode))
                {
                    AGGTYPESYM type = compiler.FuncBRec.BindAttributeType(node as ATTRNODE, member.ContainingDeclaration());
                    found |= type != null && type.IsPredefType(pt);
                }
            }
            compiler.Controller.SuppressErrors = suppressed;
            return found;
        }

        /// <summary>
        /// Called once after all sections; it does nothing here.
        /// </summary>
        protected virtual void ValidateAttrs()
        {
        }

        /// <summary>
        /// Called by the early pass with each valid Conditional name; it does nothing here.
        /// </summary>
        protected virtual void AddConditionalName(string name)
        {
        }

        internal virtual void EmitCustomAttribute(CustomAttributeBuilder caBuilder)
        {
            Exception excp = null;
            switch (sym.Kind)
            {
                case SYMKIND.AGGSYM:
                    // An attribute a type applies to itself is collected in AttrUtil.SelfApplied
                    // instead of being set now.
                    if (attributeTypeSym.GetAggregate() == sym)
                    {
                        AttrUtil.SelfApplied(sym as AGGSYM).Add(caBuilder);
                        break;
                    }
                    (sym as AGGSYM).SetCustomAttribute(caBuilder, out excp);
                    break;
                case SYMKIND.MEMBVARSYM:
                    // A field without a FieldBuilder takes no attribute, and other symbol kinds
                    // are ignored here.
                    if ((sym as MEMBVARSYM).FieldBuilder != null)
                    {
                        (sym as MEMBVARSYM).FieldBuilder.SetCustomAttribute(caBuilder);
                    }
                    break;
            }
            if (excp != null)
            {
                compiler.Error(attrNode, ERRORKIND.ERROR, excp);
            }
        }

        //------------------------------------------------------------
        // Argument values
        //------------------------------------------------------------

        internal static IEnumerable<EXPR> Items(EXPR list)
        {
            // Flattens a right-nested LIST chain. For example, LIST(a, LIST(b, c)) yields a, b, c;
            // a single expression yields itself; null yields nothing.
            while (list != null)
            {
                if (list.Kind == EXPRKIND.LIST)
                {
                    yield return list.AsBIN.Operand1;
                    list = list.AsBIN.Operand2;
                }
                else
                {
                    yield return list;
                    list = null;
                }
            }
        }

        private EXPR ArgAt(int index)
        {
            foreach (EXPR arg in Items(ctorExpr == null ? null : (ctorExpr as EXPRCALL).ArgumentsExpr))
            {
                // Counts index down to zero; an index past the end, or a null ctorExpr, gives
                // null.
                if (index-- == 0)
                {
                    return arg;
                }
            }
            return null;
        }

        protected EXPR FirstArg()
        {
            return ArgAt(0);
        }

        private static EXPR StripCasts(EXPR expr)
        {
            while (expr != null && expr.Kind == EXPRKIND.CAST)
            {
                expr = (expr as EXPRCAST).Operand;
            }
            return expr;
        }

        protected bool GetValue(EXPR expr, out int value)
        {
            EXPRCONSTANT constant = StripCasts(expr) as EXPRCONSTANT;
            // A non-constant returns false with 0; a null constant returns true with 0.
            value = constant == null || constant.ConstVal.IsNull ? 0 : constant.ConstVal.GetInt();
            return constant != null;
        }

        protected bool GetValue(EXPR expr, out bool value)
        {
            EXPRCONSTANT constant = StripCasts(expr) as EXPRCONSTANT;
            // A null constant returns true with false.
            value = constant != null && !constant.ConstVal.IsNull && constant.ConstVal.GetBool();
            return constant != null;
        }

        protected bool GetValue(EXPR expr, out string value)
        {
            EXPRCONSTANT constant = StripCasts(expr) as EXPRCONSTANT;
            value = constant == null ? null : constant.ConstVal.GetString();
            return constant != null;
        }

        protected bool GetValue(EXPR expr, out TYPESYM value)
        {
            expr = StripCasts(expr);
            // typeof gives its type; a constant such as null returns true with a null type.
            value = expr != null && expr.Kind == EXPRKIND.TYPEOF ? (expr as EXPRTYPEOF).SourceTypeSym : null;
            return expr != null && (expr.Kind == EXPRKIND.TYPEOF || expr.Kind == EXPRKIND.CONSTANT);
        }

        protected string GetNamedArgumentName(EXPR arg)
        {
            EXPR target = arg.AsBIN.Operand1;
            // Works out whether the named argument is a field or a property, then returns that
            // member's name.
            return target.Kind == EXPRKIND.FIELD ? (target as EXPRFIELD).FieldWithType.Sym.Name : (target as EXPRPROP).SlotPropWithType.Sym.Name;
        }

        protected EXPR GetNamedArgumentValue(EXPR arg)
        {
            return arg.AsBIN.Operand2;
        }

        protected string GetPredefName(PREDEFNAME name)
        {
            return compiler.NameManager.GetPredefinedName(name);
        }

        protected void AddAttrArg(EXPR arg, List<object> blob)
        {
            blob.Add(GetObjectValue(arg));
        }

        /// <summary>
        /// The runtime value of an attribute argument: a constant (an enum one as a value of its
        /// runtime enum type when there is one), a Type for typeof, or an array of these.
        /// </summary>
        private object GetObjectValue(EXPR expr)
        {
            switch (expr.Kind)
            {
                case EXPRKIND.CAST:
                    // Casts are unwrapped, so the value is the operand's own value.
                    return GetObjectValue((expr as EXPRCAST).Operand);
                case EXPRKIND.TYPEOF:
                    return SymUtil.GetSystemTypeFromSym((expr as EXPRTYPEOF).SourceTypeSym, null, null);
                case EXPRKIND.NEWARRAY:
                case EXPRKIND.ARRINIT:
                    Type elementType = SymUtil.GetSystemTypeFromSym((expr.TypeSym as ARRAYSYM).ElementTypeSym, null, null);
                    List<EXPR> items = new List<EXPR>(Items(expr.Kind == EXPRKIND.ARRINIT ? (expr as EXPRARRINIT).ArgumentsExpr : null));
                    // An element type still being built (TypeBuilder) is replaced by object, so
                    // the array can still be created.
                    Array array = Array.CreateInstance(elementType is TypeBuilder ? typeof(object) : elementType, items.Count);
                    for (int i = 0; i < items.Count; ++i)
                    {
                        array.SetValue(GetObjectValue(items[i]), i);
                    }
                    return array;
            }
            EXPRCONSTANT constant = expr as EXPRCONSTANT;
            // A non-constant or a null constant gives null.
            if (constant == null || constant.ConstVal.IsNull)
            {
                return null;
            }
            object value = constant.ConstVal.GetObject();
            if (expr.TypeSym.IsEnumType())
            {
                Type enumType = SymUtil.GetSystemTypeFromSym(expr.TypeSym, null, null);
                // Only enums with a runtime type are boxed as that enum; source enums keep their
                // underlying value.
                if (enumType != null && SymUtil.IsRuntimeType(enumType))
                {
                    return Enum.ToObject(enumType, value);
                }
            }
            return value;
        }
    }
}
