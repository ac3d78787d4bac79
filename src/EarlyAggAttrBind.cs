/*
 * Binds, in the early pass, the attributes of an aggregate that the symbol itself must carry:
 * AttributeUsage, Obsolete, CLSCompliant, Conditional, ComImport, CoClass and any security
 * attribute. BindAttr skips all others. VerifyAndEmitPredef writes their effects onto the AGGSYM:
 * valid targets and AllowMultiple, the ComImport flag, and the coclass type and name. Conditional
 * symbol names go into the aggregate's ConditionalSymbolNameList. ValidateAttrs copies the
 * link-demand flag and drops a coclass from an interface that is not ComImport.
 */
using System;
using System.Collections.Generic;

namespace Pelnorex
{
	internal class EarlyAggAttrBind : AttrBind
	{
		protected AGGSYM AggSym;
		/// <summary>
		/// Holds the aggregate's own list object, so names added by AddConditionalName land
		/// directly on the aggregate.
		/// </summary>
		protected List<string> ConditionList;
		public static void Compile(COMPILER compiler, AGGSYM cls)
		{
			EarlyAggAttrBind binder = new EarlyAggAttrBind(compiler, cls);
			binder.ProcessAll(cls, null);
		}
		protected EarlyAggAttrBind(COMPILER compiler, AGGSYM agg) : base(compiler, true)
		{
			AggSym = agg;
			ConditionList = AggSym.ConditionalSymbolNameList;
			Init(agg);
		}
		protected override bool BindAttr(ATTRNODE attr)
		{
			switch (predefinedAttribute)
			{
			case PREDEFATTR.ATTRIBUTEUSAGE:
			case PREDEFATTR.OBSOLETE:
			case PREDEFATTR.CLSCOMPLIANT:
			case PREDEFATTR.CONDITIONAL:
			case PREDEFATTR.COMIMPORT:
			case PREDEFATTR.COCLASS:
				break;
			default:
				if (attributeTypeSym == null || !attributeTypeSym.IsSecurityAttribute())
				{
					return false;
				}
				break;
			}
			return base.BindAttr(attr);
		}
		protected override void VerifyAndEmitPredef(ATTRNODE attrNode)
		{
			switch (predefinedAttribute)
			{
			case PREDEFATTR.COCLASS:
				ProcessCoClass(attrNode);
				return;
			case PREDEFATTR.COMIMPORT:
				AggSym.IsComImport = true;
				return;
			case PREDEFATTR.CONDITIONAL:
				if (!AggSym.IsAttribute)
				{
					compiler.Error(attrNode.NameNode, CSCERRID.ERR_ConditionalOnNonAttributeClass, new ErrArg(attributeTypeSym));
				}
				break;
			case PREDEFATTR.ATTRIBUTEUSAGE:
			{
				BASENODE name = attrNode.NameNode;
				// A nonzero AttributeClass means the targets were already set. For the predefined
				// usage, conditional, obsolete and CLSCompliant types it is cleared and set again.
				// On any other aggregate a second AttributeUsage is reported as a duplicate.
				if (AggSym.AttributeClass != 0)
				{
					if (AggSym.PredefinedTypeID != PREDEFTYPE.ATTRIBUTEUSAGE && AggSym.PredefinedTypeID != PREDEFTYPE.CONDITIONAL && AggSym.PredefinedTypeID != PREDEFTYPE.OBSOLETE && AggSym.PredefinedTypeID != PREDEFTYPE.CLSCOMPLIANT)
					{
						compiler.Error(name, CSCERRID.ERR_DuplicateAttribute, new ErrArgNameNode(name, ErrArgFlagsEnum.None));
						return;
					}
					AggSym.AttributeClass = 0;
				}
				bool hadAllowMultiple = false;
				// Arguments come as a chain of LIST nodes: the first operand is one argument and
				// the second is the rest, and the last argument stands alone. For example (a, b,
				// c) is LIST(a, LIST(b, c)).
				EXPR list = (ctorExpr as EXPRCALL).ArgumentsExpr;
				EXPR arg;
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
					// Once one positional argument has set the targets, a further one is reported
					// and the rest of the attribute is left unprocessed.
					if (AggSym.AttributeClass != 0)
					{
						compiler.Error(attrNode, CSCERRID.ERR_DeprecatedSymbolStr, new ErrArg((ctorExpr as EXPRCALL).MethodWithInst), new ErrArg("Use single argument contsructor instead"));
						return;
					}
					int targets;
					if (GetValue(arg, out targets))
					{
						// -32768 masks bit 15 and above, so only 1 to 32767 is accepted. For
						// example 0 or 0x8000 is reported and the targets fall back to All.
						if (targets == 0 || (targets & -32768) != 0)
						{
							compiler.Error(arg.TreeNode, CSCERRID.ERR_InvalidAttributeArgument, new ErrArgNameNode(attrNode.NameNode, ErrArgFlagsEnum.None));
							AggSym.AttributeClass = AttributeTargets.All;
						}
						else
						{
							AggSym.AttributeClass = (AttributeTargets)targets;
						}
					}
				}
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
					// ValidOn given by name counts as a duplicate when a positional argument
					// already set the targets.
					if (namedArgumentName == GetPredefName(PREDEFNAME.VALIDON))
					{
						if (AggSym.AttributeClass != 0)
						{
							compiler.Error(arg.TreeNode, CSCERRID.ERR_DuplicateNamedAttributeArgument, new ErrArg(namedArgumentName));
						}
						else
						{
							int validOn;
							if (GetValue(namedArgumentValue, out validOn))
							{
								if (validOn == 0 || (validOn & -32768) != 0)
								{
									compiler.Error(arg.TreeNode, CSCERRID.ERR_InvalidNamedArgument, new ErrArg(namedArgumentName));
									AggSym.AttributeClass = AttributeTargets.All;
								}
								else
								{
									AggSym.AttributeClass = (AttributeTargets)validOn;
								}
							}
						}
					}
					else if (namedArgumentName == GetPredefName(PREDEFNAME.ALLOWMULTIPLE))
					{
						bool allowMultiple;
						// hadAllowMultiple lets only the first AllowMultiple take effect; any
						// repeat is reported.
						if (hadAllowMultiple)
						{
							compiler.Error(arg.TreeNode, CSCERRID.ERR_DuplicateNamedAttributeArgument, new ErrArg(namedArgumentName));
						}
						else if (GetValue(namedArgumentValue, out allowMultiple))
						{
							AggSym.IsMultipleAttribute = allowMultiple;
							hadAllowMultiple = true;
						}
					}
					else
					{
						_ = (namedArgumentName == GetPredefName(PREDEFNAME.INHERITED));
					}
				}
				// With no targets given positionally or by name, the attribute may be applied to
				// everything.
				if (AggSym.AttributeClass == 0)
				{
					AggSym.AttributeClass = AttributeTargets.All;
				}
				return;
			}
			}
			// Conditional reaches the base handling after its check, as do Obsolete, CLSCompliant
			// and security attributes; the other three cases return before it.
			base.VerifyAndEmitPredef(attrNode);
		}
		protected override void ValidateAttrs()
		{
			AggSym.HasLinkDemand = hasLinkDemand;
			// A coclass recorded by ProcessCoClass is kept only on an interface marked ComImport.
			// Otherwise a warning is issued and both the underlying type and the coclass name are
			// cleared.
			if (!AggSym.IsComImport && AggSym.IsInterface && AggSym.ComImportCoClass != null)
			{
				compiler.ErrorRef(null, CSCERRID.WRN_CoClassWithoutComImport, new ErrArgRef(AggSym));
				AggSym.UnderlyingTypeSym = null;
				AggSym.ComImportCoClass = null;
			}
		}
		protected override void AddConditionalName(string name)
		{
			compiler.MainSymbolManager.AddToGlobalNameList(name, ConditionList);
		}
		protected void ProcessCoClass(ATTRNODE attr)
		{
			// Only an interface takes a coclass; on any other aggregate the attribute changes
			// nothing.
			if (!AggSym.IsInterface)
			{
				return;
			}
			EXPR list = (ctorExpr as EXPRCALL).ArgumentsExpr;
			while (list != null)
			{
				EXPR arg;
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
				// Only arguments of type Type are read, and the loop stops at the first one whose
				// value cannot be read. A class type whose full metadata name is found becomes the
				// underlying type, and that name becomes ComImportCoClass.
				if (arg.TypeSym.IsPredefType(PREDEFTYPE.TYPE))
				{
					TYPESYM coClassType;
					if (!GetValue(arg, out coClassType))
					{
						break;
					}
					if (coClassType != null && coClassType.IsClassType())
					{
						string fullName;
						if (MetaDataHelper.GetFullName(coClassType.GetAggregate(), out fullName))
						{
							AggSym.UnderlyingTypeSym = coClassType as AGGTYPESYM;
							AggSym.ComImportCoClass = fullName;
						}
					}
				}
			}
		}
	}
}
