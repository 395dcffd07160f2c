/*
 * Exposes a shared serializer for nullable DateTimeOffset values that stores them as RFC 3339
 * strings, converting in both directions through a string injection.
 */
using System;
using Solridex.Core.Injections;
using Solridex.Core.Json;

namespace Solridex.Core.Json.Serializers
{

    public static class RFC3339DateTimeOffsetSerializer
    {
        public static IJsonSerializer<DateTimeOffset?> Instance =
            new StringInjectionSerializer<DateTimeOffset?>(
                injection: NullableDateTimeOffsetToRFC3339String.Instance);
    }
}
