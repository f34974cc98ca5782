using System.IO;

namespace PelnoNor.Utils
{
	/// <summary>
	/// Key-value settings kept in one Easy Save file (one tag per key) under the persistent data path.
	/// </summary>
	public class ES2Prefs
	{
		public enum EncryptionType
		{
			None,
			Obfuscation
		}

		private readonly string _name;
		private readonly string _options;

		/// <summary>
		/// When set, a failed read gives the default value and a failed write is dropped.
		/// </summary>
		public bool IgnoreIOExceptions { get; set; }

		public ES2Prefs(string name, EncryptionType encryptionType)
		{
			_name = name;
			_options = encryptionType == EncryptionType.Obfuscation ? "&encrypt=true" : string.Empty;
		}

		public T Get<T>(string key, T defaultValue)
		{
			string identifier = Identifier(key);
			try
			{
				return ES2.Exists(identifier) ? ES2.Load<T>(identifier) : defaultValue;
			}
			catch (IOException) when (IgnoreIOExceptions)
			{
				return defaultValue;
			}
		}

		public void Set<T>(string key, T value)
		{
			try
			{
				ES2.Save(value, Identifier(key));
			}
			catch (IOException) when (IgnoreIOExceptions)
			{
			}
		}

		private string Identifier(string key)
		{
			return _name + "?tag=" + key + _options;
		}
	}
}
