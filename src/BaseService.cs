/*
 * Kept across scenes from the loading scene. It fetches the more-games list for the exit popup,
 * drives the ads mediation (banner, and an interstitial through the loading panel) unless ads were
 * removed, decides when the main screen shows the rate popup and records the answer, and logs
 * events.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BaseService : MonoBehaviour
{
    public static BaseService _instance;
    public static bool isLog = true;

    /// <summary>
    /// The rate popup shows on every rateShowInterval-th appearance of the main screen, until it
    /// is answered with anything but "later".
    /// </summary>
    public int rateShowInterval = 3;

    internal string _dataMoreGame = string.Empty;
    internal Dictionary<string, Texture2D> _listTexture2D = new Dictionary<string, Texture2D>();

    void Awake()
    {
        if (_instance)
        {
            DestroyImmediate(gameObject);
        }
        else
        {
            DontDestroyOnLoad(gameObject);
            _instance = this;
        }
    }

    IEnumerator Start()
    {
        yield return StartCoroutine(HTTPControllerScript.GetMoreGame(result => _dataMoreGame = result));
    }

    public static void LogEvent(string eventName)
    {
        if (isLog)
        {
            Debug.Log("Event " + eventName);
        }
    }

    public static void RateMe()
    {
        Application.OpenURL("market://details?id=" + Application.identifier);
    }

    /// <summary>
    /// isHaveAds false removes ads for good: the banner is hidden and nothing shows again.
    /// </summary>
    public void ShowAds(bool isBanner, bool isInterstitial = false, bool isHaveAds = true)
    {
        if (!isHaveAds)
        {
            PlayerPrefs.SetInt(RegisterKey.IS_HAVE_ADS, 0);
        }
        if (PlayerPrefs.GetInt(RegisterKey.IS_HAVE_ADS, 1) == 0)
        {
            AdsController.instance.HideBanner();
            return;
        }
        if (isBanner)
        {
            AdsController.instance.ShowBanner();
        }
        if (isInterstitial)
        {
            LoadingPanel.instance.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// true ("later") keeps the popup coming, false stops it.
    /// </summary>
    public void PopupRateOptions(bool isShowAgain)
    {
        PlayerPrefs.SetInt(RegisterKey.IS_SHOW_RATE_POPUP, isShowAgain ? 1 : 0);
    }

    public bool isShowRatePopup()
    {
        if (PlayerPrefs.GetInt(RegisterKey.IS_SHOW_RATE_POPUP, 1) == 0)
        {
            return false;
        }
        int count = PlayerPrefs.GetInt(RegisterKey.COUNT_TIME_SHOW_RATE_POPUP, 0) + 1;
        PlayerPrefs.SetInt(RegisterKey.COUNT_TIME_SHOW_RATE_POPUP, count);
        return count % rateShowInterval == 0;
    }
}
