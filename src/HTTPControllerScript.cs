/*
 * Talks to the game server: ads config, leaderboard score submission, rename, the more-games list
 * and banner view logs. Each coroutine hands the reply text to its callback, or an empty string
 * when the request fails. The player is known to the server by its device id.
 */
using System;
using System.Collections;
using UnityEngine;

public class HTTPControllerScript
{
    /// <summary>
    /// Base URL of the game server; routes are appended to it.
    /// </summary>
    public static string BaseURL = "https://game-server.example/";

    public static IEnumerator GetAdsConfig(Action<string> callback)
    {
        return Request("ads-config", null, callback);
    }

    public static IEnumerator GetMoreGame(Action<string> callback)
    {
        return Request("more-games", null, callback);
    }

    public static IEnumerator SubmitScore(int score, string name, int modeId, Action<string> callback)
    {
        WWWForm form = PlayerForm(modeId);
        form.AddField("name", name);
        form.AddField("score", score.ToString());
        return Request("submit-score", form, callback);
    }

    public static IEnumerator ChangeName(string name, int modeId, Action<string> callback)
    {
        WWWForm form = PlayerForm(modeId);
        form.AddField("name", name);
        return Request("change-name", form, callback);
    }

    public static IEnumerator LogViewBanner(int code, string idGame)
    {
        WWWForm form = new WWWForm();
        form.AddField("code", code.ToString());
        form.AddField("id", idGame);
        return Request("log-view-banner", form, null);
    }

    static WWWForm PlayerForm(int modeId)
    {
        WWWForm form = new WWWForm();
        form.AddField("device", SystemInfo.deviceUniqueIdentifier);
        form.AddField("mode", modeId.ToString());
        return form;
    }

    static IEnumerator Request(string route, WWWForm form, Action<string> callback)
    {
        WWW www = form == null ? new WWW(BaseURL + route) : new WWW(BaseURL + route, form);
        yield return www;

        if (callback != null)
        {
            callback(string.IsNullOrEmpty(www.error) ? www.text : string.Empty);
        }
    }
}
