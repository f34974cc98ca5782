using System;
using System.Collections.Generic;
using PelnoNor.Utils;

namespace PelnoNor.BrareLinServer
{
	/// <summary>
	/// Provides primitives to display info messages from the apps server.
	/// </summary>
	public class LRInfoMessageManager
	{
		public event Action NewMessageToDisplay;

		private const string URL_AllMessagesByAppId = "messages/app/{0}";
		private const string PrefKeyLaunchCount = "launch_count";
		private const string PrefKeyViewCountPrefix = "vc_";
		private const string PrefKeyPreventFutureDisplays = "pfd_";

		private readonly string AppId;
		private readonly ES2Prefs _prefs;
		private InfoMessage _waitingMessage;

		public LRInfoMessageManager(ES2Prefs prefs, string appId)
		{
			_prefs = prefs;
			AppId = appId;
		}

		/// <summary>
		/// Call this on each app start for first-display-after-launch count to be operational.
		/// </summary>
		public void IncrementLaunchCount()
		{
			int launchCount = _prefs.Get(PrefKeyLaunchCount, 0);
			_prefs.Set(PrefKeyLaunchCount, launchCount + 1);
		}

		/// <summary>
		/// Queries available info messages from server.
		/// One or more <see cref="NewMessageToDisplay"/> events may be raised in response to this call.
		/// On each such event, <see cref="PopNextMessageToDisplay"/> returns an non-null object.
		/// </summary>
		/// <param name="languageCode">Language code, default is TwoLetterISOLanguageName (ex : "en", "fr", ...).</param>
		public void CheckForUpdates(string languageCode, bool includeDebug = false)
		{
			if (includeDebug)
			{
				UnityEngine.Debug.LogWarning("[LRInfoMessageManager] Checking updates including debug!");
			}

			if (AppId != null)
			{
				string url = string.Format(URL_AllMessagesByAppId, AppId);
				var query = new Dictionary<string, object>
				{
					{"version", 2},
					{"lang", languageCode}
				};
				if (includeDebug)
				{
					query.Add("debug", "1");
				}

				LRServerApi.MakeRequest<InfoMessageList>(url, query, messageList => PushFirstValidMessage(messageList.messages));
			}
		}

		private bool CanDisplayMessage(InfoMessage message)
		{
			if (_prefs.Get(PrefKeyPreventFutureDisplays + message.id, false))
			{
				return false;
			}

			int launchCount = _prefs.Get(PrefKeyLaunchCount, 0);
			int viewCount = _prefs.Get(PrefKeyViewCountPrefix + message.id, 0);
			return launchCount >= message.first_display_after_launches && viewCount < message.max_view_count;
		}

		private void PushFirstValidMessage(IEnumerable<InfoMessage> messages)
		{
			foreach (InfoMessage message in messages)
			{
				if (CanDisplayMessage(message))
				{
					MakeActionFunctions(message);
					_waitingMessage = message;
					if (NewMessageToDisplay != null)
					{
						NewMessageToDisplay();
					}
					break;
				}
			}
		}

		private void MakeActionFunctions(InfoMessage message)
		{
			foreach (InfoMessage.ActionItem item in message.actions)
			{
				InfoMessage.ActionItem localAction = item;
				localAction.actionFunc = () =>
				{
					switch (localAction.target_type)
					{
						case "download":
							UnityEngine.Application.OpenURL(PlatformUtils.GetAppStoreURL(localAction.target));
							break;
						case "open_url":
							UnityEngine.Application.OpenURL(localAction.target);
							break;
					}
					if (localAction.prevents_future_displays)
					{
						_prefs.Set(PrefKeyPreventFutureDisplays + message.id, true);
					}
				};
			}
		}

		/// <summary>
		/// Fetches info message which must be displayed.
		/// </summary>
		/// <returns>Info message to display, or null if none.</returns>
		public InfoMessage PopNextMessageToDisplay ()
		{
			if (_waitingMessage == null)
			{
				return null;
			}
			string viewCountPrefKey = PrefKeyViewCountPrefix + _waitingMessage.id;
			int viewCount = _prefs.Get(viewCountPrefKey, 0);

			_prefs.Set(viewCountPrefKey, viewCount + 1);
			InfoMessage result = _waitingMessage;
			_waitingMessage = null;
			return result;
		}
	}
}
