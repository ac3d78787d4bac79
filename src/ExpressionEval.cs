/*
 * Holds shared reflection handles for the built-in types, the assembly that defines object, and
 * the open generic Nullable type, which is looked up on first request and cached. Also issues
 * sequential integer IDs from one static counter.
 */
using System;
using System.Reflection;

namespace Pelnorex
{
    internal static class SystemType
    {
        /// <summary>
        /// Cached Type objects, so callers can compare types by reference without repeating typeof.
        /// </summary>
        internal static readonly Type VoidType    = typeof(void),
                                      ByteType    = typeof(byte),
                                      ShortType   = typeof(short),
                                      IntType     = typeof(int),
                                      LongType    = typeof(long),
                                      FloatType   = typeof(float),
                                      DoubleType  = typeof(double),
                                      DecimalType = typeof(decimal),
                                      CharType    = typeof(char),
                                      BoolType    = typeof(bool),
                                      SByteType   = typeof(sbyte),
                                      UShortType  = typeof(ushort),
                                      UIntType    = typeof(uint),
                                      ULongType   = typeof(ulong),
                                      ObjectType  = typeof(object),
                                      StringType  = typeof(string);
    
        internal static readonly Assembly MsCorLib = Assembly.GetAssembly(typeof(object));
        static Type nullableType = null;

        internal static Type GetNullable()
        {
            if (nullableType == null)
            {
                // Backtick-1 is the runtime name for the generic definition with one type
                // parameter, so this yields the open Nullable type, not a closed one.
                nullableType = MsCorLib.GetType("System.Nullable`1");
            }
            return nullableType;
        }
    }    

    internal static class CObjectID
    {
        static int counter;
        internal static int GenerateID()
        {
            // Testing before the increment keeps the counter from passing Int32.MaxValue. Once it
            // reaches that value, every later call throws.
            if (counter == Int32.MaxValue)
            {
                throw new OverflowException("Cannot create more objects.");
            }
            // The counter starts at zero, so the first ID is 1.
            return ++counter;
        }
    }

}
