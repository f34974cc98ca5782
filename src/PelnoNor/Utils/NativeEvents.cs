using System;
using UnityEngine;

namespace PelnoNor.Utils
{
	/// <summary>
	/// Receives the Android side's messages; unityBridge is the native banner bridge once it has been
	/// set (UnityBridgeSet), null until then.
	/// </summary>
	public class NativeEvents : MonoBehaviour
	{
		public interface IUnityBridge
		{
			void RequestAdBannerHeight(Action<int> callback);
			void RemoveBannerAds();
		}

		public event Action UnityBridgeSet;

		public IUnityBridge unityBridge { get; private set; }
	}
}
