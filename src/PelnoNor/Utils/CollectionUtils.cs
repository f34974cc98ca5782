using System.Collections.Generic;

namespace PelnoNor.Utils
{
	public static class CollectionUtils
	{
		public static TValue GetOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default(TValue))
		{
			TValue value;
			return dictionary.TryGetValue(key, out value) ? value : defaultValue;
		}

		/// <summary>
		/// Shuffles the list in place, drawing from the given generator or else from UnityEngine.Random.
		/// </summary>
		public static void Shuffle<T>(this IList<T> list, System.Random random = null)
		{
			for (int i = list.Count - 1; i > 0; i--)
				list.Switch(i, random == null ? UnityEngine.Random.Range(0, i + 1) : random.Next(i + 1));
		}

		/// <summary>
		/// Swaps two items of the list.
		/// </summary>
		public static void Switch<T>(this IList<T> list, int index1, int index2)
		{
			T item = list[index1];
			list[index1] = list[index2];
			list[index2] = item;
		}
	}
}
