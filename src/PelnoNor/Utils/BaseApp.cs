/*
 * Root component for each app. Awake publishes the instance in the static current, applies
 * frame-rate and input settings, and spawns the AppStats and UnityMainThreadDispatcher objects.
 * When the current platform has a remote-settings app ID, Awake also builds LRRemoteSettings over
 * a prefs store, and Start then asks it to fetch.
 */
using PelnoNor.BrareLinServer;
using UnityEngine;

namespace PelnoNor.Utils
{
	public class BaseApp : MonoBehaviour
	{
		public static BaseApp current;
		private const string RemoteSettingsPrefsName = "adl_rms";

		/// <summary>
		/// Remote settings can be used on every platform supported by the server.
		/// It can also use a different version of an application on each platform.
		/// </summary>
		[Tooltip("The app identifier (package name on android, App ID on iOS, ...).")]
		public MultiStoreString appIdentifier;
		public MultiStoreString remoteSettingsAppId;
		private string _uniqueDeviceId;

		[Header("Configuration")]
		public int frameRate = 60;
		private float _normalizedUniqueDeviceId = -1;

		public LRRemoteSettings remoteSettings { get; private set; }

		public float normalizedUniqueDeviceId
		{
			get
			{
				// -1 marks the value as not yet computed. The seed is the hash of the device ID,
				// and the result feeds the centile that LRRemoteSettings sends.
				if (_normalizedUniqueDeviceId < 0)
				{
					int hash = uniqueDeviceId.GetHashCode();
					var random = new ADRandom(hash);
					_normalizedUniqueDeviceId = (float)random.NextDouble();
				}

				return _normalizedUniqueDeviceId;
			}
		}

		public string uniqueDeviceId
		{
			get
			{
				if (_uniqueDeviceId == null)
				{
					_uniqueDeviceId = SystemInfo.deviceUniqueIdentifier;
				}
				return _uniqueDeviceId;
			}
		}

		public virtual bool useMultiTouch { get { return false; } }

		protected virtual void Awake()
		{
			// Must come first: the LRRemoteSettings constructor below reads
			// BaseApp.current.normalizedUniqueDeviceId, and LRServerApi starts its coroutines on
			// current.
			current = this;
			Application.targetFrameRate = frameRate;
			Input.simulateMouseWithTouches = true;
			Input.multiTouchEnabled = useMultiTouch;

			useGUILayout = false;
			new GameObject("AppStats").AddComponent<AppStats>();
			new GameObject("UnityMainThreadDispatcher").AddComponent<UnityMainThreadDispatcher>();

			if (!string.IsNullOrEmpty(remoteSettingsAppId.currentPlatformValue))
			{
				remoteSettings = new LRRemoteSettings(new ES2Prefs(RemoteSettingsPrefsName, ES2Prefs.EncryptionType.None)
				{
					IgnoreIOExceptions = true
				}, remoteSettingsAppId.currentPlatformValue);
			}
		}

		protected virtual void Start()
		{
			if (remoteSettings != null)
			{
				// FetchAndUpdate returns without a request if the last fetch is less than 12 hours
				// old.
				remoteSettings.FetchAndUpdate();
			}
		}
	}
}
