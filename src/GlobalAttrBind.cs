/*
 * Binds assembly- and module-level attributes in the later pass and emits them onto the module or
 * assembly builder. Compile is called either with a permissionSets dictionary, binding only
 * security attributes, or without one, binding everything else. It walks the GLOBALATTRSYM chain
 * with one binder whose customAttributeList carries over between sections. A second binder then
 * adds attributes the compiler synthesises: security attributes for unsafe code, and, for an
 * assembly without permission sets, Debuggable, CompilationRelaxations and RuntimeCompatibility.
 * VerifyAndEmitPredef warns when attributes do what signing options could, registers type
 * forwarders and checks friend assembly names.
 */
using Pelnorex;
using System;
using System.Collections.Generic;
using System.Configuration.Assemblies;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Reflection.Emit;
using System.Security;
using System.Security.Permissions;
using System.Security.Policy;

namespace Pelnorex
{
	internal class GlobalAttrBind : AttrBind
	{
		protected GLOBALATTRSYM globalAttributeSym;
		protected bool isModule;
		/// <summary>
		/// Set when a Debuggable attribute is verified; Compile reads it so that no synthetic
		/// Debuggable is added on top.
		/// </summary>
		internal bool HadDebuggable;
		internal static void Compile(COMPILER compiler, PARENTSYM contextSym, GLOBALATTRSYM globalAttrSym, bool isModule, Dictionary<SecurityAction, PermissionSet> permissionSets)
		{
			GlobalAttrBind binder = null;
			bool hadDebuggable = false;
			if (globalAttrSym != null)
			{
				binder = new GlobalAttrBind(compiler, globalAttrSym, isModule);
				while (true)
				{
					int errorCount = compiler.ErrorCount();
					if (!globalAttrSym.HadAttributeError)
					{
						// A section without a parse tree names an attribute by string together
						// with positional values. It is built from the core library's assembly,
						// except under NoStdLib.
						if (globalAttrSym.ParseTreeNode != null)
						{
							binder.ProcessAll(globalAttrSym.ParseTreeNode, permissionSets);
						}
						else if (!string.IsNullOrEmpty(globalAttrSym.AttributeName) && !compiler.OptionManager.NoStdLib)
						{
							binder.ProcessAssemblyAttribute(globalAttrSym.AttributeName, globalAttrSym.PositionalArguments);
						}
					}
					if (errorCount != compiler.ErrorCount())
					{
						globalAttrSym.HadAttributeError = true;
					}
					globalAttrSym = globalAttrSym.NextAttributeSym;
					if (globalAttrSym == null)
					{
						break;
					}
					List<AGGTYPESYM> seen = binder.customAttributeList;
					binder.Init(globalAttrSym);
					binder.customAttributeList = seen; // duplicates are looked for over all the sections
				}
				hadDebuggable = binder.HadDebuggable;
			}
			// The second binder has no section; it targets the assembly or module with the context
			// symbol and is used only for synthesised attributes.
			binder = new GlobalAttrBind(compiler, isModule, contextSym);
			binder.permissionSets = permissionSets;
			if (compiler.OptionManager.Unsafe)
			{
				// A module gets only the unverifiable-code attribute. An assembly, in the
				// permission-set pass, gets a SecurityPermission attribute with skip-verification
				// arguments instead, and only once all three predefined types exist.
				if (isModule)
				{
					if (compiler.GetOptPredefType(PREDEFTYPE.UNVERIFCODEATTRIBUTE, false) != null)
					{
						binder.ProcessSynthAttr(compiler.GetOptPredefType(PREDEFTYPE.UNVERIFCODEATTRIBUTE, true), compiler.FuncBRec.BindSimplePredefinedAttribute(PREDEFTYPE.UNVERIFCODEATTRIBUTE), null);
					}
				}
				else if (permissionSets != null && compiler.GetOptPredefType(PREDEFTYPE.UNVERIFCODEATTRIBUTE, false) != null && compiler.GetOptPredefType(PREDEFTYPE.SECURITYPERMATTRIBUTE, false) != null && compiler.GetOptPredefType(PREDEFTYPE.SECURITYACTION, false) != null)
				{
					binder.ProcessSynthAttr(compiler.GetOptPredefType(PREDEFTYPE.SECURITYPERMATTRIBUTE, true), compiler.FuncBRec.BindSimplePredefinedAttribute(PREDEFTYPE.SECURITYPERMATTRIBUTE, compiler.FuncBRec.BindSkipVerifyArgs()), compiler.FuncBRec.BindSkipVerifyNamedArgs());
				}
			}
			// A caller that collects permission sets gets only those; the other attributes are added in the other call.
			if (!isModule && permissionSets == null)
			{
				// The synthetic Debuggable needs no Debuggable in any section and an assembly
				// being built. BindDebuggableArgs may return null, and then none is added.
				if (!hadDebuggable && compiler.BuildAssembly)
				{
					EXPR debuggableArgs = compiler.FuncBRec.BindDebuggableArgs();
					if (debuggableArgs != null)
					{
						binder.ProcessSynthAttr(compiler.GetOptPredefType(PREDEFTYPE.DEBUGGABLEATTRIBUTE, true), compiler.FuncBRec.BindSimplePredefinedAttribute(PREDEFTYPE.DEBUGGABLEATTRIBUTE, debuggableArgs), null);
					}
				}
				// CompilationRelaxations is added only when EmitRelaxations allows it and the type
				// exists; RuntimeCompatibility depends only on EmitRuntimeCompatibility.
				if (compiler.EmitRelaxations() && compiler.GetOptPredefType(PREDEFTYPE.COMPILATIONRELAXATIONS, false) != null)
				{
					binder.ProcessSynthAttr(compiler.GetOptPredefType(PREDEFTYPE.COMPILATIONRELAXATIONS, true), compiler.FuncBRec.BindSimplePredefinedAttribute(PREDEFTYPE.COMPILATIONRELAXATIONS, compiler.FuncBRec.BindCompilationRelaxationsAttributeArgs()), null);
				}
				if (compiler.EmitRuntimeCompatibility())
				{
					binder.ProcessSynthAttr(compiler.GetOptPredefType(PREDEFTYPE.RUNTIMECOMPATIBILITY, true), compiler.FuncBRec.BindSimplePredefinedAttribute(PREDEFTYPE.RUNTIMECOMPATIBILITY, null), compiler.FuncBRec.BindRuntimeCompatibilityAttributeNamedArgs());
				}
			}
		}
		protected GlobalAttrBind(COMPILER compiler, GLOBALATTRSYM globalAttributes, bool isModule) : base(compiler, false)
		{
			globalAttributeSym = globalAttributes;
			this.isModule = isModule;
			HadDebuggable = false;
			Init(globalAttributeSym);
		}
		protected GlobalAttrBind(COMPILER compiler, bool isModule, PARENTSYM context) : base(compiler, false)
		{
			globalAttributeSym = null;
			HadDebuggable = false;
			this.isModule = isModule;
			Init(this.isModule ? AttributeTargets.Module : AttributeTargets.Assembly, context);
		}
		// The pass before the assembly is defined gathers only the permission sets; the later one binds the rest.
		protected override bool BindAttr(ATTRNODE attr)
		{
			// For example, with permission sets a security attribute binds and Debuggable is
			// skipped; without them the reverse holds.
			return (permissionSets != null) == attributeTypeSym.IsSecurityAttribute() && base.BindAttr(attr);
		}
		protected override void VerifyAndEmitPredef(ATTRNODE attrNode)
		{
			BASENODE nameNode = attrNode.NameNode;
			string optionName = null;
			EXPR list;
			EXPR arg;
			switch (predefinedAttribute)
			{
			// Signing attributes only choose the option name here; the warning is decided after
			// the switch.
			case PREDEFATTR.KEYFILE:
				optionName = "keyfile";
				break;
			case PREDEFATTR.KEYNAME:
				optionName = "keycontainer";
				break;
			case PREDEFATTR.DELAYSIGN:
				optionName = "delaysign";
				break;
			case PREDEFATTR.DEBUGGABLE:
				HadDebuggable = true;
				break;
			case PREDEFATTR.TYPEFORWARDER:
			{
				// A forwarder is an exported type entry of the assembly, not a custom attribute.
				TYPESYM type;
				// The typeof argument must be an aggregate type; a missing, unreadable or
				// non-aggregate value is reported as invalid.
				AGGTYPESYM fwd = GetValue(FirstArg(), out type) ? type as AGGTYPESYM : null;
				CAssemblyBuilderEx asm = sym.GetInputFile().GetOutFileSym().AssemblyBuilderEx;
				Type fwdType = fwd == null ? null : SymUtil.GetSystemTypeFromSym(fwd, null, null);
				// The checks run in order and the first failure is reported: no type, a type
				// defined in this compilation, a nested type, or a constructed generic (an open
				// definition passes). Otherwise the type is added to the builder's forwarders
				// unless it is already there.
				if (fwd == null)
					compiler.Error(nameNode, CSCERRID.ERR_InvalidFwdType);
				else if (fwd.GetAggregate().IsSource)
					compiler.Error(nameNode, CSCERRID.ERR_ForwardedTypeInThisAssembly, new ErrArg(fwd));
				else if (fwd.GetAggregate().IsNested)
					compiler.Error(nameNode, CSCERRID.ERR_ForwardedTypeIsNested, new ErrArg(fwd), new ErrArg(fwd.GetAggregate().GetOuterAgg()));
				else if (fwdType.IsGenericType && !fwdType.IsGenericTypeDefinition)
					compiler.Error(nameNode, CSCERRID.ERR_FwdedGeneric, new ErrArg(fwd));
				else if (asm != null && !asm.TypeForwarders.Contains(fwdType))
					asm.TypeForwarders.Add(fwdType);
				// Returning here skips the base handling, so no custom attribute is emitted for a
				// forwarder.
				return;
			}
			case PREDEFATTR.FRIENDASSEMBLY:
			{
				string friendName = null;
				list = (ctorExpr as EXPRCALL).ArgumentsExpr;
				if (list != null)
				{
					arg = (list.Kind == EXPRKIND.LIST) ? list.AsBIN.Operand1 : list;
					GetValue(arg, out friendName);
					// A friend name that fails the importer's check returns here and skips the
					// base handling.
					if (!compiler.Importer.CheckFriendAssemblyName(arg.TreeNode, friendName, sym.GetInputFile().GetOutFileSym()))
					{
						return;
					}
				}
				break;
			}
			}
			if (optionName != null)
			{
				// warn stays true unless a bool argument is false or unreadable, or a string
				// argument is null, empty or unreadable. For example AssemblyKeyFile("") or
				// AssemblyDelaySign(false) gives no warning, while AssemblyKeyFile("k.snk") does.
				bool warn = true;
				list = (ctorExpr as EXPRCALL).ArgumentsExpr;
				while (list != null && warn)
				{
					if (list.Kind == EXPRKIND.LIST)
					{
						arg = list.AsBIN.Operand1;
						list = list.AsBIN.Operand2;
					}
					else
					{
						arg = list;
						list = null;
					}
					if (arg.TypeSym.IsPredefType(PREDEFTYPE.BOOL))
					{
						bool boolValue;
						if (!GetValue(arg, out boolValue) || !boolValue)
						{
							warn = false;
						}
					}
					else if (arg.TypeSym.IsPredefType(PREDEFTYPE.STRING))
					{
						string stringValue;
						if (!GetValue(arg, out stringValue) || string.IsNullOrEmpty(stringValue))
						{
							warn = false;
						}
					}
				}
				if (warn)
				{
					compiler.Error(nameNode, CSCERRID.WRN_UseSwitchInsteadOfAttribute, new ErrArg(optionName), new ErrArgNameNode(nameNode, ErrArgFlagsEnum.None));
				}
			}
			// Attributes already applied in the early pass, such as culture or version, are only
			// checked, not emitted a second time.
			base.VerifyAndEmitPredef(attrNode);
		}
		internal override void EmitCustomAttribute(CustomAttributeBuilder caBuilder)
		{
			if (caBuilder == null)
			{
				return;
			}
			OUTFILESYM outFileSym;
			// Inside a namespace declaration the output file is found through its input file;
			// otherwise the context must itself be the output file, or nothing is emitted.
			if (contextSym != null && contextSym.Kind == SYMKIND.NSDECLSYM)
			{
				outFileSym = contextSym.GetInputFile().GetOutFileSym();
			}
			else
			{
				outFileSym = contextSym as OUTFILESYM;
			}
			// A module attribute goes to the module builder and an assembly attribute to the
			// assembly builder; a missing builder means nothing is emitted.
			if (isModule && outFileSym != null && outFileSym.ModuleBuilderEx != null)
			{
				outFileSym.ModuleBuilderEx.ModuleBuilder.SetCustomAttribute(caBuilder);
			}
			else if (!isModule && outFileSym != null && outFileSym.AssemblyBuilderEx != null)
			{
				outFileSym.AssemblyBuilderEx.SetCustomAttribute(caBuilder, attributeTypeSym.GetAggregate().IsSource);
			}
		}
		internal void ProcessAssemblyAttribute(string attrName, object[] posArgs)
		{
			// The attribute type is looked up by name in the core library's assembly; an unknown
			// name emits nothing.
			Type attrType = compiler.MainSymbolManager.MsCorLibSym.AssemblyEx.GetType(attrName);
			if (attrType == null)
			{
				return;
			}
			// The constructor is matched on each positional value's runtime type; for example
			// posArgs { "x", 1 } looks for a (String, Int32) constructor.
			Type[] argTypes = Type.EmptyTypes;
			if (posArgs.Length != 0)
			{
				argTypes = new Type[posArgs.Length];
				for (int i = 0; i < posArgs.Length; i++)
				{
					argTypes[i] = posArgs[i].GetType();
				}
			}
			ConstructorInfo ctor = null;
			try
			{
				ctor = attrType.GetConstructor(argTypes);
			}
			catch (ArgumentException ex)
			{
				compiler.Controller.ReportError(ERRORKIND.ERROR, ex);
				return;
			}
			CustomAttributeBuilder builder = ReflectionUtil.CreateCustomAttributeBuilder(ctor, posArgs, null, null, null, null);
			// Only a builder that CreateCustomAttributeBuilder actually returned is emitted.
			if (builder != null)
			{
				EmitCustomAttribute(builder);
			}
		}
	}
}
