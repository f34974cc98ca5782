/*
 * Static helpers for platform calls: Android logging and the current activity through JNI
 * wrappers, the app version from Application.version, and popups built with MNPopup.
 */
using UnityEngine;

namespace PelnoNor.Utils
{
	public static class NativeUtils
	{
		public static NativeEvents nativeEvents;

		public static bool NativeToast(string text)
		{
			return true;
		}

		public static void NativeLog(string text)
		{
			// Writes an info-level line to Android's log under the tag "Unity-NativeLog". The
			// using block releases the Java class reference.
			using (var log = new AndroidJavaClass("android.util.Log"))
				log.CallStatic<int>("i", "Unity-NativeLog", text);
		}

		public static string AppVersionName
		{
			get
			{
				return Application.version;
			}
		}

		public static AndroidJavaObject androidActivity
		{
			get
			{
				var playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				// Reads the static currentActivity field of Unity's player class on each access.
				return playerClass.GetStatic<AndroidJavaObject>("currentActivity");
			}
		}

		public static void ShowConfirmNativeDialog(string title, string message, string ok, string cancel, System.Action<bool> onResult)
		{
			MNPopup popup = new MNPopup(title, message);
			// The ok button reports true and the cancel button reports false through the same
			// callback.
			popup.AddAction(ok, delegate
			{
				onResult(true);
			});
			popup.AddAction(cancel, delegate
			{
				onResult(false);
			});
			popup.Show();
		}

		public static void ShowNativeDialog(string title, string message, string okButtonText)
		{
			MNPopup popup = new MNPopup(title, message);
			popup.AddAction(okButtonText, delegate { });
			popup.Show();
		}

		public static void ShowNativeDialog(string message, string okButtonText)
		{
			// Passes a null title to the three-argument overload.
			ShowNativeDialog(null, message, okButtonText);
		}

		private sealed class AndroidDialogClickListener : AndroidJavaProxy
		{
			private readonly System.Action _action;

			public AndroidDialogClickListener(System.Action action)
				: base("android.content.DialogInterface$OnClickListener")
			{
				_action = action;
			}

			public void onClick(AndroidJavaObject dialog, int which)
			{
				if (_action != null)
				{
					_action();
				}
			}
		}

	}
}
