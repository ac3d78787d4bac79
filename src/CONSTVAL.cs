/*
 * Holds one compile-time constant as an object and reads it back in whichever type the caller asks
 * for. Every integral and bool read goes through GetLong, so enums, chars and unsigned values
 * share one conversion path.
 */
using System;

namespace Pelnorex
{
    // A constant value: null, or a boxed bool, char, integral, float, double, decimal, string or enum
    // value. The numeric getters convert without overflow checks, as C# reinterprets constants.
    internal class CONSTVAL
    {
        object value;

        internal CONSTVAL() { }
        internal CONSTVAL(object obj) { value = obj; }

        internal bool IsNull { get { return value == null; } }
        internal bool IsString { get { return value is string; } }
        internal bool IsBool { get { return value is bool; } }

        internal object GetObject() { return value; }
        internal string GetString() { return value as string; }
        internal void SetString(string str) { value = str; }
        /// <summary>
        /// A non-bool value counts as true when its long form is nonzero, so 'a' or 2.5 reads as
        /// true.
        /// </summary>
        internal bool GetBool() { return value is bool ? (bool)value : GetLong() != 0; }
        /// <summary>
        /// Keeps only the low 32 bits of the long, so 0x100000001 gives 1.
        /// </summary>
        internal int GetInt() { return (int)GetLong(); }
        internal uint GetUInt() { return (uint)GetLong(); }
        internal ulong GetULong() { return (ulong)GetLong(); }

        internal long GetLong()
        {
            // An enum is first turned into its underlying integral value, so the checks below
            // never see the enum type itself.
            object v = value is Enum ? Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType())) : value;
            // A ulong above long.MaxValue wraps around: ulong.MaxValue gives -1.
            if (v is ulong) return unchecked((long)(ulong)v);
            if (v is bool) return (bool)v ? 1 : 0;
            if (v is char) return (char)v;
            if (v is float || v is double) return unchecked((long)Convert.ToDouble(v));
            // A decimal with magnitude 9.2e18 or more gives 0 instead of throwing.
            if (v is decimal) return Math.Abs((decimal)v) < 9.2e18m ? (long)(decimal)v : 0;
            // Null and strings give 0; every other convertible value goes through ToInt64.
            return v is IConvertible && !(v is string) ? ((IConvertible)v).ToInt64(null) : 0;
        }

        internal double GetDouble()
        {
            // A ulong is handled before GetLong so that large values stay positive; going through
            // GetLong would wrap ulong.MaxValue to -1.0.
            if (value is ulong) return (ulong)value;
            if (value is float || value is double || value is decimal) return Convert.ToDouble(value);
            return GetLong();
        }

        internal decimal GetDecimal()
        {
            if (value is decimal) return (decimal)value;
            if (value is ulong) return (ulong)value;
            if (value is float || value is double) return (decimal)Convert.ToDouble(value);
            return GetLong();
        }
    }
}
