// Stand-in for the maker's toolkit (OHM.UnityToolkit.RandomPoolUtils): weighted random draws.
using System;
using System.Collections.Generic;

namespace OHM.UnityToolkit
{
    [Serializable]
    public class RandomPoolElem<T>
    {
        public T element;
        public float weight = 1f;
    }

    public static class RandomPoolUtils
    {
        /// <summary>
        /// Each element is drawn with a chance proportional to its weight; an empty pool gives null.
        /// </summary>
        public static T DrawElementFromPool<TElem, T>(Random random, List<TElem> pool) where TElem : RandomPoolElem<T>
        {
            float total = 0f;
            foreach (var elem in pool)
            {
                total += elem.weight;
            }

            double draw = random.NextDouble() * total;
            foreach (var elem in pool)
            {
                draw -= elem.weight;
                if (draw < 0)
                {
                    return elem.element;
                }
            }

            return pool.Count > 0 ? pool[pool.Count - 1].element : default(T);
        }
    }
}
