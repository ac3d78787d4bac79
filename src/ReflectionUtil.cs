using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;

namespace Pelnorex
{
    internal static class ReflectionUtil
    {
        /// <summary>
        /// Null arrays stand for no arguments; an argument the runtime rejects gives null.
        /// </summary>
        internal static CustomAttributeBuilder CreateCustomAttributeBuilder(
            ConstructorInfo ctor,
            object[] posArgs,
            PropertyInfo[] namedProperties,
            object[] propertyValues,
            FieldInfo[] namedFields,
            object[] fieldValues)
        {
            if (ctor == null)
            {
                return null;
            }
            try
            {
                return new CustomAttributeBuilder(
                    ctor,
                    posArgs ?? new object[0],
                    namedProperties ?? new PropertyInfo[0],
                    propertyValues ?? new object[0],
                    namedFields ?? new FieldInfo[0],
                    fieldValues ?? new object[0]);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        private static T Get<T>(object obj, string name)
        {
            FieldInfo field = obj.GetType().GetField(name, Private);
            return field == null ? default(T) : (T)field.GetValue(obj);
        }

        private static void Collect(TypeBuilder type, List<TypeBuilder> types)
        {
            types.Add(type);
            Array.ForEach(Get<TypeBuilder[]>(type, "subtypes") ?? new TypeBuilder[0], sub => Collect(sub, types));
        }

        /// <summary>
        /// The types of module (none for null) in the order they are written, and the number the
        /// first method of the first is written with.
        /// </summary>
        private static List<TypeBuilder> TypesAsWritten(ModuleBuilder module, out int firstMethod)
        {
            List<TypeBuilder> types = new List<TypeBuilder>();
            TypeBuilder[] top = module == null ? null : Get<TypeBuilder[]>(module, "types");
            for (int i = 0; top != null && i < Get<int>(module, "num_types"); i++)
            {
                Collect(top[i], types);
            }
            types.Sort((a, b) => Get<int>(a, "table_idx").CompareTo(Get<int>(b, "table_idx")));
            firstMethod = 1 + (module == null ? 0 : (Get<MethodBuilder[]>(module, "global_methods") ?? new MethodBuilder[0]).Length);
            return types;
        }

        /// <summary>
        /// The runtime numbers methods as they are defined but writes them type by type (ctors
        /// first), while a method implementation is written with the first number of its created
        /// declaration. When a method was added late (an anonymous method), the created method
        /// whose first number is the written number of decl stands in for it; null when decl is
        /// not a method of a non-generic type of this module.
        /// </summary>
        internal static MethodInfo MethodWrittenAs(MethodBuilder decl)
        {
            ModuleBuilder module = decl == null || decl.DeclaringType.IsGenericType ? null : decl.Module as ModuleBuilder;
            int index, token = 0;
            List<TypeBuilder> types = TypesAsWritten(module, out index);
            foreach (TypeBuilder type in types)
            {
                index += (Get<ConstructorBuilder[]>(type, "ctors") ?? new ConstructorBuilder[0]).Length;
                MethodBuilder[] methods = Get<MethodBuilder[]>(type, "methods");
                for (int i = 0; methods != null && i < Get<int>(type, "num_methods"); i++, index++)
                {
                    token = methods[i] == decl ? 0x06000000 | index : token;
                }
            }
            foreach (TypeBuilder type in token == 0 ? new List<TypeBuilder>() : types)
            {
                foreach (MethodInfo method in type.IsCreated() ? type.CreateType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly) : new MethodInfo[0])
                {
                    if (method.MetadataToken == token)
                    {
                        return method;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gives every ctor and method of module its written number before any type is created,
        /// so that a created method keeps the number it is written with; otherwise a method
        /// implementation can name a constructor, which no created method stands in for.
        /// </summary>
        internal static void NumberMethodsAsWritten(ModuleBuilder module)
        {
            int index;
            List<TypeBuilder> types = TypesAsWritten(module, out index);
            FieldInfo ctorIndex = typeof(ConstructorBuilder).GetField("table_idx", Private), methIndex = typeof(MethodBuilder).GetField("table_idx", Private);
            foreach (TypeBuilder type in types)
            {
                Array.ForEach(Get<ConstructorBuilder[]>(type, "ctors") ?? new ConstructorBuilder[0], ctor => ctorIndex.SetValue(ctor, index++));
                MethodBuilder[] methods = Get<MethodBuilder[]>(type, "methods");
                for (int i = 0; methods != null && methIndex != null && i < Get<int>(type, "num_methods"); i++)
                {
                    methIndex.SetValue(methods[i], index++);
                }
            }
        }
    }
}
