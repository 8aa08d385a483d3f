/*
 * Turns strings into values of a given Type. It finds the type's static Parse or TryParse method
 * through reflection and invokes it, falling back to Convert.ChangeType when there is none. Both
 * paths treat null or blank input as null and unwrap Nullable targets to their underlying type.
 * Parse lets failures through, while TryParse catches the failures it expects and returns a
 * default or null. GetParameters builds the argument arrays, GetParseMethod and GetTryParseMethod
 * choose the method, and GetNumberStyles and GetDefaultValue supply the TryParse arguments and
 * fallback.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace taltaTro.Hurricane
{
    /// <summary>
    /// Provides a basic value parsing and type for several types
    /// </summary>
    public static class ValueParser
    {
        /// <summary>
        ///     Parses the given input to the specified type
        /// </summary>
        public static object Parse(string input, Type targetType, IFormatProvider formatProvider = null,
            params object[] parameters)
        {
            // Whitespace-only input counts as blank too, and null input is handled by the ?.
            // before Trim.
            if (string.IsNullOrEmpty(input?.Trim()))
            {
                return null;
            }

            // The provider defaults to the current culture's number format, so a value type's
            // Parse always receives a provider here.
            var format = formatProvider ?? NumberFormatInfo.CurrentInfo;
            if (IsNullable(targetType))
            {
                // the underlying type must have a parse method
                var underlyingParseMethod = GetParseMethod(Nullable.GetUnderlyingType(targetType));
                if (underlyingParseMethod != null)
                {
                    // The caller's extra parameters follow input and provider: Parse<int?>("42")
                    // calls int.Parse("42", provider) and gives 42.
                    return underlyingParseMethod.Invoke(null, GetParameters(input, parameters, format));
                }
                else
                {
                    // nullable type with no parse method? -> exit
                    return null;
                }
            }

            var parseMethod = GetParseMethod(targetType);
            if (parseMethod != null)
            {
                object[] parameterlist;
                var typeInfo = targetType.GetTypeInfo();
                // Only types that derive straight from ValueType get the provider. Other types,
                // such as enums and classes, receive just input and the extra parameters.
                if (typeInfo.BaseType != null && typeInfo.BaseType == typeof(ValueType))
                {
                    parameterlist = GetParameters(input, parameters.ToArray(), format);
                }
                else
                {
                    parameterlist = GetParameters(input, parameters.ToArray());
                }

                return parseMethod.Invoke(null, parameterlist);
            }

            // Types with no Parse method, such as string, go through Convert.ChangeType; for
            // string this hands input back unchanged.
            return Convert.ChangeType(input, targetType, format);
        }

        /// <summary>
        ///     Tries to parse the specified input, doesn't throw an exception, default value of T is returned.
        /// </summary>
        public static T TryParse<T>(string input, IFormatProvider formatProvider = null)
        {
            // A null from blank input or from a failed nullable parse becomes default(T).
            var result = TryParse(input, typeof(T), formatProvider);
            if (result == null)
            {
                return default;
            }

            return (T)result;
        }

        private static bool IsNullable(Type type)
        {
            return Nullable.GetUnderlyingType(type) != null;
        }

        /// <summary>
        ///     Tries to parse the specified input, doesn't throw an exception
        /// </summary>
        public static object TryParse(string input, Type targetType, IFormatProvider formatProvider = null)
        {
            if (string.IsNullOrEmpty(input?.Trim()))
            {
                return null;
            }

            var format = formatProvider ?? NumberFormatInfo.CurrentInfo;
            if (IsNullable(targetType))
            {
                // the underlying type must have a parse method
                var underlyingParseMethod = GetParseMethod(Nullable.GetUnderlyingType(targetType));
                if (underlyingParseMethod != null)
                {
                    // The nullable path calls Parse, not TryParse, so malformed input gives null.
                    try
                    {
                        return underlyingParseMethod.Invoke(null, GetParameters(input, null, format));
                    }
                    catch (TargetInvocationException)
                    {
                        return null;
                    }
                }

                // nullable type with no parse method? -> exit
                return null;
            }

            var tryParseMethod = GetTryParseMethod(targetType);
            if (tryParseMethod != null)
            {
                var defaultValue = GetDefaultValue(targetType);
                // The fourth slot holds the out argument. Invoke writes TryParse's result back
                // into the array, which is why parameterlist[3] is returned.
                var parameterlist = new object[] { input, GetNumberStyles(targetType), format, defaultValue };
                tryParseMethod.Invoke(null, parameterlist);

                // A failed TryParse leaves its type's default there: TryParse<int>("abc") gives 0,
                // while TryParse<int>("12") gives 12.
                return parameterlist[3];
            }

            // Text that is not in the type's format gives the type's default.
            try
            {
                return Convert.ChangeType(input, targetType, format);
            }
            catch (FormatException)
            {
                return GetDefaultValue(targetType);
            }
        }

        private static NumberStyles GetNumberStyles(Type targetType)
        {
            // These integer types allow only whitespace and a leading sign, so
            // TryParse<int>("1e3") gives 0.
            if (targetType == typeof(int) || targetType == typeof(byte) || targetType == typeof(uint) || targetType == typeof(long) ||
                targetType == typeof(short))
            {
                return NumberStyles.Integer;
            }

            // All other types, ulong and sbyte included, may have a decimal point, an exponent and
            // group separators: TryParse<double>("1e3") gives 1000.
            return NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent | NumberStyles.AllowLeadingSign |
                   NumberStyles.AllowLeadingWhite | NumberStyles.AllowThousands | NumberStyles.AllowTrailingWhite;
        }

        /// <summary>
        ///     Parses the given input to the specified type
        /// </summary>
        public static T Parse<T>(string input, IFormatProvider formatProvider = null, params object[] parameters)
        {
            // Blank input parses to null, which gives the default of a value type.
            var result = Parse(input, typeof(T), formatProvider, parameters);
            return result == null ? default : (T)result;
        }

        /// <summary>
        /// Builds the invocation arguments in the order input, then the provider if any, then the
        /// extra parameters: "7" with provider p and extras {x} gives {"7", p, x}.
        /// </summary>
        private static object[] GetParameters(string input, IList<object> parameters, IFormatProvider formatProvider = null)
        {
            // With no extras, the array holds just input, or input and provider.
            if ((parameters == null || parameters.Count == 0) && formatProvider == null)
            {
                return new object[] { input };
            }

            if ((parameters == null || parameters.Count == 0) && formatProvider != null)
            {
                return new object[] { input, formatProvider };
            }
            else
            {
                // The array has two leading slots with a provider and one without, with the extras
                // after them.
                var result = new object[formatProvider != null ? parameters.Count + 2 : parameters.Count + 1];
                result[0] = input;
            if (formatProvider == null)
            {
                for (var i = 0; i < parameters.Count; i++)
                {
                    var parameter = parameters[i];
                    result[i + 1] = parameter;
                }
            }
            else
            {
                result[1] = formatProvider;
                for (var i = 0; i < parameters.Count; i++)
                {
                    var parameter = parameters[i];
                    result[i + 2] = parameter;
                }
            }

                return result;
            }
        }

        private static MethodInfo GetParseMethod(Type type)
        {
            var typeInfo = type.GetTypeInfo();
            // Types that derive straight from ValueType want the exact Parse(string,
            // IFormatProvider) overload, since Parse always adds a provider for them.
            if (typeInfo.BaseType == typeof(ValueType))
            {
                // explicit pm
                var explicit_parseMethod = typeInfo.GetMethod("Parse", new[] { typeof(string), typeof(IFormatProvider) });
                if (explicit_parseMethod != null)
                {
                    return explicit_parseMethod;
                }
            }

            // find a matching method
            foreach (var method in typeInfo.GetMethods(BindingFlags.Static | BindingFlags.Public))
            {
                // The name check ignores case, and the methods come in whatever order GetMethods
                // lists them.
                if (method.Name.ToLower() == "parse")
                {
                    if (typeInfo.BaseType == typeof(ValueType))
                    {
                        var parameterTypes = method.GetParameters();
                        // A value type's match must begin with string and IFormatProvider; further
                        // parameters are allowed.
                        if (parameterTypes.Count() > 1 && 
                            parameterTypes[0].ParameterType == typeof(string) && 
                            parameterTypes[1].ParameterType == typeof(IFormatProvider))
                        {
                            return method;
                        }
                    }
                    else
                    {
                        // Any other type takes the first method named Parse, whatever its
                        // parameters.
                        return method;
                    }
                }
            }

            return null;
        }

        private static MethodInfo GetTryParseMethod(Type type)
        {
            var typeInfo = type.GetTypeInfo();
            // MakeByRefType describes the out parameter, so this finds the TryParse(string,
            // NumberStyles, IFormatProvider, out T) overload that fits TryParse's four-slot array.
            if (typeInfo.BaseType == typeof(ValueType))
            {
                // explicit pm
                var explicit_tryParseMethod = typeInfo.GetMethod("TryParse",
                    new[]
                    {
                        typeof(string), typeof(NumberStyles), typeof(IFormatProvider),
                        type.MakeByRefType()
                    });
                if (explicit_tryParseMethod != null)
                {
                    return explicit_tryParseMethod;
                }
            }

            // find a matching method
            foreach (var method in typeInfo.GetMethods(BindingFlags.Static | BindingFlags.Public))
            {
                if (method.Name.ToLower() != "tryparse")
                {
                    continue;
                }

                var parameterTypes = method.GetParameters();
                if (typeInfo.BaseType == typeof(ValueType))
                {
                    // The fallback only requires the first three parameters to be string,
                    // NumberStyles and IFormatProvider.
                    if (parameterTypes.Count() > 3 && parameterTypes[0].ParameterType == typeof(string) &&
                        parameterTypes[1].ParameterType == typeof(NumberStyles) &&
                        parameterTypes[2].ParameterType == typeof(IFormatProvider))
                    {
                        return method;
                    }
                }
                else
                {
                    // Other types take the first method named TryParse, whatever its parameters.
                    return method;
                }
            }

            return null;
        }

        private static object GetDefaultValue(Type type)
        {
            // Value types get their zero value from Activator.CreateInstance, such as 0 for int or
            // false for bool.
            if (!type.GetTypeInfo().IsValueType)
            {
                // cus ref types can be null
                return null;
            }

            return Activator.CreateInstance(type);
        }
    }
}
