using System.Reflection;
using UnityEngine;

namespace PelnoNor.Utils
{
	/// <summary>
	/// Keeps the app's settings in an ES2Prefs file: on Awake every Preference field of the subclass is
	/// bound to it, so its value is loaded from and saved to that file.
	/// </summary>
	public class BaseDataManager : MonoBehaviour
	{
		private const string PrefsName = "data_prefs";

		internal interface IPreference
		{
			void Bind(ES2Prefs prefs);
		}

		protected ES2Prefs prefs { get; private set; }

		protected virtual void Awake()
		{
			prefs = new ES2Prefs(PrefsName, ES2Prefs.EncryptionType.None);
			foreach (var field in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				var preference = field.GetValue(this) as IPreference;
				if (preference != null)
				{
					preference.Bind(prefs);
				}
			}
		}
	}
}
