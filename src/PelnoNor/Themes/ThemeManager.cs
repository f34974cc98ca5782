/*
 * Holds the app's color themes as a resource asset and tracks which one is active. The first read
 * of current loads the asset and, while playing, creates a persistent ThemeManagerEvents object;
 * its Awake calls InitializeForPlaying to pick the default theme. Every theme switch goes through
 * the private SetCurrentTheme, which raises ThemeChanged for listeners such as ThemedElement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PelnoNor.Themes {

	public class ThemeManager : MonoBehaviour {

		[Serializable]
		public sealed class Theme {
			public string name;
			public List<ThemeEntry> entries = new List<ThemeEntry>();

			[NonSerialized]
			private Dictionary<string, ThemeEntry> entryDict;

			public ThemeEntry GetEntry(string targetGroup) {
				// The lookup table is built from entries only on the first call, so later changes
				// to entries are not seen. A duplicate targetGroup makes Add throw.
				if (entryDict == null) {
					entryDict = new Dictionary<string, ThemeEntry>();
					foreach (ThemeEntry entry in entries) {
						entryDict.Add(entry.targetGroup, entry);
					}
				}
				ThemeEntry result;
				entryDict.TryGetValue(targetGroup, out result);
				return result;
			}
		}

		[Serializable]
		public sealed class ThemeEntry {
			public string targetGroup;
			public Color color = Color.black;
		}

		public delegate void ThemeChangedEventHandler(Theme newTheme);

		internal static bool applicationIsQuitting;
		private static ThemeManager _current;

		public string[] targetGroups = new string[0];
		public List<Theme> themes = new List<Theme>();
		public string defaultThemeName;

		private Theme _defaultTheme;

		public event ThemeChangedEventHandler ThemeChanged;

		public static ThemeManager current {
			get {
				if (_current == null) {
					_current = Resources.Load<ThemeManager>("ThemeManager");
					// ThemeManagerEvents.OnApplicationQuit sets applicationIsQuitting, which stops
					// this from spawning a new object during shutdown.
					if (Application.isPlaying && !applicationIsQuitting && FindObjectOfType<ThemeManagerEvents>() == null) {
						GameObject objectManagerEvents = new GameObject("ThemeManagerEvents", typeof(ThemeManagerEvents));
						DontDestroyOnLoad(objectManagerEvents);
					}
				}
				return _current;
			}
		}

		public Theme currentTheme { get; private set; }

		public void InitializeForPlaying() {
			_defaultTheme = themes.FirstOrDefault(t => t.name == defaultThemeName);
			if (_defaultTheme == null) {
				// Falls back to the first theme when no name matches, so the list needs at least
				// one theme.
				_defaultTheme = themes[0];
			}
			SetCurrentTheme(_defaultTheme);
		}

		public void SetCurrentTheme(string themeName) {
			Theme theme = themes.FirstOrDefault(t => t.name == themeName);
			if (theme != null) {
				SetCurrentTheme(theme);
			} else {
				Debug.LogWarning("Theme not found : " + themeName);
			}
		}

		public void UseNextTheme() {
			// IndexOf gives -1 when no theme is current, so cycling starts at 0. With 3 themes,
			// index 2 wraps to 0.
			int iNext = themes.IndexOf(currentTheme) + 1;
			if (iNext >= themes.Count) {
				iNext = 0;
			}
			SetCurrentTheme(themes[iNext]);
		}

		private void SetCurrentTheme(Theme theme) {
			currentTheme = theme;
			if (ThemeChanged != null) {
				ThemeChanged(theme);
			}
		}
	}
}
