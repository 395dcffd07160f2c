/*
 * Builds serializers that store enum values as JSON strings through string injections. The
 * ignoreCase flag is passed to the injection and controls how names are matched on reading. One
 * variant is for plain enums and one for nullable enums.
 */
using Solridex.Core.Injections;
using Solridex.Core.Json;

namespace Solridex.Core.Json.Serializers
{

    public class EnumSerializer
    {
        public static IJsonSerializer<T> Create<T>(bool ignoreCase=false) where T : struct
        {
            return new StringInjectionSerializer<T>(
                EnumToString<T>.Create(ignoreCase));
        }

        public static IJsonSerializer<T?> CreateNullable<T>(bool ignoreCase=false) where T : struct
        {
            return new StringInjectionSerializer<T?>(
                NullableEnumToString<T>.Create(ignoreCase));
        }
    }
}
