using System.Collections.Generic;

namespace Solridex.Core.Json.Serializers
{
    /// <summary>
    /// Serializes a list of strings as one space-delimited JSON string, as OAuth2 sends scopes.
    /// </summary>
    public class SpaceDelimitedStringSerializer : StringInjectionSerializer<List<string>>
    {
        public SpaceDelimitedStringSerializer()
            : base(SpaceDelimitedStringInjection.Instance)
        {
        }
    }
}
