/*
 * Compares Screen.width and Screen.height with the last size seen and raises SizeChanged when
 * either differs. Update checks every frame, a caller can check at once, and FireSizeChanged
 * raises the event without any change.
 */
using System;
using UnityEngine;

namespace PelnoNor.Utils
{
	/// <summary>
	/// Tells when the screen size changes (tested each frame, or on request).
	/// </summary>
	public class ScreenSizeObserver : MonoBehaviour
	{
		public static ScreenSizeObserver current;

		public event Action SizeChanged;

		private int _width, _height;

		private void Awake()
		{
			current = this;
			// The size at Awake is the starting point, so no event fires for the size the app
			// starts with.
			_width = Screen.width;
			_height = Screen.height;
		}

		private void Update()
		{
			TestScreenChanged();
		}

		public void TestScreenChanged()
		{
			if (Screen.width != _width || Screen.height != _height)
			{
				_width = Screen.width;
				_height = Screen.height;
				FireSizeChanged();
			}
		}

		public void FireSizeChanged()
		{
			if (SizeChanged != null)
			{
				SizeChanged();
			}
		}
	}
}
