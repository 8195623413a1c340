using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace IxreVo
{
    public static class MFGDataExtensions
    {
        /// <summary>
        /// Do the keys and values of this dictionary differ from those of the second one?
        /// </summary>
        /// <param name="current"></param>
        /// <param name="toCompare"></param>
        /// <returns></returns>
        public static bool DiffersFrom(this MFGCustomDict current, MFGCustomDict toCompare)
        {
            bool hasChanged = false;

            // Different key counts settle the result without serializing either dictionary.
            if (current.Keys.Count != toCompare.Keys.Count)
            {
                return true;
            }

            // Sorting by key makes insertion order irrelevant; values are still compared by their
            // JSON text.
            var one = new SortedDictionary<string,object>(current);
            // A null toCompare throws at the Keys access before this point.
            var two = new SortedDictionary<string, object>(toCompare);

            var oneString = JsonConvert.SerializeObject(one);
            var twoString = JsonConvert.SerializeObject(two);

            if (string.Equals(oneString, twoString, StringComparison.InvariantCulture))
            {
                hasChanged = false;
            }
            else
            {
                hasChanged = true;
            }

            return hasChanged;
        }

    }
}
