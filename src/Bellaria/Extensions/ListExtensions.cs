using System.Collections.Generic;

namespace Bellaria.Extensions
{
    public static class ListExtensions
    {
        /// <summary>
        /// Fisher-Yates shuffle in place with the given random source.
        /// </summary>
        public static void Shuffle<T>(this IList<T> list, System.Random rng)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = rng.Next(i + 1);
                T item = list[i];
                list[i] = list[j];
                list[j] = item;
            }
        }
    }
}
