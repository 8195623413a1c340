/*
 * Extends Dictionary with a reverse indexer that scans entries in order and returns the key of the
 * first one whose value equals the argument.
 */
using System.Collections.Generic;
using System.Linq;


namespace IxreVo
{
    public class Bictionary<T1, T2> : Dictionary<T1, T2>
    {
        public new T1 this[T2 index]
        {
            get
            {
                if (!this.Any(x => x.Value.Equals(index)))
                {
                    throw new KeyNotFoundException();
                }

                return this.First(x => x.Value.Equals(index)).Key;
            }
        }
    }

}
