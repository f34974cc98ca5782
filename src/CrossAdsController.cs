using UnityEngine;

public class CrossAdsController
{
    public static void LoadAndShow()
    {
#if UNITY_EDITOR
#elif UNITY_ANDROID
		using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity"))
			using (AndroidJavaObject pluginInstance = new AndroidJavaObject("CrossAdsNative"))
				pluginInstance.CallStatic("LoadAndShow", activity);
		}
		
#elif UNITY_IPHONE

#endif
    }
    public static void Load()
    {
#if UNITY_EDITOR
#elif UNITY_ANDROID
    using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
    {
        using (AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity"))
        using (AndroidJavaObject pluginInstance = new AndroidJavaObject("CrossAdsNative"))
            pluginInstance.CallStatic("Load", activity);
	}
    
#elif UNITY_IPHONE

#endif
    }
    public static void Show()
    {
#if UNITY_EDITOR
#elif UNITY_ANDROID
    using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
    {
        using (AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity"))
        using (AndroidJavaObject pluginInstance = new AndroidJavaObject("CrossAdsNative"))
            pluginInstance.CallStatic("Show", activity);
	}
    
#elif UNITY_IPHONE

#endif
    }
    public static bool isHaveAds()
    {
#if UNITY_EDITOR
        return true;
#elif UNITY_ANDROID
		using (AndroidJavaObject pluginInstance = new AndroidJavaObject("CrossAdsNative"))
			return pluginInstance.CallStatic<bool>("isHaveAds");
#elif UNITY_IPHONE
		return false;
#endif
        return false;
    }
}
