using System;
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
    }
}
