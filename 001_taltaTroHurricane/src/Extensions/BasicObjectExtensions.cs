/*
 * Converts values between types with culture-aware formatting, and copies matching properties from
 * one object onto another by reflection. The typed ChangeType hands off to the object-returning
 * one. That method treats strings specially, unwraps Nullable targets, handles enums, and uses
 * Convert.ChangeType for value types. The property copiers catch every exception and return
 * default or null instead.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace taltaTro.Hurricane.Extensions
{
    public static class BasicObjectExtensions
    {
        public static T ChangeType<T>(this object value, CultureInfo cultureInfo = null)
        {
            if (value == null)
            {
                return default;
            }

            // A null result, as from an empty string, gives the default of a value type.
            var result = value.ChangeType(typeof(T), cultureInfo);
            return result == null ? default : (T)result;
        }

        /// <summary>
        ///     change the object type
        /// </summary>
        public static object ChangeType(this object value, Type targetType, CultureInfo cultureInfo = null)
        {
            var conversionType = targetType;
            if (value == null)
            {
                return null;
            }

            if (value is string)
            {
                if (conversionType == typeof(Guid))
                {
                    // A string bound for Guid is parsed by the Guid constructor, then goes through
                    // ChangeType again as a Guid value.
                    return new Guid(Convert.ToString(value, cultureInfo)).ChangeType(targetType, cultureInfo);
                }

                if ((string)value == string.Empty && conversionType != typeof(string))
                {
                    // An empty string means no value for any target but string, and the recursive
                    // call returns null at the null check.
                    return ((object)null).ChangeType(targetType, cultureInfo);
                }
            }
            else if (targetType == typeof(string))
            {
                // A non-string bound for string is formatted with the culture. The recursive call
                // then returns that string as it is, since string is neither a value type nor an
                // enum.
                return Convert.ToString(value, cultureInfo).ChangeType(targetType, cultureInfo);
            }

            var typeInfo = conversionType.GetTypeInfo();
            if (typeInfo.IsGenericType && conversionType.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                // Unwrapping lets a Nullable target convert to its underlying type: "5" to int?
                // becomes Convert.ChangeType("5", typeof(int)), giving 5.
                conversionType = Nullable.GetUnderlyingType(conversionType);
            }

            // Enums convert from their names or from their underlying numbers.
            if (conversionType.GetTypeInfo().IsEnum)
            {
                return value is string name ? Enum.Parse(conversionType, name) : Enum.ToObject(conversionType, value);
            }

            if (conversionType is IConvertible || typeInfo.IsValueType)
            {
                return Convert.ChangeType(value, conversionType, cultureInfo);
            }

            // Reference types are returned unconverted.
            return value;
        }

        /// <summary>
        ///     copies all rw properties to a target instance
        /// </summary>
        public static T CopyPropertiesTo<T>(this object instance)
        {
            try
            {
                // T needs a public parameterless constructor; without one the exception is caught
                // and default comes back.
                var targetObject = Activator.CreateInstance(typeof(T));

                return (T)instance.CopyPropertiesTo(targetObject);
            }
            catch (Exception)
            {
                return default;
            }
        }

        /// <summary>
        ///     copies all rw properties to a target object
        /// </summary>
        public static object CopyPropertiesTo(this object instance, object targetObject)
        {
            try
            {
                var propertyInfos = instance.GetType().GetTypeInfo().GetProperties();
                foreach (var propertyInfo in propertyInfos)
                {
                    // The target property is matched by name without regard to case, and has to be
                    // writable too.
                    var targetProperty = targetObject.GetType().GetTypeInfo().GetProperties()
                                                     .FirstOrDefault(x => x.Name.ToLower() == propertyInfo.Name.ToLower());
                    if (propertyInfo.CanWrite && targetProperty != null && targetProperty.CanWrite)
                    {
                        var sourceValue = propertyInfo.GetValue(instance, null);

                        // The copy is shallow: a reference-typed value is shared between both
                        // objects.
                        targetProperty.SetValue(targetObject, sourceValue, null);
                    }
                }

                return targetObject;
            }
            catch (Exception)
            {
                // A failure part way leaves the properties already set on targetObject.
                return null;
            }
        }
    }
}
