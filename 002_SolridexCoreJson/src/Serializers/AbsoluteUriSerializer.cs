/*
 * Exposes a shared serializer that writes a Uri as a JSON string and reads it back only if it
 * parses as an absolute URI.
 */
using System;
using Solridex.Core.Injections;
using Solridex.Core.Json;

namespace Solridex.Core.Json.Serializers
{

    public static class AbsoluteUriSerializer
    {
        public static IJsonSerializer<Uri> Instance = new StringInjectionSerializer<Uri>(
            injection: AbsoluteUriToString.Instance);
    }
}
