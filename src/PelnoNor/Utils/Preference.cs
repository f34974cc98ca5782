using System;
using System.Collections.Generic;

namespace PelnoNor.Utils
{
	/// <summary>
	/// One stored setting: its key and default, and its value, saved as soon as it changes once bound
	/// to a BaseDataManager's prefs.
	/// </summary>
	public class Preference<T> : BaseDataManager.IPreference
	{
		private readonly string _key;
		private readonly T _defaultValue;
		private ES2Prefs _prefs;
		private T _value;

		public event Action ValueChanged;

		public Preference(string key, T defaultValue)
		{
			_key = key;
			_defaultValue = defaultValue;
			_value = defaultValue;
		}

		public T Value
		{
			get { return _value; }
			set
			{
				if (EqualityComparer<T>.Default.Equals(_value, value))
				{
					return;
				}
				_value = value;
				if (_prefs != null)
				{
					_prefs.Set(_key, value);
				}
				if (ValueChanged != null)
				{
					ValueChanged();
				}
			}
		}

		void BaseDataManager.IPreference.Bind(ES2Prefs prefs)
		{
			_prefs = prefs;
			_value = prefs.Get(_key, _defaultValue);
		}
	}
}
