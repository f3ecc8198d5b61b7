/*
 * Shuffles a list in place by the Fisher–Yates method: each round swaps a random element into the
 * last unshuffled slot, then shrinks the range.
 */
using System.Collections.Generic;
using System;

namespace FENBENOR
{
	public static class MathUtils
	{
		public static void Shuffle<T>(this IList<T> list)
		{
			int n = list.Count;
			Random rnd = new Random();
			while (n > 1)
			{
				int k = (rnd.Next(0, n) % n);
				n--;
				T value = list[k];
				list[k] = list[n];
				list[n] = value;
			}
		}
	}
}
