/*
 * Describes a property symbol with its accessor methods, an optional backing field, and its
 * reflection objects. Indexers are properties flagged by IsOperator and take their real name from
 * INDEXERSYM. A related event is found by a name lookup on the containing aggregate. Attributes
 * are applied only through the property builder.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;

namespace Pelnorex
{
    internal class PROPSYM : METHPROPSYM
    {
        private PropertyInfo propertyInfo;
        private PropertyBuilder propertyBuilder;
        internal bool IsEvent;
        internal bool HadAttributeError; //Don't try to set the attribute
        internal METHSYM GetMethodSym;
        internal METHSYM SetMethodSym;
        internal MEMBVARSYM BackFieldSym;

        internal PropertyInfo PropertyInfo
        {
            get { return propertyInfo; }
            // Setting an info drops the builder, while setting a builder fills both fields,
            // matching the pairing in METHSYM.
            set
            {
                propertyInfo = value;
                propertyBuilder = null;
            }
        }
        internal PropertyBuilder PropertyBuilder
        {
            get { return propertyBuilder; }
            set
            {
                propertyBuilder = value;
                propertyInfo = value;
            }
        }

        /// <summary>
        /// Whether a property is an indexer rests entirely on the IsOperator flag inherited from
        /// METHPROPSYM.
        /// </summary>
        internal bool IsIndexer => IsOperator;
        internal INDEXERSYM AsINDEXERSYM => this as INDEXERSYM;
        internal string GetRealName()
        {
            // Indexers answer with RealName, so IsOperator must only be set on INDEXERSYM
            // instances; other properties answer with Name.
            return IsIndexer ? AsINDEXERSYM.RealName : Name;
        }
        internal void CopyInto(PROPSYM propDst, AGGTYPESYM typeSrc, COMPILER compiler)
        {
            base.CopyInto(propDst, typeSrc, compiler);
        }
        internal EVENTSYM GetEvent(BSYMMGR symmgr)
        {
            EVENTSYM eventSym = null;
            SYM member = symmgr.LookupAggMember(Name, ClassSym, SYMBMASK.EVENTSYM);
            if (member != null)
                eventSym = member as EVENTSYM;

            // The event found by name counts only if its EventImplementSym is this property;
            // otherwise the result is null.
            if (eventSym != null && eventSym.EventImplementSym == this)
                return eventSym;

            return null;
        }

        internal BASENODE GetAttributesNode()
        {
            BASENODE parseTree = GetParseTree();

            if (parseTree == null)          // from metadata
                return null;

            PROPERTYNODE anyProperty = parseTree.AsANYPROPERTY;
            if (anyProperty == null)
                return null;

            return anyProperty.AttributesNode;
        }

        internal bool SetCustomAttribute(CustomAttributeBuilder caBuilder, out Exception excp)
        {
            excp = null;
            // Unlike in METHSYM, a null argument and a missing property builder both return false
            // with excp left null.
            if (propertyBuilder != null && caBuilder != null)
            {
                try
                {
                    propertyBuilder.SetCustomAttribute(caBuilder);
                    return true;
                }
                catch (System.ArgumentException aex)
                {
                    excp = aex;
                }
                catch (System.InvalidOperationException ivex)
                {
                    excp = ivex;
                }
            }
            return false;
        }
    }
}
