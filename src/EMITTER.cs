/*
 * Turns compiler symbols into System.Reflection.Emit builders and stores the builders back on the
 * symbols. Type builders come first, then bases and constraints, then fields, methods, properties
 * and events, each of which needs its declaring type's builder. Explicit implementations wait per
 * type in methodImpls; CreateAggType binds them as it completes that type and moves them to
 * boundImpls. EndOutputFile then swaps each bound declaration for the method of the created type.
 * AllocTypeMemberMap, which Term also calls, clears all this shared state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;

namespace Pelnorex
{
    /// <summary>
    /// Writes the definitions of the source types and members through System.Reflection.Emit:
    /// a TypeBuilder per aggregate, then its bases, then its members; bodies are written by
    /// ILGENREC into the builders made here, and CreateAggType completes the types in an order
    /// the runtime accepts. Builders are stored on the symbols (AGGSYM.TypeBuilder,
    /// METHSYM.MethodBuilder/ConstructorBuilder, MEMBVARSYM.FieldBuilder, PROPSYM.PropertyBuilder,
    /// EVENTSYM.EventBuilder, AGGSYM/METHSYM.GenericParameterTypes).
    /// </summary>
    internal class EMITTER
    {
        /// <summary>
        /// A pending explicit implementation: Body is the implementing builder, Slot the method it
        /// implements, and Agg the type that bound it, set only when CreateAggType binds it.
        /// </summary>
        private class MethodImpl
        {
            internal MethodBuilder Body;
            internal SymWithType Slot;
            internal AGGSYM Agg;
        }

        private readonly COMPILER compiler;
        /// <summary>
        /// Filled by EmitMethodDef and keyed by the declaring aggregate; CreateAggType removes an
        /// entry once it binds it, so each implementation is bound once.
        /// </summary>
        private readonly Dictionary<AGGSYM, List<MethodImpl>> methodImpls = new Dictionary<AGGSYM, List<MethodImpl>>();
        /// <summary>
        /// Implementations already passed to DefineMethodOverride, in binding order, kept until
        /// EndOutputFile swaps their declarations.
        /// </summary>
        private readonly List<MethodImpl> boundImpls = new List<MethodImpl>();
        /// <summary>
        /// Aggregates whose creation has started; an entry is never removed before
        /// AllocTypeMemberMap, so each type is tried once and cycles through outer and base types
        /// end.
        /// </summary>
        private readonly HashSet<AGGSYM> creating = new HashSet<AGGSYM>();
        /// <summary>
        /// Modules already passed to ReflectionUtil.NumberMethodsAsWritten, so the numbering runs
        /// once per module, before its first type is created.
        /// </summary>
        private readonly HashSet<Module> numbered = new HashSet<Module>();
        /// <summary>
        /// Types that already carry DefaultMember, so a type with several indexers gets one
        /// attribute, named after the first indexer emitted.
        /// </summary>
        private readonly HashSet<AGGSYM> hasDefaultMember = new HashSet<AGGSYM>();
        /// <summary>
        /// Holds both aggregates and the manifest outfile, so Extension is put once on each type
        /// and once on the assembly.
        /// </summary>
        private readonly HashSet<SYM> hasExtension = new HashSet<SYM>();

        internal EMITTER(COMPILER compiler)
        {
            this.compiler = compiler;
        }

        internal void Term()
        {
            AllocTypeMemberMap();
        }

        /// <summary>
        /// Drops all pending and bound implementations and the once-only markers; bound
        /// implementations not yet handled by EndOutputFile are lost.
        /// </summary>
        internal void AllocTypeMemberMap()
        {
            methodImpls.Clear();
            boundImpls.Clear();
            creating.Clear();
            numbered.Clear();
            hasDefaultMember.Clear();
            hasExtension.Clear();
        }

        internal void BeginOutputFile(OUTFILESYM outfile)
        {
            // Only the manifest file that has an assembly builder gets a file kind: Exe gives a
            // console application, WinExe a windowed one, and every other target a DLL.
            if (outfile.IsManifest && outfile.AssemblyBuilderEx != null)
            {
                outfile.AssemblyBuilderEx.FileKind = outfile.Target == TargetType.Exe ? PEFileKinds.ConsoleApplication
                    : outfile.Target == TargetType.WinExe ? PEFileKinds.WindowApplication : PEFileKinds.Dll;
            }
        }

        /// <summary>
        /// The runtime writes a method implementation only when its declaration is a runtime
        /// method; once the types are created, each declaration is replaced by the method of the
        /// created type. All are looked up before any is replaced: a replaced declaration may
        /// stand for another method, which breaks the runtime's own loading of its type.
        /// </summary>
        internal void EndOutputFile(bool writeFile)
        {
            // A non-public instance field of MethodBuilder looked up by name; when the type has no
            // such field, the result is null and no declaration is rewritten, though boundImpls is
            // still cleared.
            FieldInfo overrides = typeof(MethodBuilder).GetField("override_methods", BindingFlags.Instance | BindingFlags.NonPublic);
            // ReflectionUtil.MethodWrittenAs is asked first (the slot method cast to
            // MethodBuilder, null if it is not one); when that gives null, the method is searched
            // by token on the runtime type of the slot's type. ConvertAll keeps the order, so
            // decls[i] belongs to boundImpls[i].
            List<MethodInfo> decls = boundImpls.ConvertAll(impl => ReflectionUtil.MethodWrittenAs((impl.Slot.Sym as METHSYM).MethodInfo as MethodBuilder)
                    ?? GetCreatedMethod(impl.Slot.Sym as METHSYM, SymUtil.GetSystemTypeFromSym(impl.Slot.AggTypeSym, impl.Agg, null, true)));
            for (int i = 0; i < decls.Count; i++)
            {
                // A null declaration leaves the override that DefineMethodOverride wrote.
                if (decls[i] != null && overrides != null)
                {
                    // The whole list is replaced by one element, so each body keeps exactly one
                    // declaration.
                    overrides.SetValue(boundImpls[i].Body, new MethodInfo[] { decls[i] });
                }
            }
            // Emptied so the next output file starts with no bound implementations.
            boundImpls.Clear();
        }

        private static MethodInfo GetCreatedMethod(METHSYM meth, Type type)
        {
            MethodInfo info = meth.MethodInfo;
            // Null when the symbol has no method, there is no type, or the type is not yet a
            // runtime type.
            if (info == null || type == null || !SymUtil.IsRuntimeType(type))
            {
                return null;
            }
            // A builder's token comes from GetToken, a loaded method's from MetadataToken; both
            // are compared with MetadataToken of the created type's methods.
            int token = info is MethodBuilder ? (info as MethodBuilder).GetToken().Token : info.MetadataToken;
            // DeclaredOnly: only methods declared on that type itself are searched, never
            // inherited ones.
            foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly))
            {
                if (method.MetadataToken == token)
                {
                    return method;
                }
            }
            return null;
        }

        internal void CreateGlobalType()
        {
            OUTFILESYM outfile = compiler.CurrentOutfileSym;
            // Does nothing when there is no current output file or it has no module builder.
            if (outfile != null && outfile.ModuleBuilderEx != null)
            {
                outfile.ModuleBuilderEx.CreateGlobalFunctions();
            }
        }

        //------------------------------------------------------------
        // Entry point
        //------------------------------------------------------------

        /// <summary>
        /// Sets outfile.EntryMethodSym to the static Main of an executable, the one in the class
        /// named by /main if given. No Main, several Mains and a bad /main class are reported.
        /// </summary>
        internal void FindEntryPoint(OUTFILESYM outfile)
        {
            // A library has no entry point; naming a /main class for one is an error, and nothing
            // is searched.
            if (!outfile.IsExe)
            {
                if (!string.IsNullOrEmpty(outfile.EntryClassName))
                {
                    compiler.Error(CSCERRID.ERR_NoMainOnDLL);
                }
                return;
            }

            List<METHSYM> mains = new List<METHSYM>();
            AGGSYM mainClass = null;
            InFileIterator infiles = new InFileIterator();
            for (INFILESYM infile = infiles.Reset(outfile); infile != null; infile = infiles.Next())
            {
                AggIterator aggs = new AggIterator();
                for (AGGSYM agg = aggs.Reset(infile); agg != null; agg = aggs.Next())
                {
                    // With /main, only aggregates whose dotted name matches exactly are searched;
                    // every other aggregate is skipped.
                    if (!string.IsNullOrEmpty(outfile.EntryClassName))
                    {
                        if (GetDottedName(agg) != outfile.EntryClassName)
                        {
                            continue;
                        }
                        // Recorded before the kind check; a match that is not a class or struct
                        // stops the search with one error.
                        mainClass = agg;
                        if (!agg.IsClass && !agg.IsStruct)
                        {
                            compiler.Error(agg.GetSomeParseTree(), CSCERRID.ERR_MainClassNotClass, new ErrArg(agg));
                            return;
                        }
                    }
                    // Without /main, every class and struct the iterator yields is searched.
                    if (agg.IsClass || agg.IsStruct)
                    {
                        FindMains(agg, mains);
                    }
                }
            }

            // A /main name that matched no aggregate.
            if (!string.IsNullOrEmpty(outfile.EntryClassName) && mainClass == null)
            {
                compiler.Error(CSCERRID.ERR_MainClassNotFound, new ErrArg(outfile.EntryClassName));
                return;
            }
            // Exactly one candidate becomes the entry point.
            if (mains.Count == 1)
            {
                outfile.EntryMethodSym = mains[0];
                return;
            }
            // No candidate: the error names the /main class if there was one, else the output
            // file.
            if (mains.Count == 0)
            {
                if (mainClass != null)
                {
                    compiler.Error(mainClass.GetSomeParseTree(), CSCERRID.ERR_NoMainInClass, new ErrArg(mainClass));
                }
                else
                {
                    compiler.Error(CSCERRID.ERR_NoEntryPoint, new ErrArg(GetOutputName(outfile)));
                }
                return;
            }
            // More than one candidate, for example two classes each with static void Main(): every
            // candidate gets its own error, and no entry point is set.
            outfile.HasMultiEntryPointsErrorReported = true;
            foreach (METHSYM main in mains)
            {
                compiler.Error(main.GetParseTree(), CSCERRID.ERR_MultipleEntryPoints, new ErrArg(GetOutputName(outfile)), new ErrArg(main));
            }
        }

        private void FindMains(AGGSYM agg, List<METHSYM> mains)
        {
            // Walks every method named Main in agg through LookupAggMember, then LookupNextSym
            // with the same mask.
            for (SYM sym = compiler.MainSymbolManager.LookupAggMember("Main", agg, SYMBMASK.METHSYM); sym != null; sym = compiler.MainSymbolManager.LookupNextSym(sym, SYMBMASK.METHSYM))
            {
                METHSYM meth = sym as METHSYM;
                // A partial method's declaration without a body is not emitted.
                if (!meth.IsStatic || meth.IsExplicitImplementation || meth.IsPartialMethod && meth.HasNoBody)
                {
                    continue;
                }
                // A static Main with a wrong signature only warns and is not a candidate; a
                // generic one, or one in a type with any type variables (outer types' included),
                // warns the same way.
                if (!IsMainSignature(meth))
                {
                    compiler.Error(meth.GetParseTree(), CSCERRID.WRN_InvalidMainSig, new ErrArg(meth));
                }
                else if (TypeArray.Size(meth.TypeVariables) > 0 || TypeArray.Size(agg.AllTypeVariables) > 0)
                {
                    compiler.Error(meth.GetParseTree(), CSCERRID.WRN_MainCantBeGeneric, new ErrArg(meth));
                }
                else
                {
                    mains.Add(meth);
                }
            }
        }

        private static bool IsMainSignature(METHSYM meth)
        {
            // The return type must be void or int.
            if (!meth.ReturnTypeSym.IsVoidType && !meth.ReturnTypeSym.IsPredefType(PREDEFTYPE.INT))
            {
                return false;
            }
            if (meth.ParameterTypes.Count == 0)
            {
                return true;
            }
            // Otherwise there must be exactly one parameter, a rank-1 array of string: int
            // Main(string[] a) passes, Main(string[,] a) fails on the rank, and Main(string a, int
            // b) fails on the count.
            ARRAYSYM arr = meth.ParameterTypes.Count == 1 ? meth.ParameterTypes[0] as ARRAYSYM : null;
            return arr != null && arr.Rank == 1 && arr.ElementTypeSym.IsPredefType(PREDEFTYPE.STRING);
        }

        private static string GetDottedName(AGGSYM agg)
        {
            string name;
            MetaDataHelper.GetFullName(agg.ParentSym, out name);
            // An empty full name for the parent gives just the type's name; a nested type recurses
            // to its outer aggregate, and a top-level type takes the parent's name. Each part is
            // joined with ".": class C in namespace N.M gives "N.M.C", and D nested in it gives
            // "N.M.C.D".
            return string.IsNullOrEmpty(name) ? agg.Name : (agg.IsNested ? GetDottedName(agg.ParentSym as AGGSYM) : name) + "." + agg.Name;
        }

        private static string GetOutputName(OUTFILESYM outfile)
        {
            // An unnamed output takes its first input file's base name plus ".exe", e.g. "prog.cs"
            // gives "prog.exe"; with no input file the outfile's own name is used.
            if (!outfile.IsUnnamed)
            {
                return outfile.Name;
            }
            INFILESYM infile = outfile.FirstInFileSym();
            return infile == null ? outfile.Name : Path.GetFileNameWithoutExtension(infile.Name) + ".exe";
        }

        //------------------------------------------------------------
        // Types
        //------------------------------------------------------------

        private ModuleBuilder ModuleBuilder
        {
            get
            {
                OUTFILESYM outfile = compiler.CurrentOutfileSym;
                // Null when there is no current output file or module builder; DefineType then
                // throws, and EmitAggregateDef's catch reports it.
                return outfile == null || outfile.ModuleBuilderEx == null ? null : outfile.ModuleBuilderEx.ModuleBuilder;
            }
        }

        /// <summary>
        /// Makes the TypeBuilder of agg (nested in its outer type's builder, which is made first
        /// if needed), its generic parameters (a nested type repeats those of its outer types) and
        /// the value__ field of an enum.
        /// </summary>
        internal bool EmitAggregateDef(AGGSYM agg)
        {
            // Runs once per type; a later call only reports success.
            if (agg.TypeBuilder != null)
            {
                return true;
            }
            try
            {
                TypeBuilder builder;
                // A nested type is defined inside its outer type's builder, so the outer one is
                // made first; if that fails, no builder is made here.
                if (agg.IsNested)
                {
                    AGGSYM outer = agg.GetOuterAgg();
                    if (!EmitAggregateDef(outer))
                    {
                        return false;
                    }
                    builder = outer.TypeBuilder.DefineNestedType(MetaDataHelper.GetMetadataName(agg), GetTypeAttributes(agg));
                }
                else
                {
                    string name;
                    MetaDataHelper.GetFullName(agg, out name);
                    builder = ModuleBuilder.DefineType(name, GetTypeAttributes(agg));
                }
                // Stored before the generic parameters and enum field, so a nested type defined
                // while this one is being made already sees its outer builder.
                agg.TypeBuilder = builder;
                if (TypeArray.Size(agg.AllTypeVariables) > 0)
                {
                    // One parameter per entry of AllTypeVariables, in order; the builders are kept
                    // for EmitAggregateBases and for type lookups.
                    agg.GenericParameterTypes = builder.DefineGenericParameters(GetNames(agg.AllTypeVariables));
                }
                // For an enum the parent is set here, ahead of EmitAggregateBases, followed by the
                // value__ field of the underlying type.
                if (agg.IsEnum && agg.UnderlyingTypeSym != null)
                {
                    if (agg.BaseClassSym != null)
                    {
                        builder.SetParent(GetType(agg.BaseClassSym, agg, null)); // value__ is taken as the underlying type once the type is an enum
                    }
                    builder.DefineField("value__", GetType(agg.UnderlyingTypeSym, agg, null),
                        FieldAttributes.Public | FieldAttributes.SpecialName | FieldAttributes.RTSpecialName);
                }
                agg.IsTypeDefEmitted = true;
                return true;
            }
            catch (Exception ex)
            {
                // Any failure is reported against agg and returns false.
                EmitError(agg, ex);
                return false;
            }
        }

        private static TypeAttributes GetTypeAttributes(AGGSYM agg)
        {
            TypeAttributes attrs;
            // Protected, internal protected and private have only nested forms; internal and any
            // other access give NestedAssembly or NotPublic, by nesting.
            switch (agg.Access)
            {
                case ACCESS.PUBLIC: attrs = agg.IsNested ? TypeAttributes.NestedPublic : TypeAttributes.Public; break;
                case ACCESS.PROTECTED: attrs = TypeAttributes.NestedFamily; break;
                case ACCESS.INTERNALPROTECTED: attrs = TypeAttributes.NestedFamORAssem; break;
                case ACCESS.PRIVATE: attrs = TypeAttributes.NestedPrivate; break;
                default: attrs = agg.IsNested ? TypeAttributes.NestedAssembly : TypeAttributes.NotPublic; break;
            }
            switch (agg.AggKind)
            {
                // Interfaces, enums and delegates return early, so they never get BeforeFieldInit.
                case AggKindEnum.Interface:
                    return attrs | TypeAttributes.Interface | TypeAttributes.Abstract;
                case AggKindEnum.Struct:
                    attrs |= TypeAttributes.Sealed | TypeAttributes.SequentialLayout;
                    break;
                case AggKindEnum.Enum:
                case AggKindEnum.Delegate:
                    return attrs | TypeAttributes.Sealed;
                default:
                    // A class takes Abstract and Sealed from its own flags, so a type with both
                    // gets both.
                    if (agg.IsAbstract)
                    {
                        attrs |= TypeAttributes.Abstract;
                    }
                    if (agg.IsSealed)
                    {
                        attrs |= TypeAttributes.Sealed;
                    }
                    break;
            }
            // BeforeFieldInit only when there is no user-written static constructor, e.g. a public
            // class without one gets Public | BeforeFieldInit.
            return agg.HasUserDefinedStaticCtor ? attrs : attrs | TypeAttributes.BeforeFieldInit;
        }

        /// <summary>
        /// Sets the base class, the interfaces and the constraints of the type parameters.
        /// </summary>
        internal void EmitAggregateBases(AGGSYM agg)
        {
            TypeBuilder builder = agg.TypeBuilder;
            // Needs the builder from EmitAggregateDef and runs once; after a failure the flag
            // stays false.
            if (builder == null || agg.IsBasesEmitted)
            {
                return;
            }
            try
            {
                // An interface never gets a parent, even if a base class is known.
                if (!agg.IsInterface && agg.BaseClassSym != null)
                {
                    builder.SetParent(GetType(agg.BaseClassSym, agg, null));
                }
                for (int i = 0; i < TypeArray.Size(agg.AllInterfaces); ++i)
                {
                    builder.AddInterfaceImplementation(GetType(agg.AllInterfaces[i], agg, null));
                }
                // The type parameter builders made in EmitAggregateDef get their constraints here.
                EmitTypeVarBounds(agg.AllTypeVariables, agg.GenericParameterTypes, agg, null);
                agg.IsBasesEmitted = true;
            }
            catch (Exception ex)
            {
                EmitError(agg, ex);
            }
        }

        private void EmitTypeVarBounds(TypeArray typeVars, Type[] builders, AGGSYM agg, METHSYM meth)
        {
            // Stops at the shorter of the two lists; with no builders nothing is done.
            for (int i = 0; i < TypeArray.Size(typeVars) && builders != null && i < builders.Length; ++i)
            {
                TYVARSYM tv = typeVars[i] as TYVARSYM;
                GenericTypeParameterBuilder gp = builders[i] as GenericTypeParameterBuilder;
                // Entries that are not a type variable or a generic parameter builder are skipped.
                if (tv == null || gp == null)
                {
                    continue;
                }
                GenericParameterAttributes attrs = GenericParameterAttributes.None;
                if (tv.HasReferenceConstraint())
                {
                    attrs |= GenericParameterAttributes.ReferenceTypeConstraint;
                }
                // A struct constraint also sets the default constructor flag.
                if (tv.HasValueConstraint())
                {
                    attrs |= GenericParameterAttributes.NotNullableValueTypeConstraint | GenericParameterAttributes.DefaultConstructorConstraint;
                }
                if (tv.HasNewConstraint())
                {
                    attrs |= GenericParameterAttributes.DefaultConstructorConstraint;
                }
                gp.SetGenericParameterAttributes(attrs);
                List<Type> ifaces = new List<Type>();
                for (int j = 0; j < TypeArray.Size(tv.BoundArray); ++j)
                {
                    TYPESYM bound = tv.BoundArray[j];
                    Type type = GetType(bound, agg, meth);
                    // A class type that is not an interface becomes the base constraint;
                    // interfaces and every other bound collect into the interface constraints.
                    if (bound.IsAGGTYPESYM && !bound.IsInterfaceType())
                    {
                        gp.SetBaseTypeConstraint(type);
                    }
                    else
                    {
                        ifaces.Add(type);
                    }
                }
                // This runs after the bounds loop, so for a struct constraint System.ValueType is
                // the last base constraint set, when the predefined type exists.
                if (tv.HasValueConstraint() && compiler.MainSymbolManager.GetOptPredefAgg(PREDEFTYPE.VALUE) != null)
                {
                    gp.SetBaseTypeConstraint(compiler.MainSymbolManager.GetOptPredefAgg(PREDEFTYPE.VALUE).Type);
                }
                // All interface bounds go in one call, in bound order.
                if (ifaces.Count > 0)
                {
                    gp.SetInterfaceConstraints(ifaces.ToArray());
                }
            }
        }

        /// <summary>
        /// Completes the type of agg: its outer type and a base class from source are completed
        /// first, and pending explicit interface implementations are bound. Nothing is done once
        /// errors were reported, since no output is written then.
        /// </summary>
        internal bool CreateAggType(AGGSYM agg)
        {
            // Returns true without work for null, no builder, a type already created or being
            // created, or an aborted output file; recursive calls rely on this, and an imported
            // base type with no builder stops here.
            if (agg == null || agg.TypeBuilder == null || agg.TypeCreated || creating.Contains(agg) || compiler.FAbortOutFile())
            {
                return true;
            }
            // Marked before recursing, so a type reached again through its outer or base chain
            // returns at once.
            creating.Add(agg);
            if (numbered.Add(agg.TypeBuilder.Module))
            {
                // Runs before any type of the module is created.
                ReflectionUtil.NumberMethodsAsWritten(agg.TypeBuilder.Module as ModuleBuilder);
            }
            if (!agg.IsEnum && !agg.IsAttribute) // an attribute class may be used by its outer type, which needs it created first
            {
                CreateAggType(agg.GetOuterAgg());
            }
            // The base class is completed before this type; the results of both recursive calls
            // are ignored.
            CreateAggType(agg.GetBaseAgg());
            Exception excp = null;
            try
            {
                List<MethodImpl> impls;
                // Pending explicit implementations are bound right before CreateType, since a
                // type's overrides must be declared before it is created.
                if (methodImpls.TryGetValue(agg, out impls))
                {
                    foreach (MethodImpl impl in impls)
                    {
                        agg.TypeBuilder.DefineMethodOverride(impl.Body,
                            SymUtil.GetMethodInfo(impl.Slot.Sym as METHSYM, impl.Slot.AggTypeSym, null, agg, null));
                        // The binding type is recorded for EndOutputFile, which looks up the
                        // created method on it.
                        impl.Agg = agg;
                        boundImpls.Add(impl);
                    }
                    // Removed so a later call cannot bind them again.
                    methodImpls.Remove(agg);
                }
                // CreateType returns false with excp set on failure; an exception thrown here or
                // by DefineMethodOverride takes the same path, and both reach EmitError.
                if (agg.CreateType(out excp))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                excp = ex;
            }
            EmitError(agg, excp);
            return false;
        }

        //------------------------------------------------------------
        // Members
        //------------------------------------------------------------

        internal bool EmitMembVarDef(MEMBVARSYM field)
        {
            AGGSYM agg = field.ClassSym;
            // True if the field already has a builder, false if its type has none.
            if (field.FieldBuilder != null || agg.TypeBuilder == null)
            {
                return field.FieldBuilder != null;
            }
            try
            {
                FieldAttributes attrs = GetFieldAccess(field.Access);
                object constValue = null;
                if (field.IsConst)
                {
                    // Decimal has no metadata constant, so a decimal const is written as static
                    // readonly plus DecimalConstant.
                    if (field.TypeSym.IsPredefType(PREDEFTYPE.DECIMAL))
                    {
                        attrs |= FieldAttributes.Static | FieldAttributes.InitOnly;
                    }
                    else
                    {
                        attrs |= FieldAttributes.Static | FieldAttributes.Literal | FieldAttributes.HasDefault;
                        // The value is converted to the primitive underlying type, so an enum
                        // const on byte holding int 5 becomes byte 5 to match the field. A string
                        // is not primitive and stays as it is.
                        constValue = field.ConstVal == null ? null : field.ConstVal.GetObject();
                        Type constType = SymUtil.GetSystemTypeFromSym(field.TypeSym.UnderlyingType(), agg, null);
                        if (constValue is IConvertible && constType != null && constType.IsPrimitive)
                        {
                            constValue = Convert.ChangeType(constValue, constType, System.Globalization.CultureInfo.InvariantCulture);
                        }
                    }
                }
                else
                {
                    if (field.IsStatic)
                    {
                        attrs |= FieldAttributes.Static;
                    }
                    if (field.IsReadOnly)
                    {
                        attrs |= FieldAttributes.InitOnly;
                    }
                }
                // volatile is written as a required IsVolatile modifier on the field type.
                Type[] requiredMods = field.IsVolatile ? new Type[] { typeof(System.Runtime.CompilerServices.IsVolatile) } : null;
                // A fixed buffer field is typed as its generated buffer struct, not as the pointer
                // type.
                TYPESYM fieldType = field.IsFixed && field.FixedAggSym != null ? field.FixedAggSym.GetThisType() : field.TypeSym;
                FieldBuilder builder = agg.TypeBuilder.DefineField(field.Name, GetType(fieldType, agg, null), requiredMods, null, attrs);
                if ((attrs & FieldAttributes.Literal) != 0)
                {
                    builder.SetConstant(constValue);
                }
                else if (field.IsConst && field.ConstVal != null)
                {
                    // decimal.GetBits gives low, mid and high words, then flags holding the scale
                    // in bits 16 to 23 and the sign in bit 31 (a negative int). For 1.5m the bits
                    // are {15, 0, 0, 0x00010000}: scale 1, sign 0, high 0, mid 0, low 15.
                    int[] bits = decimal.GetBits(field.ConstVal.GetDecimal());
                    builder.SetCustomAttribute(new CustomAttributeBuilder(
                        typeof(System.Runtime.CompilerServices.DecimalConstantAttribute).GetConstructor(new Type[] { typeof(byte), typeof(byte), typeof(uint), typeof(uint), typeof(uint) }),
                        new object[] { (byte)((bits[3] >> 16) & 0xFF), (byte)(bits[3] < 0 ? 1 : 0), (uint)bits[2], (uint)bits[1], (uint)bits[0] }));
                }
                // For a fixed buffer, ConstVal holds the element count.
                if (field.IsFixed && field.ConstVal != null)
                {
                    EmitFixedBuffer(field, builder);
                }
                field.FieldBuilder = builder;
                return true;
            }
            catch (Exception ex)
            {
                EmitError(field, ex);
                return false;
            }
        }

        /// <summary>
        /// FixedBuffer(element type, length) on a fixed-size buffer field; its nested struct gets
        /// the size of the buffer, CompilerGenerated and UnsafeValueType.
        /// </summary>
        private void EmitFixedBuffer(MEMBVARSYM field, FieldBuilder builder)
        {
            // The field's type must be a pointer and the buffer struct must already have a
            // builder; otherwise the exception reaches EmitMembVarDef's catch.
            TYPESYM elem = (field.TypeSym as PTRSYM).BaseTypeSym;
            int length = field.ConstVal.GetInt();
            builder.SetCustomAttribute(new CustomAttributeBuilder(typeof(System.Runtime.CompilerServices.FixedBufferAttribute).GetConstructor(new Type[] { typeof(Type), typeof(int) }),
                new object[] { GetType(elem, field.ClassSym, null), length }));
            Type layout = typeof(System.Runtime.InteropServices.StructLayoutAttribute);
            TypeBuilder buffer = field.FixedAggSym.TypeBuilder;
            // Sequential layout with Size set by name to count × FUNCBREC.PrimitiveSize(elem),
            // e.g. fixed int buf[4] gives 4 × the int size.
            buffer.SetCustomAttribute(new CustomAttributeBuilder(layout.GetConstructor(new Type[] { typeof(System.Runtime.InteropServices.LayoutKind) }),
                new object[] { System.Runtime.InteropServices.LayoutKind.Sequential }, new FieldInfo[] { layout.GetField("Size") }, new object[] { length * FUNCBREC.PrimitiveSize(elem) }));
            buffer.SetCustomAttribute(new CustomAttributeBuilder(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute).GetConstructor(Type.EmptyTypes), new object[0]));
            buffer.SetCustomAttribute(new CustomAttributeBuilder(typeof(System.Runtime.CompilerServices.UnsafeValueTypeAttribute).GetConstructor(Type.EmptyTypes), new object[0]));
        }

        private static FieldAttributes GetFieldAccess(ACCESS access)
        {
            switch (access)
            {
                case ACCESS.PUBLIC: return FieldAttributes.Public;
                case ACCESS.PROTECTED: return FieldAttributes.Family;
                case ACCESS.INTERNALPROTECTED: return FieldAttributes.FamORAssem;
                case ACCESS.INTERNAL: return FieldAttributes.Assembly;
                // Private, and any access not listed, give Private.
                default: return FieldAttributes.Private;
            }
        }

        /// <summary>
        /// Makes the MethodBuilder or ConstructorBuilder of meth with its generic parameters and
        /// signature. Metadata virtuality: IsVirtual, IsAbstract or IsMetadataVirtual make the
        /// method virtual; it takes a new slot unless IsOverride; it is final when only
        /// IsMetadataVirtual is set (interface implementations, sealed overrides). An explicit
        /// implementation (no name) or an IFACEIMPLMETHSYM is bound to SlotSymWithType.
        /// </summary>
        internal bool EmitMethodDef(METHSYM meth)
        {
            AGGSYM agg = meth.ClassSym;
            // True if either builder already exists; false if the type has no builder.
            if (meth.MethodBuilder != null || meth.ConstructorBuilder != null || agg.TypeBuilder == null)
            {
                return meth.MethodBuilder != null || meth.ConstructorBuilder != null;
            }
            try
            {
                MethodAttributes attrs = GetMethodAttributes(meth);
                CallingConventions conv = meth.IsVarargs ? CallingConventions.VarArgs : CallingConventions.Standard;
                // A constructor returns early: no generic parameters, extension attribute or
                // implementation entry.
                if (meth.IsCtor)
                {
                    ConstructorBuilder ctor = agg.TypeBuilder.DefineConstructor(attrs, conv, GetParamTypes(meth, agg));
                    if (agg.IsDelegate)
                    {
                        // A delegate's members are runtime-implemented, so they get no IL body.
                        ctor.SetImplementationFlags(MethodImplAttributes.Runtime | MethodImplAttributes.Managed);
                    }
                    meth.ConstructorBuilder = ctor;
                    return true;
                }

                bool isImpl = meth.IsExplicitImplementation || meth.IsInterfaceImpl;
                SymWithType slot = meth.SlotSymWithType;
                // An explicit implementation is named after the interface type and the member
                // joined by ".", e.g. "I.M" when GetTypeName gives "I" for method M.
                string name = meth.IsExplicitImplementation && slot != null && slot.Sym != null
                    ? MetaDataHelper.GetTypeName(slot.AggTypeSym) + "." + slot.Sym.Name : meth.Name;
                // The method is defined without a signature, which is set only after the generic
                // parameters exist, so its types can refer to them.
                MethodBuilder builder = agg.TypeBuilder.DefineMethod(name, attrs, conv);
                if (TypeArray.Size(meth.TypeVariables) > 0)
                {
                    meth.GenericParameterTypes = builder.DefineGenericParameters(GetNames(meth.TypeVariables));
                    EmitTypeVarBounds(meth.TypeVariables, meth.GenericParameterTypes, agg, meth);
                }
                meth.MethodBuilder = builder;
                if ((meth.GetParseTree() as METHODNODE)?.IsExtensionMethod == true)
                {
                    CustomAttributeBuilder ext = new CustomAttributeBuilder(typeof(System.Runtime.CompilerServices.ExtensionAttribute).GetConstructor(Type.EmptyTypes), new object[0]);
                    builder.SetCustomAttribute(ext);
                    // The attribute goes on the method, once on its type and once on the manifest
                    // assembly; hasExtension holds both kinds of key.
                    if (hasExtension.Add(agg))
                    {
                        agg.TypeBuilder.SetCustomAttribute(ext);
                    }
                    OUTFILESYM manifest = compiler.GetManifestOutFile();
                    if (manifest != null && manifest.AssemblyBuilderEx != null && hasExtension.Add(manifest))
                    {
                        manifest.AssemblyBuilderEx.SetCustomAttribute(ext, false);
                    }
                }
                // Return and parameter types are resolved with meth, so method type parameters are
                // in scope; no custom modifiers are written.
                builder.SetSignature(GetType(meth.ReturnTypeSym, agg, meth), null, null, GetParamTypes(meth, agg), null, null);
                if (agg.IsDelegate)
                {
                    builder.SetImplementationFlags(MethodImplAttributes.Runtime | MethodImplAttributes.Managed);
                }
                if (meth.IsInterfaceImpl)
                {
                    // the body calls the inherited method that implements the interface method
                    METHSYM target = meth.AsIFACEIMPLMETHSYM().ImplMethSym;
                    // Climbs from this type to the base that declares the target; that class must
                    // be a base of agg.
                    AGGTYPESYM owner = agg.GetThisType();
                    while (owner.GetAggregate() != target.ClassSym)
                    {
                        owner = owner.GetBaseClass();
                    }
                    ILGenerator il = builder.GetILGenerator();
                    // Runs from 0 through the parameter count, so this comes first, then every
                    // parameter: two parameters give Ldarg 0, 1, 2.
                    for (int i = 0; i <= TypeArray.Size(meth.ParameterTypes); i++)
                    {
                        il.Emit(OpCodes.Ldarg, (short)i);
                    }
                    // Call rather than Callvirt, so the inherited method itself runs, not an
                    // override of it.
                    il.Emit(OpCodes.Call, SymUtil.GetMethodInfo(target, owner, meth.TypeVariables, agg, meth));
                    il.Emit(OpCodes.Ret);
                }
                // Queued until CreateAggType binds it; the slot is copied into a new SymWithType.
                if (isImpl && slot != null && slot.Sym != null)
                {
                    List<MethodImpl> impls;
                    if (!methodImpls.TryGetValue(agg, out impls))
                    {
                        methodImpls.Add(agg, impls = new List<MethodImpl>());
                    }
                    impls.Add(new MethodImpl { Body = builder, Slot = new SymWithType(slot.Sym, slot.AggTypeSym) });
                }
                return true;
            }
            catch (Exception ex)
            {
                EmitError(meth, ex);
                return false;
            }
        }

        private static MethodAttributes GetMethodAttributes(METHSYM meth)
        {
            MethodAttributes attrs;
            switch (meth.Access)
            {
                case ACCESS.PUBLIC: attrs = MethodAttributes.Public; break;
                case ACCESS.PROTECTED: attrs = MethodAttributes.Family; break;
                case ACCESS.INTERNALPROTECTED: attrs = MethodAttributes.FamORAssem; break;
                case ACCESS.INTERNAL: attrs = MethodAttributes.Assembly; break;
                default: attrs = MethodAttributes.Private; break;
            }
            // HideBySig unless the method hides by name.
            if (!meth.HideByName)
            {
                attrs |= MethodAttributes.HideBySig;
            }
            if (meth.IsStatic)
            {
                attrs |= MethodAttributes.Static;
            }
            // Examples: override gives Virtual; virtual gives Virtual | NewSlot; abstract gives
            // Virtual | NewSlot | Abstract; a method that only implements an interface
            // (IsMetadataVirtual) gives Virtual | NewSlot | Final.
            if (meth.IsVirtual || meth.IsAbstract || meth.IsMetadataVirtual)
            {
                attrs |= MethodAttributes.Virtual;
                if (!meth.IsOverride)
                {
                    attrs |= MethodAttributes.NewSlot;
                }
                if (meth.IsAbstract)
                {
                    attrs |= MethodAttributes.Abstract;
                }
                else if (!meth.IsVirtual)
                {
                    attrs |= MethodAttributes.Final;
                }
            }
            // Constructors get both special-name flags; operators and accessors get SpecialName
            // only.
            if (meth.IsCtor)
            {
                attrs |= MethodAttributes.SpecialName | MethodAttributes.RTSpecialName;
            }
            else if (meth.IsOperator || meth.IsAnyAccessor)
            {
                attrs |= MethodAttributes.SpecialName;
            }
            return attrs;
        }

        private Type[] GetParamTypes(METHSYM meth, AGGSYM agg)
        {
            // One type per parameter, in order, resolved with meth for method type parameters.
            Type[] types = new Type[TypeArray.Size(meth.ParameterTypes)];
            for (int i = 0; i < types.Length; ++i)
            {
                types[i] = GetType(meth.ParameterTypes[i], agg, meth);
            }
            return types;
        }

        /// <summary>
        /// Defines (or redefines) parameter index of meth (0 is the return value) on its builder.
        /// </summary>
        internal ParameterBuilder DefineParameter(METHSYM meth, int index, ParameterAttributes attrs, string name)
        {
            if (meth.MethodBuilder != null)
            {
                return meth.MethodBuilder.DefineParameter(index, attrs, name);
            }
            // Null when meth has neither builder.
            return meth.ConstructorBuilder == null ? null : meth.ConstructorBuilder.DefineParameter(index, attrs, name);
        }

        /// <summary>
        /// Defines parameter index (0 for the return value) of a method with its name and flags,
        /// once; with hasDefault it gets its default value: the first item of blob, or null when
        /// etDefault is CLASS. Constructor parameters go through DefineParameter.
        /// </summary>
        internal void EmitParamProp(MethodBuilder methodBuilder, int index, TYPESYM paramType, PARAMINFO info, bool hasDefault, int etDefault, List<object> blob)
        {
            // A builder is made only once, only for a method builder, and for the return value
            // (index 0) only when it has a default.
            if (info.ParameterBuilder == null && methodBuilder != null && (index > 0 || hasDefault))
            {
                ParameterAttributes attrs = info.GetParameterAttributes();
                if (paramType != null && paramType.IsPARAMMODSYM && (paramType as PARAMMODSYM).IsOut)
                {
                    attrs |= ParameterAttributes.Out;
                }
                // The return value is given no name.
                info.ParameterBuilder = methodBuilder.DefineParameter(index, attrs, index == 0 ? null : info.Name);
            }
            if (hasDefault && info.ParameterBuilder != null)
            {
                // A default of code CLASS, or an empty blob, becomes a null constant; without a
                // parameter builder nothing is set.
                info.ParameterBuilder.SetConstant(etDefault == (int)ELEMENT_TYPE.CLASS || blob.Count == 0 ? null : blob[0]);
            }
        }

        /// <summary>
        /// Makes the PropertyBuilder of prop (its accessors are defined first if they are not);
        /// an indexer also gives its type the DefaultMember attribute.
        /// </summary>
        internal bool EmitPropertyDef(PROPSYM prop)
        {
            AGGSYM agg = prop.ClassSym;
            if (prop.PropertyBuilder != null || agg.TypeBuilder == null)
            {
                return prop.PropertyBuilder != null;
            }
            try
            {
                METHSYM accessor = prop.GetMethodSym ?? prop.SetMethodSym;
                // The property is named as an explicit implementation only when its first accessor
                // (get, else set) is one.
                SymWithType slot = accessor != null && accessor.IsExplicitImplementation ? prop.SlotSymWithType : null;
                string name = slot != null && slot.Sym != null
                    ? MetaDataHelper.GetTypeName(slot.AggTypeSym) + "." + (slot.Sym as PROPSYM).GetRealName()
                    : prop.GetRealName();
                // Instance properties carry HasThis.
                PropertyBuilder builder = agg.TypeBuilder.DefineProperty(name, PropertyAttributes.None,
                    prop.IsStatic ? CallingConventions.Standard : CallingConventions.HasThis,
                    GetType(prop.ReturnTypeSym, agg, null), null, null, GetParamTypes(prop, agg), null, null);
                // EmitMethodDef runs once per method, so an accessor already defined only hands
                // back its builder.
                if (prop.GetMethodSym != null && EmitMethodDef(prop.GetMethodSym))
                {
                    builder.SetGetMethod(prop.GetMethodSym.MethodBuilder);
                }
                if (prop.SetMethodSym != null && EmitMethodDef(prop.SetMethodSym))
                {
                    builder.SetSetMethod(prop.SetMethodSym.MethodBuilder);
                }
                prop.PropertyBuilder = builder;
                // Only an indexer that is not an explicit implementation gives its type
                // DefaultMember.
                if (prop.IsIndexer && slot == null && hasDefaultMember.Add(agg))
                {
                    agg.TypeBuilder.SetCustomAttribute(new CustomAttributeBuilder(
                        typeof(DefaultMemberAttribute).GetConstructor(new Type[] { typeof(string) }), new object[] { name }));
                }
                return true;
            }
            catch (Exception ex)
            {
                EmitError(prop, ex);
                return false;
            }
        }

        private Type[] GetParamTypes(PROPSYM prop, AGGSYM agg)
        {
            // Indexer parameters are resolved without a method, so only the type's own type
            // parameters are in scope.
            Type[] types = new Type[TypeArray.Size(prop.ParameterTypes)];
            for (int i = 0; i < types.Length; ++i)
            {
                types[i] = GetType(prop.ParameterTypes[i], agg, null);
            }
            return types;
        }

        /// <summary>
        /// Makes the EventBuilder of evt with its add and remove accessors (defined first if they
        /// are not).
        /// </summary>
        internal bool EmitEventDef(EVENTSYM evt)
        {
            AGGSYM agg = evt.ClassSym;
            if (evt.EventBuilder != null || agg.TypeBuilder == null)
            {
                return evt.EventBuilder != null;
            }
            try
            {
                // An explicit implementation is named like a method, "Type.Name".
                EventWithType slot = evt.IsExpImpl ? evt.SlotEventWithType : null;
                string name = slot != null && slot.Sym != null ? MetaDataHelper.GetTypeName(slot.AggTypeSym) + "." + slot.Sym.Name : evt.Name;
                EventBuilder builder = agg.TypeBuilder.DefineEvent(name, EventAttributes.None, GetType(evt.TypeSym, agg, null));
                // Each accessor is defined if needed and attached only when that succeeds.
                if (evt.AddMethodSym != null && EmitMethodDef(evt.AddMethodSym))
                {
                    builder.SetAddOnMethod(evt.AddMethodSym.MethodBuilder);
                }
                if (evt.RemoveMethodSym != null && EmitMethodDef(evt.RemoveMethodSym))
                {
                    builder.SetRemoveOnMethod(evt.RemoveMethodSym.MethodBuilder);
                }
                evt.EventBuilder = builder;
                return true;
            }
            catch (Exception ex)
            {
                EmitError(evt, ex);
                return false;
            }
        }

        //------------------------------------------------------------
        // Helpers
        //------------------------------------------------------------

        private static string[] GetNames(TypeArray typeVars)
        {
            // typeVars must be non-null; callers check its size first.
            string[] names = new string[typeVars.Count];
            for (int i = 0; i < names.Length; ++i)
            {
                names[i] = typeVars[i].Name;
            }
            return names;
        }

        private Type GetType(TYPESYM type, AGGSYM agg, METHSYM meth)
        {
            Type result = SymUtil.GetSystemTypeFromSym(type, agg, meth);
            if (result == null)
            {
                // A missing type becomes an exception, so the Emit method's catch reports it
                // against the symbol being emitted, with the type's name or "?".
                throw new InvalidOperationException("no runtime type for " + (type == null ? "?" : type.Name));
            }
            return result;
        }

        private void EmitError(SYM sym, Exception ex)
        {
            // A failed CreateType may give no exception; an InvalidOperationException carrying the
            // symbol's name is reported in its place.
            compiler.Error(sym.GetSomeParseTree(), ERRORKIND.ERROR, ex ?? new InvalidOperationException(sym.Name));
        }
    }
}
