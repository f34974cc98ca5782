using System;
using UnityEngine;

namespace PelnoNor.ScreenSystem
{
	/// <summary>
	/// A screen or popup run by the ScreenManager: active only while shown, it gets OnFirstLoad once,
	/// then OnAppearing/OnAppeared on each show and OnDisappearing when it goes away.
	/// </summary>
	public abstract class GUIScreen : MonoBehaviour
	{
		private bool _loaded;

		public bool isAppearing { get; private set; }
		public bool isDisappearing { get; private set; }

		/// <summary>
		/// Such a screen is not put on the back stack when another one replaces it.
		/// </summary>
		public virtual bool ScreenIgnoresBackStack { get { return false; } }

		protected virtual void Awake() { }
		protected virtual void Start() { }
		protected virtual void OnFirstLoad() { }
		protected virtual void OnAppearing(object objParam) { }
		protected virtual void OnAppeared() { }
		protected virtual void OnDisappearing() { }

		/// <summary>
		/// Runs the show or hide transition, then calls done (here at once).
		/// </summary>
		protected virtual void Animate(bool show, Action done)
		{
			done();
		}

		internal void Show(object objParam)
		{
			gameObject.SetActive(true);
			if (!_loaded)
			{
				_loaded = true;
				OnFirstLoad();
			}
			isDisappearing = false;
			isAppearing = true;
			OnAppearing(objParam);
			Animate(true, () =>
			{
				isAppearing = false;
				OnAppeared();
			});
		}

		internal void Hide()
		{
			isAppearing = false;
			isDisappearing = true;
			OnDisappearing();
			Animate(false, () =>
			{
				isDisappearing = false;
				gameObject.SetActive(false);
			});
		}

		// A popup that closes itself (SetActive(false)) leaves the manager's popup list.
		private void OnDisable()
		{
			if (ScreenManager.current != null)
			{
				ScreenManager.current.RemovePopup(this);
			}
		}
	}
}
