/*
 * Converts a value read from a stream to the type of the member that receives it, trying one path
 * after another. The order is: pass the value through, turn null into a default, unwrap Nullable,
 * convert to or from an enum, use IConvertible, and finally use a user-defined implicit or
 * explicit operator. Any exception thrown along a path counts as "not convertible". Convert wraps
 * TryConvert and keeps the original value when no path applies.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace QUADATO.Harness.Common.Persistence
{
    /// <summary>
    /// Converts values read from a stream to the type of the member that receives them
    /// (number widths, enums, nullables and conversion operators), so that older streams still load.
    /// </summary>
    public static class ValueConverter
    {
        /// <summary>
        /// Converts <paramref name="value"/> to <paramref name="type"/> (null type: unchanged).
        /// Returns the value unchanged when no conversion is known.
        /// </summary>
        public static object Convert(object value, Type type)
        {
            object result;
            // On failure the caller gets the original, unconverted value back rather than null.
            return TryConvert(value, type, out result) ? result : value;
        }

        /// <summary>
        /// Converts <paramref name="value"/> to <paramref name="type"/>; false when it cannot be converted.
        /// </summary>
        public static bool TryConvert(object value, Type type, out object result)
        {
            result = value;
            if (type == null || type == typeof(object))
            {
                return true;
            }
            if (value == null)
            {
                // A null value becomes the type's default for a non-nullable value type (int gives
                // 0) and null for reference types and Nullable<T>.
                result = type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
                return true;
            }
            if (type.IsInstanceOfType(value))
            {
                return true;
            }
            Type under = Nullable.GetUnderlyingType(type);
            if (under != null)
            {
                // A Nullable<T> target converts to T; the boxed T is also a valid value for a T?
                // member.
                return TryConvert(value, under, out result);
            }
            try
            {
                if (type.IsEnum)
                {
                    if (value is string)
                    {
                        // Names are matched ignoring case, and Enum.Parse also accepts a numeric
                        // string such as "3".
                        result = Enum.Parse(type, (string)value, true);
                        return true;
                    }
                    if (value is Enum || value is IConvertible)
                    {
                        // Numbers and other enums go through Int64, so an enum value of 2 lands on
                        // the target enum's member with value 2.
                        result = Enum.ToObject(type, System.Convert.ToInt64(value, CultureInfo.InvariantCulture));
                        return true;
                    }
                }
                if (value is Enum && IsNumeric(type))
                {
                    // Enum to number goes through Int64; a value too large for the target width
                    // throws, which the catch turns into false.
                    result = System.Convert.ChangeType(System.Convert.ToInt64(value, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
                    return true;
                }
                // Strings are only handed to ChangeType for numeric, bool and char targets; any
                // other string target falls through to the operator search.
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type) && !(value is string && !IsNumeric(type) && type != typeof(bool) && type != typeof(char)))
                {
                    result = System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                    return true;
                }
                // The target type is searched for an operator first, then the source type; the
                // operator must return exactly the target type.
                MethodInfo op = FindOperator(type, value.GetType(), type) ?? FindOperator(value.GetType(), value.GetType(), type);
                if (op != null)
                {
                    result = op.Invoke(null, new[] { value });
                    return true;
                }
            }
            catch (Exception)
            {
                // no conversion: fall through
            }
            // Reached when no path applies or a conversion threw.
            result = null;
            return false;
        }

        private static bool IsNumeric(Type type)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The parameter test also accepts operators declared on a base class or interface of the
        /// source type.
        /// </summary>
        private static MethodInfo FindOperator(Type owner, Type from, Type to)
        {
            return owner.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(m => (m.Name == "op_Implicit" || m.Name == "op_Explicit")
                    && m.ReturnType == to
                    && m.GetParameters().Length == 1
                    && m.GetParameters()[0].ParameterType.IsAssignableFrom(from));
        }
    }
}
