using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PelnoNor.Utils;
using UnityEngine;

namespace PelnoNor.BrareLinServer
{
	/// <summary>
	/// Enables custom remote settings to be set for a given application.
	/// It uses the remote config server.
	/// </summary>
	public class LRRemoteSettings
	{
		public event Action ConfigUpdated;

		public LRRemoteSettings (ES2Prefs prefs, string appId)
		{
			_prefs = prefs;
			_appId = appId;
			_centile = 1 + (int)(BaseApp.current.normalizedUniqueDeviceId * 100);
		}

		/// <summary>
		/// Gets a config value (return defaultValue if it does not exist).
		/// </summary>
		public string GetString(string key, string defaultValue)
		{
			return _prefs.Get(key, defaultValue);
		}

		/// <summary>
		/// Gets a config value (return defaultValue if it does not exist).
		/// </summary>
		public int GetInt(string key, int defaultValue)
		{
			int val;
			return int.TryParse(GetString(key, string.Empty), out val) ? val : defaultValue;
		}

		/// <summary>
		/// Gets a config value (return defaultValue if it does not exist).
		/// </summary>
		public float GetFloat(string key, float defaultValue)
		{
			float val;
			return float.TryParse(GetString(key, string.Empty), NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out val) ? val : defaultValue;
		}

		/// <summary>
		/// Gets a config value (return defaultValue if it does not exist).
		/// </summary>
		public bool GetBoolean(string key, bool defaultValue)
		{
			string val = GetString(key, string.Empty).ToLowerInvariant();
			if (string.IsNullOrEmpty(val))
			{
				return defaultValue;
			}
			return val == "true" || val == "1";
		}

		/// <summary>
		/// Gets a config value (return null if it does not exist).
		/// </summary>
		public string[] GetStringArray(string key)
		{
			string val = GetString(key, string.Empty);
			return !string.IsNullOrEmpty(val) ? val.Split(',') : null;
		}

		/// <summary>
		/// Gets a config value (return null if it does not exist).
		/// </summary>
		public int[] GetIntArray(string key)
		{
			string val = GetString(key, string.Empty);
			return !string.IsNullOrEmpty(val) ? val.Split(',').Select(v => int.Parse(v.Trim())).ToArray() : null;
		}

		/// <summary>
		/// Fetches remote settings from the server, unless the last fetch is more recent than
		/// the given interval (12 hours by default).
		/// </summary>
		public void FetchAndUpdate(TimeSpan? forceInterval = null)
		{
			if (string.IsNullOrEmpty(_appId))
			{
				return;
			}

			DateTime reference = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			DateTime lastFetchTime = reference + TimeSpan.FromSeconds(_prefs.Get(PrefKeyLastFetchTime, 0L));
			DateTime now = DateTime.UtcNow;
			if (now < lastFetchTime + (forceInterval ?? MinTimeIntervalBetweenFetches))
			{
				return;
			}
			_prefs.Set(PrefKeyLastFetchTime, (long) (now - reference).TotalSeconds);

			string url = string.Format(URL_RemoteConfigByAppId, _appId);
			var query = new Dictionary<string, object>
			{
				{"lang", "en"},
				{"ct", _centile},
				{"appvn", NativeUtils.AppVersionName}
			};
			LRServerApi.MakeRequest<LRRemoteSettingsData>(url, query, OnRequestCompleted);
		}

		private void OnRequestCompleted(LRRemoteSettingsData data)
		{
			if (ReferenceEquals(data, null) || ReferenceEquals(data.settings, null) || data.settings.Count == 0)
			{
				return;
			}

			foreach (LRRemoteSettingsData.SettingsEntry item in data.settings)
			{
				_prefs.Set(item.k, item.v);
			}
			if (ConfigUpdated != null)
			{
				ConfigUpdated();
			}
		}

		private const string URL_RemoteConfigByAppId = "remote-settings/id/{0}";
		private const string PrefKeyLastFetchTime = "__adl_pklstftch";

		private static readonly TimeSpan MinTimeIntervalBetweenFetches = TimeSpan.FromHours(12d);
		private readonly ES2Prefs _prefs;
		private readonly string _appId;
		private readonly int _centile;
	}

	[Serializable]
	public class LRRemoteSettingsData
	{
		[Serializable]
		public class SettingsEntry
		{
			public string k;
			public string v;
		}
		public List<SettingsEntry> settings;
	}
}
