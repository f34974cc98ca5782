/*
 * Runs the start screen: it applies cached ad settings at once, then fetches ad settings from the
 * server and, if they arrive, validates, stores and reapplies them. Independently, a progress bar
 * fills each frame, and after five seconds the screen switches to scene 1 whether or not the
 * server has answered. Ad IDs reach AdsAdmobScript and AdsFANScript through SetId, and the mode
 * reaches AdsController through SetModeActive, so those instances must exist before Start runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

public class BeginScenceController : MonoBehaviour
{
    
    /// <summary>
    /// Set in Awake to the latest instance; nothing here clears it.
    /// </summary>
    public static BeginScenceController _instance = null;
    public static bool isViewedAds = false;

    bool isConfiguredAds;


    bool isNextPage;
    private string _admobBanner;
    private string _admobInter;

    private string _fbBanner;
    private string _fbInter;
    private int _modeActive;
    private float _loadingTime;
    public Transform loadingScreen;

    // keys

    private int adsRate;
    private int adsClickRate;
    private int firstAds;

    [SerializeField]
    private Image _imgBg;
    [SerializeField]
    private GameObject _titleObject;

    [SerializeField]
    private Image _imgBar;
    [SerializeField]
    private GameObject _gamePlay;
    /// <summary>
    /// Expected ID lengths; ApplyNewConfig treats a value of any other length as invalid.
    /// </summary>
    private int _lengthAdmob = 38;
    private int _lengthFacebook = 33;

    /// <summary>
    /// Seconds before leaving for the next scene.
    /// </summary>
    private float _maxTimeWait = 5f;

    private void Awake()
    {
        isConfiguredAds = false;
        isNextPage = false;
        _loadingTime = 0;
        _instance = this;
    }

    IEnumerator Start()
    {
        // Cached values are applied first so the ad scripts have IDs even if the request fails or
        // is slow.
        LoadOldConfig();
        yield return StartCoroutine(LoadAdsConfig());
    }

    public int GetCurrentAdsRate()
    {
        return adsRate;
    }

    public int GetCurrentAdsClickRate()
    {
        return adsClickRate;
    }

    void LoadOldConfig()
    {
        _admobBanner = PlayerPrefs.GetString("CONFIG_ADMOB_BANNER", "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX");
        _admobInter = PlayerPrefs.GetString("CONFIG_ADMOB_INTER", "ca-app-pub-XXXXXXXXXXXXXXXX/YYYYYYYYYY");

        _fbBanner = PlayerPrefs.GetString("CONFIG_fb_BANNER", "XXXXXXXXXXXXXXXX_XXXXXXXXXXXXXXXX");
        _fbInter = PlayerPrefs.GetString("CONFIG_fb_INTER", "XXXXXXXXXXXXXXXX_YYYYYYYYYYYYYYYY");

        _modeActive = PlayerPrefs.GetInt("CONFIG_MODE_ACTIVE", 0);
        adsRate = PlayerPrefs.GetInt("ADS_RATE", 0);
        firstAds = PlayerPrefs.GetInt("FIRST_ADS", 0);
        adsClickRate = PlayerPrefs.GetInt("ADS_CLICK_RATE", 0);


        AdsAdmobScript.instance.SetId(_admobBanner, _admobInter);
        AdsFANScript.instance.SetId(_fbBanner, _fbInter);
        AdsController.instance.SetModeActive(_modeActive);
    }

    
    IEnumerator LoadAdsConfig()
    {
        yield return StartCoroutine(HTTPControllerScript.GetAdsConfig((string result) =>
        {
            Debug.Log(result + " result");

            // An empty reply, or one containing "false" anywhere, leaves the cached settings in
            // place.
            if (string.IsNullOrEmpty(result) || result.Contains("false"))
            {
            }
            else
            {
                SimpleJSON.JSONNode jsonNodeAdsConfig = SimpleJSON.JSON.Parse(result);

                // Every backslash is removed from the IDs before their lengths are checked.
                _admobBanner = jsonNodeAdsConfig["banner"].Value.Replace("\\", string.Empty);
                _admobInter = jsonNodeAdsConfig["int"].Value.Replace("\\", string.Empty);

                _fbBanner = jsonNodeAdsConfig["fb_banner"].Value.Replace("\\", string.Empty);
                _fbInter = jsonNodeAdsConfig["fb_int"].Value.Replace("\\", string.Empty);
                _modeActive = jsonNodeAdsConfig["active"].AsInt;

                adsRate = jsonNodeAdsConfig["ads_rate"].AsInt;
                adsClickRate = jsonNodeAdsConfig["ads_click"].AsInt;
                firstAds = jsonNodeAdsConfig["first_ads"].AsInt;


                ApplyNewConfig();
            }
        }));
    }

    void ApplyNewConfig()
    {
        // Each ID follows the same order: keep and store the server value if its length matches,
        // else reload the cached value, else use the built-in default. For example, a 37-character
        // banner ID is discarded in favour of the stored one.
        if (_admobBanner.Length.Equals(_lengthAdmob))
        {
            PlayerPrefs.SetString("CONFIG_ADMOB_BANNER", _admobBanner);
        }
        else
        {
            _admobBanner = PlayerPrefs.GetString("CONFIG_ADMOB_BANNER");
            if (!_admobBanner.Length.Equals(_lengthAdmob))
            {
                _admobBanner = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";
            }
        }

        if (_admobInter.Length.Equals(_lengthAdmob))
        {
            PlayerPrefs.SetString("CONFIG_ADMOB_INTER", _admobInter);
        }
        else
        {
            _admobInter = PlayerPrefs.GetString("CONFIG_ADMOB_INTER");
            if (!_admobInter.Length.Equals(_lengthAdmob))
            {
                _admobInter = "ca-app-pub-XXXXXXXXXXXXXXXX/YYYYYYYYYY";
            }
        }
        AdsAdmobScript.instance.SetId(_admobBanner, _admobInter);

        if (_fbBanner.Length.Equals(_lengthFacebook))
        {
            PlayerPrefs.SetString("CONFIG_fb_BANNER", _fbBanner);
        }
        else
        {
            _fbBanner = PlayerPrefs.GetString("CONFIG_fb_BANNER");
            if (!_fbBanner.Length.Equals(_lengthFacebook))
            {
                _fbBanner = "XXXXXXXXXXXXXXXX_XXXXXXXXXXXXXXXX";
            }
        }

        if (_fbInter.Length.Equals(_lengthFacebook))
        {
            PlayerPrefs.SetString("CONFIG_fb_INTER", _fbInter);
        }
        else
        {
            _fbInter = PlayerPrefs.GetString("CONFIG_fb_INTER");
            if (!_fbInter.Length.Equals(_lengthFacebook))
            {
                _fbInter = "XXXXXXXXXXXXXXXX_YYYYYYYYYYYYYYYY";
            }
        }

        AdsFANScript.instance.SetId(_fbBanner, _fbInter);

        // Numeric settings are stored without any check, so the server values replace the cached
        // ones as given.
        PlayerPrefs.SetInt("CONFIG_MODE_ACTIVE", _modeActive);
        PlayerPrefs.SetInt("ADS_RATE", adsRate);
        PlayerPrefs.SetInt("ADS_CLICK_RATE", adsClickRate);
        PlayerPrefs.SetInt("FIRST_ADS", firstAds);

        AdsController.instance.SetModeActive(_modeActive);

        isConfiguredAds = true;
    }

    private void LateUpdate()
    {
        _loadingTime += Time.deltaTime;
        // The fill reaches 5/6 (about 0.83) at the five-second switch, not 1.
        _imgBar.fillAmount = _loadingTime / (_maxTimeWait + 1f);
        // isNextPage makes the switch happen once, even though LateUpdate keeps running during the
        // half-second wait.
        if (_loadingTime > _maxTimeWait && !isNextPage)
        {
            isNextPage = true;
            if (AdsController.instance != null)
            {
                // Clears the interstitial flag before leaving; this step is skipped if no
                // AdsController exists.
                AdsController.instance.isShowInterstitial = false;
            }
            StartCoroutine(NextPage());
        }
    }

    IEnumerator NextPage()
    {
        yield return new WaitForSeconds(0.5f);
        LoadScene();
    }

    void LoadScene()
    {
        // Loads by build index 1, so the build order decides the next scene.
        SceneManager.LoadScene(1);
    }
}
