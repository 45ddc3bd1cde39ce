/*
 * Random picks for game logic, built on UnityEngine.Random. IsGet is a single percent roll, and
 * GetMultiply applies it to each object on its own. GetOne makes one weighted pick: it draws a
 * number below the sum of the weights, and GetObjectIndex maps that number to an index. Called
 * without weights, GetOne gives every object weight 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Quavetro.Game.Base
{
    public class Randomizer
    {
        /// <summary>
        /// Range(0, 100) gives 0..99, so chance 30 succeeds on 0..29, which is 30%. A chance of 100
        /// or more always succeeds, and 0 or less never does.
        /// </summary>
        public static bool IsGet(int chance)
        {
            int res = UnityEngine.Random.Range(0, 100);
            return (chance > res) ? (true) : (false);
        }

        public static T GetOne<T>(ICollection<T> objects)
        {   
            int[] chances = new int[objects.Count];

            for (int i = 0; i < chances.Length; ++i)
            {
                chances[i] = 1; // Одинаковый рейт, для всех, означает, что взять можно только по-одному, 1 цифрой в результат
            }

            return GetOne<T>(objects, chances);
        }

        public static T GetOne<T>(ICollection<T> objects, int[] chances)
        {
            if(objects == null || objects.Count == 0)
            {
                return default(T);
            }

            int summ = UnityEngine.Random.Range(0, GetChancesSum(chances));
          
            // For weights {2,3,5} the sum is 10. Draws 0..1 give index 0, 2..4 give index 1, and
            // 5..9 give index 2.
            int objIndex = GetObjectIndex(chances, summ);
            return objects.ElementAt<T>(objIndex);
        }

        /// <summary>
        /// chances[i] pairs with the i-th element of objects. Each roll is independent, so the
        /// result can be empty or contain every object.
        /// </summary>
        public static T[] GetMultiply<T>(ICollection<T> objects, int[] chances)
        {
            List<T> strings = new List<T>();

            for (int i = 0; i < chances.Length; ++i)
            {
                if(IsGet(chances[i]))
                {
                    strings.Add(objects.ElementAt<T>(i)); 
                }
            }

            return strings.ToArray();
        }

        private static int GetChancesSum(int[] chances)
        {
            int result = 0;

            foreach (int num in chances)
            {
                result += num;
            }

            return result;
        }

        private static int GetObjectIndex(int[] chances, int rand)
        {
            int index = 0;
            int tmpSumm = chances[index];

            // The index stops at the last weight, so the returned index stays in range.
            while(tmpSumm <= rand && index < chances.Length - 1)
            {
                index++;

                tmpSumm += chances[index];
            }

            return index;
        }
    }
}
