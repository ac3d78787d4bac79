using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;

namespace Pelnorex
{
    /// <summary>
    /// Helpers for attributes: the text of a set of targets, and what [Obsolete] says about a symbol.
    /// </summary>
    internal static class AttrUtil
    {
        private static readonly ConditionalWeakTable<SYM, object> obsoleteErrors = new ConditionalWeakTable<SYM, object>();

        /// <summary>
        /// The targets as C# names them, e.g. "class, struct, method".
        /// </summary>
        internal static string BuildAttrTargetString(AttributeTargets targets)
        {
            List<string> names = new List<string>();
            foreach (AttributeTargets target in Enum.GetValues(typeof(AttributeTargets)))
            {
                if (target != AttributeTargets.All && (targets & target) != 0)
                {
                    names.Add(target == AttributeTargets.ReturnValue ? "return" : target == AttributeTargets.GenericParameter ? "type parameter"
                        : target.ToString().ToLowerInvariant());
                }
            }
            return string.Join(", ", names.ToArray());
        }

        /// <summary>
        /// Records [Obsolete(message, isError)] on sym: its deprecatedMessage becomes message ("" for none).
        /// </summary>
        internal static void SetObsolete(SYM sym, string message, bool isError)
        {
            switch (sym.Kind)
            {
                case SYMKIND.AGGSYM: (sym as AGGSYM).deprecatedMessage = message; break;
                case SYMKIND.MEMBVARSYM: (sym as MEMBVARSYM).deprecatedMessage = message; break;
                case SYMKIND.EVENTSYM: (sym as EVENTSYM).deprecatedMessage = message; break;
                case SYMKIND.METHSYM: case SYMKIND.PROPSYM: (sym as METHPROPSYM).deprecatedMessage = message; break;
                default: return;
            }
            if (isError)
            {
                obsoleteErrors.Remove(sym);
                obsoleteErrors.Add(sym, null);
            }
        }

        /// <summary>
        /// What [Obsolete] says about sym ("" without a message), or null when it is not obsolete.
        /// </summary>
        internal static string ObsoleteMessage(SYM sym)
        {
            return sym is METHPROPSYM ? (sym as METHPROPSYM).deprecatedMessage : sym is MEMBVARSYM ? (sym as MEMBVARSYM).deprecatedMessage
                : sym is EVENTSYM ? (sym as EVENTSYM).deprecatedMessage : sym is AGGSYM ? (sym as AGGSYM).deprecatedMessage : null;
        }

        private static readonly ConditionalWeakTable<AGGSYM, List<AGGSYM>> attributeClassesUsed = new ConditionalWeakTable<AGGSYM, List<AGGSYM>>();

        /// <summary>
        /// The source attribute classes whose attributes are put on agg or its members; they are
        /// created before it.
        /// </summary>
        internal static List<AGGSYM> AttributeClassesUsedBy(AGGSYM agg)
        {
            return attributeClassesUsed.GetOrCreateValue(agg);
        }

        private static readonly ConditionalWeakTable<AGGSYM, List<CustomAttributeBuilder>> selfApplied = new ConditionalWeakTable<AGGSYM, List<CustomAttributeBuilder>>();

        /// <summary>
        /// The attributes of an attribute class applied to itself, put on it once it is created
        /// (the runtime cannot create a type that carries its own constructor's attribute).
        /// </summary>
        internal static List<CustomAttributeBuilder> SelfApplied(AGGSYM agg)
        {
            return selfApplied.GetOrCreateValue(agg);
        }

        /// <summary>
        /// Whether a use of the obsolete sym is an error rather than a warning (an imported one says so in its Obsolete attribute).
        /// </summary>
        internal static bool IsObsoleteError(SYM sym)
        {
            object unused;
            if (obsoleteErrors.TryGetValue(sym, out unused))
            {
                return true;
            }
            AGGSYM owner = sym as AGGSYM ?? sym.ParentSym as AGGSYM;
            if (owner == null || owner.IsSource)
            {
                return false;
            }
            MemberInfo info = sym is AGGSYM ? owner.Type : sym is METHSYM ? ((sym as METHSYM).MethodInfo ?? (MemberInfo)(sym as METHSYM).ConstructorInfo)
                : sym is MEMBVARSYM ? (sym as MEMBVARSYM).FieldInfo : sym is PROPSYM ? (sym as PROPSYM).PropertyInfo : (MemberInfo)(sym as EVENTSYM).EventInfo;
            ObsoleteAttribute attr = info == null ? null : Attribute.GetCustomAttribute(info, typeof(ObsoleteAttribute), false) as ObsoleteAttribute;
            return attr != null && attr.IsError;
        }
    }
}
