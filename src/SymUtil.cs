using System;
using System.Reflection;
using System.Reflection.Emit;

namespace Pelnorex
{
    /// <summary>
    /// Maps type and member symbols to the System.Type and MemberInfo objects that signatures and
    /// IL refer to. Type variables of a type are taken from tvAggSym (the type whose definition is
    /// being emitted; a nested type redeclares the variables of its outer types), and those of a
    /// method from tvMethodSym; when these are null the owner of the variable is used. With
    /// created, source types are taken as created by the runtime instead of as builders.
    /// </summary>
    internal static class SymUtil
    {
        /// <summary>
        /// An imported internal type that the output may not see (no InternalsVisibleTo names it).
        /// </summary>
        internal static bool IsHiddenImport(AGGSYM agg)
        {
            return !agg.IsSource && agg.Access == ACCESS.INTERNAL && !agg.InternalsVisibleTo(UAIDConstants.Primary);
        }

        internal static Type GetSystemTypeFromSym(TYPESYM typeSym, AGGSYM tvAggSym, METHSYM tvMethodSym, bool created = false)
        {
            if (typeSym == null)
            {
                return null;
            }
            switch (typeSym.Kind)
            {
                case SYMKIND.AGGTYPESYM:
                    {
                        AGGTYPESYM ats = typeSym as AGGTYPESYM;
                        AGGSYM agg = ats.GetAggregate();
                        Type type = created ? agg.Type : agg.TypeBuilder ?? agg.Type;
                        if (type == null || ats.AllTypeArguments == null || ats.AllTypeArguments.Count == 0 || ats.AllTypeArguments[0].IsTYVARSYM && ats.AllTypeArguments[0].ParentSym == null)
                        {
                            return type;
                        }
                        Type[] args = GetSystemTypes(ats.AllTypeArguments, tvAggSym, tvMethodSym, created);
                        return args == null ? null : type.MakeGenericType(args);
                    }

                case SYMKIND.ARRAYSYM:
                    {
                        ARRAYSYM arr = typeSym as ARRAYSYM;
                        Type elem = GetSystemTypeFromSym(arr.ElementTypeSym, tvAggSym, tvMethodSym, created);
                        return elem == null ? null : (arr.Rank == 1 ? elem.MakeArrayType() : elem.MakeArrayType(arr.Rank));
                    }

                case SYMKIND.PTRSYM:
                    {
                        Type elem = GetSystemTypeFromSym(typeSym.ParentSym as TYPESYM, tvAggSym, tvMethodSym, created);
                        return elem == null ? null : elem.MakePointerType();
                    }

                case SYMKIND.PARAMMODSYM:
                    {
                        Type elem = GetSystemTypeFromSym(typeSym.ParentSym as TYPESYM, tvAggSym, tvMethodSym, created);
                        return elem == null ? null : elem.MakeByRefType();
                    }

                case SYMKIND.PINNEDSYM:
                case SYMKIND.MODOPTTYPESYM:
                    return GetSystemTypeFromSym(typeSym.ParentSym as TYPESYM, tvAggSym, tvMethodSym, created);

                case SYMKIND.NUBSYM:
                    return GetSystemTypeFromSym((typeSym as NUBSYM).GetAggTypeSym(), tvAggSym, tvMethodSym, created);

                case SYMKIND.TYVARSYM:
                    {
                        TYVARSYM tv = typeSym as TYVARSYM;
                        int hoisted = tv.IsMethodTypeVariable && tvAggSym != null && tvAggSym.IsFabricated && tvAggSym.AllTypeVariables != null ? tvAggSym.AllTypeVariables.List.IndexOf(tv) : -1;
                        if (hoisted >= 0)
                        {
                            return created ? tvAggSym.Type.GetGenericArguments()[hoisted] : tvAggSym.GenericParameterTypes[hoisted];
                        }
                        if (tv.IsMethodTypeVariable)
                        {
                            return tv.GetGenericParameterType(tvMethodSym ?? tv.ParentSym as METHSYM);
                        }
                        AGGSYM owner = tvAggSym ?? tv.ParentSym as AGGSYM;
                        return created && owner != null && owner.Type != null
                            ? owner.Type.GetGenericArguments()[tv.TotalIndex] : tv.GetGenericParameterType(owner);
                    }

                case SYMKIND.VOIDSYM:
                    return typeof(void);

                case SYMKIND.NULLSYM:
                    return typeof(object);

                default:
                    return null;
            }
        }

