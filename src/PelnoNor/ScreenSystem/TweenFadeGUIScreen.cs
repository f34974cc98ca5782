using System;
using UnityEngine;

namespace PelnoNor.ScreenSystem
{
	/// <summary>
	/// A screen that fades in and out through the alpha of its CanvasGroup (GoKit tween).
	/// </summary>
	public class TweenFadeGUIScreen : GUIScreen
	{
		public float fadeDuration = 0.2f;

		private CanvasGroup _canvasGroup;
		private AbstractGoTween _fadeTween;

		protected override void Awake()
		{
			base.Awake();
			_canvasGroup = GetComponent<CanvasGroup>();
			if (_canvasGroup == null)
			{
				_canvasGroup = gameObject.AddComponent<CanvasGroup>();
			}
		}

		protected override void Animate(bool show, Action done)
		{
			// A screen shown again while fading out (or the reverse) drops the running fade.
			if (_fadeTween != null)
			{
				_fadeTween.destroy();
			}
			if (show)
			{
				_canvasGroup.alpha = 0f;
			}
			_fadeTween = Go.to(_canvasGroup, fadeDuration, new GoTweenConfig().floatProp("alpha", show ? 1f : 0f).onComplete(t =>
			{
				_fadeTween = null;
				done();
			}));
		}
	}
}
