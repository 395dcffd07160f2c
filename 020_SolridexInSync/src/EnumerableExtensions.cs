using System;
using System.Collections.Generic;

namespace Solridex.InSync
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// The length of the longest stretch of neighbouring items that the comparison finds
        /// equal; "aaab" gives 3. An empty sequence gives 0.
        /// </summary>
        public static int LongestRun<T>(this IEnumerable<T> source, Func<T, T, bool> areEqual)
        {
            int longestRun = 0;
            int currentRun = 0;
            T previous = default(T);
            foreach (T item in source)
            {
                currentRun = (currentRun > 0 && areEqual(previous, item)) ? currentRun + 1 : 1;
                longestRun = Math.Max(longestRun, currentRun);
                previous = item;
            }

            return longestRun;
        }
    }
}
