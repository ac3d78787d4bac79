/*
 * Binds assembly- and module-level attributes in the early pass. Compile walks the chain of
 * GLOBALATTRSYM sections with one binder, re-initialised per section. It skips sections already
 * marked with errors and marks each section that raised new errors. BindAttr passes CLSCompliant,
 * DefaultCharSet, CompilationRelaxations, RuntimeCompatibility and friend-assembly attributes to
 * normal binding. For hash algorithm, culture, delay sign, key file, key name and version it binds
 * the attribute and stores the constant argument in CAssemblyInitialAttributes.
 * VerifyAndEmitPredef records the effects of the bound attributes on the output file and the
 * compiler.
 */
using Pelnorex;
using System;
using System.Configuration.Assemblies;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Security.Policy;

namespace Pelnorex
{
	internal class EarlyGlobalAttrBind : AttrBind
	{
		public static void Compile(COMPILER compiler, GLOBALATTRSYM globalAttributes)
		{
			if (globalAttributes == null)
			{
				return;
			}
			EarlyGlobalAttrBind attrs = new EarlyGlobalAttrBind(compiler, globalAttributes);
			while (true)
			{
				// The error count before and after processing decides whether the section is
				// flagged; GlobalAttrBind.Compile then skips flagged sections.
				int errorCount = compiler.ErrorCount();
				if (!globalAttributes.HadAttributeError)
				{
					attrs.ProcessAll(globalAttributes.ParseTreeNode, null);
				}
				if (errorCount != compiler.ErrorCount())
				{
					globalAttributes.HadAttributeError = true;
				}
				globalAttributes = globalAttributes.NextAttributeSym;
				if (globalAttributes == null)
				{
					break;
				}
				// The same binder object is re-targeted at the next section rather than a new one
				// being created.
				attrs.Init(globalAttributes);
			}
		}
		protected EarlyGlobalAttrBind(COMPILER compiler, GLOBALATTRSYM globalAttributes) : base(compiler, true)
		{
			Init(globalAttributes);
		}
		protected override bool BindAttr(ATTRNODE attr)
		{
			if (predefinedAttribute == PREDEFATTR.CLSCOMPLIANT || predefinedAttribute == PREDEFATTR.DEFAULTCHARSET || predefinedAttribute == PREDEFATTR.COMPILATIONRELAXATIONS || predefinedAttribute == PREDEFATTR.RUNTIMECOMPATIBILITY || predefinedAttribute == PREDEFATTR.FRIENDASSEMBLY)
			{
				return base.BindAttr(attr);
			}
			CAssemblyInitialAttributes assemblyInitialAttributes = compiler.AssemblyInitialAttributes;
			if (assemblyInitialAttributes != null)
			{
				// NeedToInit maps the attribute's runtime type to the setting it carries; None
				// means the attribute is neither bound nor stored here.
				CAssemblyInitialAttributes.Kind kind = CAssemblyInitialAttributes.NeedToInit(attributeTypeSym.GetAggregate().Type);
				if (kind != CAssemblyInitialAttributes.Kind.None)
				{
					if (!base.BindAttr(attr))
					{
						return false;
					}
					EXPRCALL callExpr = ctorExpr as EXPRCALL;
					// Only a lone constant argument is read. With several arguments ArgumentsExpr
					// is a LIST, the cast yields null, and the attribute is reported with "invalid
					// argument".
					EXPRCONSTANT constExpr = (callExpr != null) ? (callExpr.ArgumentsExpr as EXPRCONSTANT) : null;
					bool succeeded = false;
					Exception exception = null;
					BASENODE errorNode = null;
					switch (kind)
					{
					case CAssemblyInitialAttributes.Kind.HashAlgorithm:
						if (constExpr != null && constExpr.ConstVal != null)
						{
							object value = constExpr.ConstVal.GetObject();
							// The constant must be of the enum type itself; any other type leaves
							// succeeded false and an error follows.
							if (value.GetType() == typeof(AssemblyHashAlgorithm))
							{
								succeeded = assemblyInitialAttributes.SetHashAlgorithm((AssemblyHashAlgorithm)value);
								if (succeeded)
								{
									attr.Emitted = true;
								}
								else
								{
									errorNode = constExpr.TreeNode;
								}
							}
						}
						break;
					case CAssemblyInitialAttributes.Kind.Culture:
						if (constExpr != null && constExpr.ConstVal != null && constExpr.ConstVal.IsString)
						{
							succeeded = assemblyInitialAttributes.SetCulture(constExpr.ConstVal.GetString(), out exception);
							// A culture is rejected for an executable manifest file even when
							// SetCulture accepted it, and the resource message becomes the error
							// text.
							if (succeeded && !string.IsNullOrEmpty(assemblyInitialAttributes.Culture) && compiler.GetManifestOutFile() != null && compiler.GetManifestOutFile().IsExe)
							{
								succeeded = false;
								exception = new Exception(CResources.GetString(ResNo.ALSTR_ExeHasCulture));
							}
							if (succeeded)
							{
								attr.Emitted = true;
							}
							else
							{
								errorNode = constExpr.TreeNode;
							}
						}
						break;
					// Hash algorithm, culture and version set Emitted on success; delay sign, key
					// file and key name never do.
					case CAssemblyInitialAttributes.Kind.DelaySign:
						if (constExpr != null && constExpr.ConstVal != null && constExpr.ConstVal.IsBool)
						{
							succeeded = assemblyInitialAttributes.SetDelaySign(constExpr.ConstVal.GetBool(), out exception);
							if (!succeeded)
							{
								errorNode = constExpr.TreeNode;
							}
						}
						break;
					case CAssemblyInitialAttributes.Kind.KeyFile:
						if (constExpr != null && constExpr.ConstVal != null && constExpr.ConstVal.IsString)
						{
							// A bad key file does not fail the attribute here: the exception is
							// kept in KeyFileError and no error is reported at this point.
							succeeded = true;
							if (!assemblyInitialAttributes.SetKeyFile(constExpr.ConstVal.GetString(), out exception))
							{
								assemblyInitialAttributes.KeyFileError = exception;
							}
						}
						break;
					case CAssemblyInitialAttributes.Kind.KeyName:
						if (constExpr != null && constExpr.ConstVal != null && constExpr.ConstVal.IsString)
						{
							succeeded = assemblyInitialAttributes.SetKeyName(constExpr.ConstVal.GetString(), out exception);
							if (!succeeded)
							{
								errorNode = constExpr.TreeNode;
							}
						}
						break;
					case CAssemblyInitialAttributes.Kind.Version:
						if (constExpr != null && constExpr.ConstVal != null && constExpr.ConstVal.IsString)
						{
							succeeded = assemblyInitialAttributes.SetVersion(constExpr.ConstVal.GetString(), out exception);
							if (succeeded)
							{
								attr.Emitted = true;
							}
							else
							{
								errorNode = constExpr.TreeNode;
							}
						}
						break;
					}
					// The error points at the constant when one was found and otherwise at the
					// whole attribute. The text is the exception message, or "invalid argument"
					// when no exception came back.
					if (!succeeded)
					{
						compiler.Error(errorNode ?? attr, CSCERRID.ERR_CustomAttributeError, new ErrArg(attributeTypeSym), new ErrArg(exception != null ? exception.Message : "invalid argument"));
					}
				}
			}
			// Attributes handled through CAssemblyInitialAttributes, and any others not listed
			// above, are never bound further here, so false is returned even after success.
			return false;
		}
		protected override void VerifyAndEmitPredef(ATTRNODE attrNode)
		{
			OUTFILESYM outFileSym;
			EXPR list;
			EXPR arg;
			switch (predefinedAttribute)
			{
			case PREDEFATTR.DEFAULTCHARSET:
				// The char set is stored on the output file of the source file that holds the
				// attribute, from its first positional argument only.
				outFileSym = sym.GetInputFile().GetOutFileSym();
				list = (ctorExpr as EXPRCALL).ArgumentsExpr;
				if (list != null)
				{
					arg = (list.Kind == EXPRKIND.LIST) ? list.AsBIN.Operand1 : list;
					int value;
					GetValue(arg, out value);
					// Values 0 to 4 are accepted; an out-of-range value is reported and the default
					// is stored instead.
					if (value < 0 || value > 4)
					{
						compiler.Error(arg.TreeNode, CSCERRID.ERR_InvalidDefaultCharSetValue);
						outFileSym.DefaultCharSet = default(CharSet);
					}
					else
						outFileSym.DefaultCharSet = (CharSet)value;
				}
				break;
			case PREDEFATTR.COMPILATIONRELAXATIONS:
				// Only an assembly-targeted CompilationRelaxations calls SuppressRelaxations; a
				// module-targeted one has no effect here.
				if (attrTarget == ATTRTARGET.ASSEMBLY)
				{
					compiler.SuppressRelaxations();
				}
				break;
			case PREDEFATTR.RUNTIMECOMPATIBILITY:
				if (attrTarget == ATTRTARGET.ASSEMBLY)
				{
					compiler.SuppressRuntimeCompatibility();
					list = namedArgumentsExpr;
					while (list != null)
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
						string namedArgumentName = GetNamedArgumentName(arg);
						EXPR namedArgumentValue = GetNamedArgumentValue(arg);
						bool wrapNonExceptionThrows;
						// Only an explicit WrapNonExceptionThrows = false calls
						// SuppressWrapNonExceptionThrows; true or other named arguments change
						// nothing.
						if (namedArgumentName == GetPredefName(PREDEFNAME.WRAPNONEXCEPTIONTHROWS) && GetValue(namedArgumentValue, out wrapNonExceptionThrows) && !wrapNonExceptionThrows)
						{
							compiler.SuppressWrapNonExceptionThrows();
						}
					}
				}
				break;
			case PREDEFATTR.FRIENDASSEMBLY:
				compiler.IsFriendDeclared = true;
				break;
			case PREDEFATTR.KEYFILE:
			case PREDEFATTR.KEYNAME:
			case PREDEFATTR.DELAYSIGN:
				// The signing flag goes on the manifest output file when there is one, otherwise
				// on the output file of the attribute's source file.
				if (compiler.GetManifestOutFile() != null)
				{
					compiler.GetManifestOutFile().HasSigningAttribute = true;
				}
				else
				{
					outFileSym = sym.GetInputFile().GetOutFileSym();
					outFileSym.HasSigningAttribute = true;
				}
				break;
			}
			base.VerifyAndEmitPredef(attrNode);
		}
	}
}
