/*
 * Binds the attributes of one symbol in one of two passes. CompileEarly creates an early binder
 * that lets only Obsolete and CLSCompliant through. It walks the aggregate itself for an AGGSYM,
 * and the attributes node for any other symbol. CompileAndEmit first runs UnknownAttrBind over the
 * containing declaration, then binds every attribute with a non-early binder. Emitting is
 * implemented only for events, whose EventBuilder receives each built attribute.
 */
using Pelnorex;
using System;
using System.Configuration.Assemblies;
using System.Diagnostics.CodeAnalysis;
using System.Reflection.Emit;
using System.Security;
using System.Security.Permissions;
using System.Security.Policy;

namespace Pelnorex
{
	internal class DefaultAttrBind : AttrBind
	{
		public static void CompileEarly(COMPILER compiler, SYM sym)
		{
			BASENODE attributes = null;
			// An aggregate is processed from its symbol, so it needs no attributes node; any other
			// symbol without attributes returns at once.
			if (!sym.IsAGGSYM)
			{
				attributes = sym.GetAttributesNode();
				if (attributes == null)
				{
					return;
				}
			}
			DefaultAttrBind binder = new DefaultAttrBind(compiler, sym, true);
			if (sym.IsAGGSYM)
			{
				binder.ProcessAll(sym as AGGSYM, null);
				return;
			}
			binder.ProcessAll(attributes, null);
		}
		internal static void CompileAndEmit(COMPILER compiler, SYM sym)
		{
			BASENODE attributes = sym.GetAttributesNode();
			if (attributes == null)
			{
				return;
			}
			UnknownAttrBind.Compile(compiler, sym.ContainingDeclaration(), attributes);
			DefaultAttrBind binder = new DefaultAttrBind(compiler, sym, false);
			binder.ProcessAll(attributes, null);
		}
		protected DefaultAttrBind(COMPILER compiler, SYM sym, bool early) : base(compiler, early)
		{
			Init(sym);
		}
		protected override bool BindAttr(ATTRNODE attr)
		{
			// In the early pass only Obsolete and CLSCompliant reach the base binder; in the later
			// pass every attribute does.
			return (!isEarly || predefinedAttribute == PREDEFATTR.OBSOLETE || predefinedAttribute == PREDEFATTR.CLSCOMPLIANT) && base.BindAttr(attr);
		}
		internal override void EmitCustomAttribute(CustomAttributeBuilder caBuilder)
		{
			EVENTSYM eventSym = sym as EVENTSYM;
			if (eventSym != null)
			{
				EventBuilder builder = eventSym.EventBuilder;
				if (caBuilder == null || builder == null)
				{
					return;
				}
				// Exceptions raised by SetCustomAttribute are caught and nothing is reported for
				// them.
				try
				{
					builder.SetCustomAttribute(caBuilder);
				}
				catch (ArgumentException)
				{
				}
				catch (InvalidOperationException)
				{
				}
			}
			else
			{
				throw new NotImplementedException("DefaultAttrBind.EmitCustomAttribute");
			}
		}
	}
}
