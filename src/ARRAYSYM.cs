using System;
using System.Reflection;
namespace Pelnorex
{
    internal class ARRAYSYM : TYPESYM
    {
        internal int Rank;
        internal MethodInfo ArrayConstructorMethodInfo;
        internal TYPESYM ElementTypeSym
        {
            get { return ParentSym as TYPESYM; }
        }

        /// <summary>
        /// Follows element types through nested arrays to the first element type that is not an
        /// array.
        /// </summary>
        internal TYPESYM GetMostBaseType()
        {
            TYPESYM type = ParentSym as TYPESYM;
            while (type.IsARRAYSYM)
            {
                type = type.ParentSym as TYPESYM;
            }
            return type;
        }

        /// <summary>
        /// Null when the element type has no runtime type or the rank is zero. Rank 1 gives a
        /// vector type; higher ranks give a multi-dimensional type.
        /// </summary>
        internal Type MakeSystemType()
        {
            Type type = null;
            if (ElementTypeSym != null
                    && ((type = ElementTypeSym.Type) != null)
                    && Rank != 0)
            {
                try
                {
                    if (Rank == 1)
                    {
                        return type.MakeArrayType();
                    }
                    else if (Rank > 1)
                    {
                        return type.MakeArrayType(Rank);
                    }
                }
                catch (IndexOutOfRangeException)
                {
                    // Might be passed a ByRef type
                }
            }
            return null;
        }

        // The following pseudo-methods are used to Emit code for array construction, Get, Set, LoadAddress.
        // There are 2 pseudo-method defintions per array tem (one for the constructor and on for the other three, 
        // that have the following signatures where ^ is the element type, & is ByRef and [] is an array indicator:
        //
        //      Constructor(int, [int,...])                 => ARRAYMETHOD.Array
        //      ^ Get([int, ...])                           => ARRAYMETHOD.Get
        //      void Set([int, ...], ^)                     => ARRAYMETHOD.Set
        //      ^& LoadAddress([int, ...])                  => ARRAYMETHOD.SetAddress

        uint[] tokenEmitPseudoMethods = new uint[(int)ARRAYMETHOD.ARRAY_MAX];

        /// <summary>
        /// One slot per ARRAYMETHOD value, sized by ARRAY_MAX.
        /// </summary>
        internal MethodInfo[] ArrayPseudoMethods = new MethodInfo[(int)ARRAYMETHOD.ARRAY_MAX];
    }
}