        internal static Type[] GetSystemTypes(TypeArray types, AGGSYM tvAggSym, METHSYM tvMethodSym, bool created = false)
        {
            if (types == null || types.Count == 0)
            {
                return Type.EmptyTypes;
            }
            Type[] result = new Type[types.Count];
            for (int i = 0; i < types.Count; ++i)
            {
                if ((result[i] = GetSystemTypeFromSym(types[i], tvAggSym, tvMethodSym, created)) == null)
                {
                    return null;
                }
            }
            return result;
        }

        /// <summary>
        /// True when the type is made only of types the runtime has loaded (no builders).
        /// </summary>
        internal static bool IsRuntimeType(Type type)
        {
            return type.GetType() == typeof(object).GetType();
        }

        /// <summary>
        /// The method to call for meth as a member of aggTypeSym, instantiated with methTypeArgs.
        /// </summary>
        internal static MethodInfo GetMethodInfo(METHSYM meth, AGGTYPESYM aggTypeSym, TypeArray methTypeArgs, AGGSYM tvAggSym, METHSYM tvMethodSym)
        {
            MethodInfo info = meth.MethodInfo;
            if (info == null)
            {
                return null;
            }
            Type declType = GetDeclaringType(aggTypeSym, tvAggSym, tvMethodSym);
            if (declType != null)
            {
                info = IsRuntimeType(declType)
                    ? (MethodInfo)MethodBase.GetMethodFromHandle(info.MethodHandle, declType.TypeHandle)
                    : TypeBuilder.GetMethod(declType, info);
            }
            if (methTypeArgs != null && methTypeArgs.Count > 0)
            {
                Type[] args = GetSystemTypes(methTypeArgs, tvAggSym, tvMethodSym);
                info = args == null ? null : info.MakeGenericMethod(args);
            }
            return info;
        }

        internal static ConstructorInfo GetConstructorInfo(METHSYM meth, AGGTYPESYM aggTypeSym, AGGSYM tvAggSym, METHSYM tvMethodSym)
        {
            ConstructorInfo info = meth.ConstructorInfo;
            Type declType = info == null ? null : GetDeclaringType(aggTypeSym, tvAggSym, tvMethodSym);
            if (declType == null)
            {
                return info;
            }
            return IsRuntimeType(declType)
                ? (ConstructorInfo)MethodBase.GetMethodFromHandle(info.MethodHandle, declType.TypeHandle)
                : TypeBuilder.GetConstructor(declType, info);
        }

        internal static FieldInfo GetFieldInfo(MEMBVARSYM field, AGGTYPESYM aggTypeSym, AGGSYM tvAggSym, METHSYM tvMethodSym)
        {
            FieldInfo info = field.FieldInfo;
            Type declType = info == null ? null : GetDeclaringType(aggTypeSym, tvAggSym, tvMethodSym);
            if (declType == null)
            {
                return info;
            }
            if (!IsRuntimeType(declType))
            {
                return TypeBuilder.GetField(declType, info);
            }
            foreach (FieldInfo candidate in declType.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly))
            {
                if (candidate.MetadataToken == info.MetadataToken && candidate.Module == info.Module)
                {
                    return candidate;
                }
            }
            return null;
        }

        /// <summary>
        /// The instantiated type through which a member of a generic type is referred to, or null
        /// when the type is not generic and the member's own info serves.
        /// </summary>
        private static Type GetDeclaringType(AGGTYPESYM aggTypeSym, AGGSYM tvAggSym, METHSYM tvMethodSym)
        {
            if (aggTypeSym == null || aggTypeSym.AllTypeArguments == null || aggTypeSym.AllTypeArguments.Count == 0)
            {
                return null;
            }
            return GetSystemTypeFromSym(aggTypeSym, tvAggSym, tvMethodSym);
        }
    }
}
