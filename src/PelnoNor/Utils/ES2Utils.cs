using System.Collections.Generic;

namespace PelnoNor.Utils
{
	/// <summary>
	/// Loads an Easy Save file, or gives a new empty object when the file does not exist yet.
	/// </summary>
	public static class ES2Utils
	{
		public static T LoadOrCreate<T>(string identifier) where T : new()
		{
			return ES2.Exists(identifier) ? ES2.Load<T>(identifier) : new T();
		}

		public static List<T> LoadListOrCreate<T>(string identifier)
		{
			return ES2.Exists(identifier) ? ES2.LoadList<T>(identifier) : new List<T>();
		}

		public static Dictionary<TKey, TValue> LoadDictionaryOrCreate<TKey, TValue>(string identifier)
		{
			return ES2.Exists(identifier) ? ES2.LoadDictionary<TKey, TValue>(identifier) : new Dictionary<TKey, TValue>();
		}
	}
}
