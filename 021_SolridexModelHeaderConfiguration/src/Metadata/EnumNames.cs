using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Solridex.Model.Metadata
{
    /// <summary>
    /// The names of an enum's members, as written in XML and in field attributes. Several members
    /// may share a value (the field properties carry the names of older versions); a value's name
    /// is then the member declared first, so it does not depend on which name Enum.ToString picks.
    /// Every declared name parses; numbers and unknown names don't.
    /// </summary>
    internal static class EnumNames<TEnum> where TEnum : struct, Enum
    {
        private static readonly Dictionary<string, TEnum> valuesByName = new Dictionary<string, TEnum>(StringComparer.Ordinal);
        private static readonly Dictionary<TEnum, string> namesByValue = new Dictionary<TEnum, string>();

        static EnumNames()
        {
            // Metadata tokens follow the order of declaration.
            foreach (var field in typeof(TEnum).GetFields(BindingFlags.Public | BindingFlags.Static).OrderBy(i => i.MetadataToken))
            {
                var value = (TEnum)field.GetValue(null);
                valuesByName[field.Name] = value;
                if (!namesByValue.ContainsKey(value))
                {
                    namesByValue[value] = field.Name;
                }
            }
        }

        public static string GetName(TEnum value)
        {
            return namesByValue.TryGetValue(value, out var name) ? name : value.ToString();
        }

        public static bool TryParse(string name, out TEnum value)
        {
            value = default(TEnum);
            return name != null && valuesByName.TryGetValue(name, out value);
        }
    }
}
