using System.Collections.Generic;
using System.Linq;

namespace NoxLibrary
{
    public static class HashSetExtensions
    {
        /// <summary>A random element of the set, every element having the same chance.</summary>
        public static T Random<T>(this HashSet<T> set)
        {
            return set.ElementAt(UnityEngine.Random.Range(0, set.Count));
        }
    }
}
