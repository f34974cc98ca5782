using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PelnoNor.ScreenSystem
{
	/// <summary>
	/// Shows one screen at a time, chosen by type among the screens under this object (kept inactive
	/// until shown), with popups over it. The first screen child is shown at start. Leaving a screen
	/// puts it with its parameter on the back stack, unless it ignores the back stack; NavigateBack
	/// closes the top popup or returns to the last screen on the stack. Android's back key goes back,
	/// and with nothing to go back to it opens the exit popup.
	/// </summary>
	public class ScreenManager : MonoBehaviour
	{
		public static ScreenManager current;

		[Tooltip("Shown by the back key when there is nothing to go back to.")]
		public GameObject exitPopup;

		[Tooltip("Popups outside the screen system that take the back key themselves.")]
		public GameObject[] selfClosingPopups = new GameObject[0];

		public event Action<GUIScreen, GUIScreen> ScreenDidChange;

		public GUIScreen displayedScreen { get; private set; }

		private GUIScreen[] _screens;
		private object _displayedParam;
		private readonly Stack<KeyValuePair<GUIScreen, object>> _backStack = new Stack<KeyValuePair<GUIScreen, object>>();
		private readonly List<GUIScreen> _popups = new List<GUIScreen>();
		private bool _started;

		private void Awake()
		{
			current = this;
			_screens = GetComponentsInChildren<GUIScreen>(true);
		}

		private void Start()
		{
			ChangeScreen(_screens[0], null);
		}

		private void Update()
		{
			if (!_started)
			{
				// screens the scene holds active (the level browser) have run Start: they hide until shown
				_started = true;
				foreach (var screen in _screens)
					if (screen != displayedScreen && !_popups.Contains(screen))
						screen.gameObject.SetActive(false);
			}
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				if (_popups.Count == 0 && _backStack.Count == 0)
				{
					// only with nothing open over the screen: a popup that closes itself on the back key
					// (the rate or rename popup, a board the rename popup reopened) takes it
					if (exitPopup != null && !exitPopup.activeSelf && !selfClosingPopups.Any(p => p.activeInHierarchy)
						&& !_screens.Any(s => s != displayedScreen && s.gameObject.activeSelf))
					{
						exitPopup.SetActive(true);
					}
				}
				else
				{
					NavigateBack();
				}
			}
		}

		public void GoToScreen<T>(object param) where T : GUIScreen
		{
			if (displayedScreen != null && !displayedScreen.ScreenIgnoresBackStack)
			{
				_backStack.Push(new KeyValuePair<GUIScreen, object>(displayedScreen, _displayedParam));
			}
			ChangeScreen(_screens.OfType<T>().First(), param);
		}

		public void ShowPopup<T>(object param) where T : GUIScreen
		{
			var popup = _screens.OfType<T>().First();
			_popups.Remove(popup);
			_popups.Add(popup);
			popup.transform.SetAsLastSibling();
			popup.Show(param);
		}

		public void NavigateBack()
		{
			if (_popups.Count > 0)
			{
				var popup = _popups[_popups.Count - 1];
				_popups.Remove(popup);
				popup.Hide();
			}
			else if (_backStack.Count > 0)
			{
				var previous = _backStack.Pop();
				ChangeScreen(previous.Key, previous.Value);
			}
		}

		internal void RemovePopup(GUIScreen popup)
		{
			_popups.Remove(popup);
		}

		private void ChangeScreen(GUIScreen screen, object param)
		{
			while (_popups.Count > 0)
			{
				NavigateBack();
			}
			var previous = displayedScreen;
			if (previous != null)
			{
				previous.Hide();
			}
			displayedScreen = screen;
			_displayedParam = param;
			screen.Show(param);
			if (ScreenDidChange != null)
			{
				ScreenDidChange(previous, screen);
			}
		}
	}
}
