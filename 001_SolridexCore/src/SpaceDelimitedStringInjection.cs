using System;
using System.Collections.Generic;
using System.Linq;

namespace Solridex.Core
{
    /// <summary>
    /// Joins a list of strings with single spaces, and splits such a string back, as OAuth2 scope
    /// values are sent. Null stays null both ways.
    /// </summary>
    public class SpaceDelimitedStringInjection : IReversibleInjection<List<string>, string>
    {
        private SpaceDelimitedStringInjection() {}

        public static readonly SpaceDelimitedStringInjection Instance = new SpaceDelimitedStringInjection();

        public string Apply(List<string> value)
        {
            return value == null ? null : string.Join(" ", value);
        }

        public bool TryReverse(string value, out List<string> result)
        {
            result = value?.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            return true;
        }
    }
}
