// Stands in for Unity's Java bridge (UnityEngine.AndroidJavaObject, AndroidJavaClass, AndroidJavaProxy) and the
// device behind it: it answers the Java calls the game makes (activity, display metrics from Screen.dpi,
// logcat, the cross-promotion plugin, which has no ads here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        readonly string className;
        readonly Dictionary<string, object> fields = new Dictionary<string, object>();

        /// <summary>
        /// The constructor arguments are ignored, and no Java object is made.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Only fields written by a stubbed call such as getMetrics exist; any other name throws
        /// KeyNotFoundException.
        /// </summary>
        public T Get<T>(string fieldName) => (T)fields[fieldName];
        public T GetStatic<T>(string fieldName) => (T)Answer(fieldName, null);
        public void Call(string methodName, params object[] args) => Answer(methodName, args);
        public T Call<T>(string methodName, params object[] args) => (T)Answer(methodName, args);
        public void CallStatic(string methodName, params object[] args) => Answer(methodName, args);
        public T CallStatic<T>(string methodName, params object[] args) => (T)Answer(methodName, args);

        object Answer(string member, object[] args)
        {
            switch (className + "." + member)
            {
                case "com.unity3d.player.UnityPlayer.currentActivity": return new AndroidJavaObject("android.app.Activity");
                case "android.app.Activity.getWindowManager": return new AndroidJavaObject("android.view.WindowManager");
                case "android.view.WindowManager.getDefaultDisplay": return new AndroidJavaObject("android.view.Display");
                case "android.view.Display.getMetrics":
                    ((AndroidJavaObject)args[0]).fields["densityDpi"] = Mathf.RoundToInt(Screen.dpi);
                    return null;
                case "android.util.Log.i":
                    Debug.Log(args[0] + ": " + args[1]);
                    return 0;
                case "CrossAdsNative.isHaveAds": return false;
                case "CrossAdsNative.Load": case "CrossAdsNative.Show": case "CrossAdsNative.LoadAndShow": return null;
            }
            throw new InvalidOperationException("java: no member " + className + "." + member);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }

    public class AndroidJavaProxy
    {
        /// <summary>
        /// The interface name is ignored, and nothing is bound to Java.
        /// </summary>
        public AndroidJavaProxy(string javaInterface)
        {
        }
    }
}
