/*
 * Paints one color property of a sibling component with the color that the active theme assigns to
 * this element's target group. Start subscribes to ThemeManager.ThemeChanged and applies the
 * current theme; OnDestroy unsubscribes only if Start subscribed. Reflection finds the property
 * once, trying Graphic.color, SpriteRenderer.color, TextMesh.color and Camera.backgroundColor in
 * that order, and the property is then cached with its component.
 */
using UnityEngine;
using System;
using System.Reflection;
using UnityEngine.UI;

namespace PelnoNor.Themes {

	public class ThemedElement : MonoBehaviour {

		[Serializable]
		public sealed class TargetGroupProperty {
			public string value;
		}

		public TargetGroupProperty targetGroup;
		public bool useColorAlpha = true;

		public ThemeManager.ThemeEntry currentEntry { get; private set; }

		void Start() {
			if (ThemeManager.current != null) {
				ThemeManager.current.ThemeChanged += UpdateTheme;
				_eventBound = true;

				UpdateTheme(ThemeManager.current.currentTheme);
			}
		}

		void OnDestroy() {
			if (_eventBound) {
				ThemeManager.current.ThemeChanged -= UpdateTheme;
			}
		}

		/// <summary>
		/// Changes the target group dynamically.
		/// </summary>
		public void SetTargetGroup(TargetGroupProperty newGroup) {
			targetGroup = newGroup;
			// Reapplies the stored theme at once. It does nothing until a theme has been received.
			UpdateTheme();
		}

		private void UpdateTheme(ThemeManager.Theme newTheme) {
			// Start may pass a null currentTheme before InitializeForPlaying has run; the later
			// ThemeChanged event then applies the theme. A repeat of the same theme is ignored.
			if (newTheme == null || ReferenceEquals(newTheme, _currentTheme)) {
				return;
			}

			_currentTheme = newTheme;
			UpdateTheme();
		}

		private bool FindThemedComponent() {
			if (_themedComponent != null) {
				return true;
			}

			Graphic graphicComp = GetComponent<Graphic>();
			if (graphicComp != null) {
				return SetComponent(graphicComp, "color");
			}

			SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
			if (spriteRenderer != null) {
				return SetComponent(spriteRenderer, "color");
			}

			TextMesh textMesh = GetComponent<TextMesh>();
			if (textMesh != null) {
				return SetComponent(textMesh, "color");
			}

			Camera cam = GetComponent<Camera>();
			if (cam != null) {
				return SetComponent(cam, "backgroundColor");
			}

			Debug.LogWarning("ThemedElement: No supported component found");
			return false;
		}

		private bool SetComponent(Component component, string propertyName) {
			_colorProperty = component.GetType().GetProperty(propertyName);
			if (_colorProperty != null) {
				_themedComponent = component;
				return true;
			}
			_themedComponent = null;
			Debug.LogError("Can't find property \"" + propertyName + "\" on component " + component.GetType());
			return false;
		}

		protected virtual void UpdateTheme() {
			if (_currentTheme == null) {
				return;
			}
			if (!FindThemedComponent()) {
				return;
			}

			ThemeManager.ThemeEntry entry = _currentTheme.GetEntry(targetGroup.value);
			if (entry == null) {
				// A target group that is missing from the active theme stops the update with an
				// exception rather than being skipped.
				throw new Exception("Unknown target group : " + targetGroup);
			}
			currentEntry = entry;

			Color newColor = entry.color;
			if (!useColorAlpha) {
				// Keeps the component's own alpha: an entry color of (1,0,0,1) over an existing
				// alpha of 0.5 sets (1,0,0,0.5).
				newColor.a = ((Color) _colorProperty.GetValue(_themedComponent, null)).a;
			}
			_colorProperty.SetValue(_themedComponent, newColor, null);
		}

		private ThemeManager.Theme _currentTheme;
		private bool _eventBound;
		private PropertyInfo _colorProperty;
		private Component _themedComponent;
	}
}
