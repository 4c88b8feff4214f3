/*
 * Maps enum values to the text given in their EnumMember attribute, falling back to the member
 * name.
 */
using System;
using System.Runtime.Serialization;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Extensions
{
    /// <summary>
    /// Методы расширения перечислений
    /// </summary>
    internal static class EnumExtension
    {
        /// <summary>
        /// Parses the string as a TEnum name or number; if parsing fails, the text for
        /// default(TEnum), the zero value, is returned instead.
        /// </summary>
        public static string GetEnumMemberValue<TEnum>(this string value) where TEnum : struct, Enum
        {
            if (Enum.TryParse<TEnum>(value, out var response))
            {
                return GetEnumMemberValue(response);
            }
            return GetEnumMemberValue(default(TEnum));            
        }

        public static string GetEnumMemberValue(this Enum value)
        {
            // Values that match no single member, such as flag combinations, yield no member info
            // and fall through to ToString.
            var memInfo = value.GetType().GetMember(value.ToString());
            if (memInfo.Length > 0)
            {
                var attributes = memInfo[0].GetCustomAttributes(typeof(EnumMemberAttribute), false);
                if (attributes.Length > 0)
                {
                    return ((EnumMemberAttribute)attributes[0]).Value;
                }
            }
            return value.ToString();
        }
    }
}
