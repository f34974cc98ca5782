/*
 * Sends GET requests to the apps server and passes the JSON-decoded reply to a callback.
 * MakeRequest runs the coroutine on BaseApp.current, so a BaseApp must have run Awake first. The
 * callback is skipped on a network error, when decoding throws, or when decoding yields null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using PelnoNor.Utils;
using UnityEngine;

namespace PelnoNor.BrareLinServer
{
	public class LRServerApi
	{
		public static string BaseServerApiURL = "https://apps-server.example/api/";

		public static void MakeRequest<T>(string subUrl, Dictionary<string, object> queryArgs, Action<T> onComplete) where T : class
		{
			BaseApp.current.StartCoroutine(MakeRequest_Coroutine(subUrl, queryArgs, onComplete));
		}

		public static IEnumerator MakeRequest_Coroutine<T>(string subUrl, Dictionary<string, object> queryArgs, Action<T> onComplete) where T : class
		{
			var queryString = new StringBuilder("?");
			if (queryArgs != null)
			{
				foreach (var keyVal in queryArgs)
				{
					queryString.Append(WWW.EscapeURL(keyVal.Key)).Append('=').Append(WWW.EscapeURL(keyVal.Value.ToString())).Append('&');
				}
			}
			// Drops the trailing '&', or the lone '?' when there are no arguments: {version: 2,
			// lang: "en"} gives "?version=2&lang=en".
			queryString.Length--;

			string url = BaseServerApiURL + subUrl + queryString;
			var www = new WWW(url);
			yield return www;

			if (string.IsNullOrEmpty(www.error))
			{
				T resultObj = null;
				try
				{
					resultObj = JsonUtility.FromJson<T>(www.text);
				}
				catch (Exception e)
				{
					CrashReporter.ReportAsNonFatal(e);
				}
				if (!ReferenceEquals(resultObj, null))
				{
					onComplete(resultObj);
				}
			}
			www.Dispose();
		}
	}
}
