/*
 * Keeps one static, assembly-wide map from string keys to integer codes.
 */
using System.Collections.Generic;

namespace About
{
    internal class LookupTable
    {
        /// <summary>
        /// Starts empty, and keys match case-sensitively under the default comparer.
        /// </summary>
        internal static Dictionary<string, int> Codes =
            new Dictionary<string, int>();
    }
}
