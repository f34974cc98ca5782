/*
 * Shows a spinner briefly before an interstitial: after 0.5 seconds it asks AdsController to show
 * the ad, and it hides itself when the ad opens or closes, or after 1.5 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingPanel : MonoBehaviour {

	[SerializeField]
	private Image _myBG;
	[SerializeField]
	private Image _imgCircle;
	[SerializeField]
	private Canvas _canvasImg;
	public static LoadingPanel instance;
	private float _countTime;
	private bool isCalledShowAds;
	// Use this for initialization
	void Awake(){
		instance = this;
		// Starts hidden; enabling it later triggers OnEnable.
		gameObject.SetActive(false);
	}

    void OnEnable()
    {
		_countTime = 0;
		isCalledShowAds = false;
		AdsController.OnInterstitialOpening += AdsController_OnInterstitialOpening;
		AdsController.OnInterstitialClosed += AdsController_OnInterstitialClosed;
		// With no interstitial ready, it starts a load and hides at once instead of waiting.
		if(!AdsController.instance.isLoadedInterstitial){
			AdsController.instance.LoadInterstitial(false);
			gameObject.SetActive(false);
		}
    }

    void OnDisable()
    {
		// Unsubscribing here keeps handlers from stacking across enable cycles.
		AdsController.OnInterstitialOpening -= AdsController_OnInterstitialOpening;
		AdsController.OnInterstitialClosed -= AdsController_OnInterstitialClosed;
    }

	void AdsController_OnInterstitialOpening()
	{
		gameObject.SetActive(false);
	}

	void AdsController_OnInterstitialClosed()
	{
		gameObject.SetActive(false);
	}


	void LateUpdate(){
		// Turns 5 degrees per frame.
		_imgCircle.transform.Rotate(0,0,5f);
		_countTime += Time.deltaTime;
		if(!isCalledShowAds && _countTime >= 0.5f){
			AdsController.instance.ShowInterstitial();
			isCalledShowAds = true;
		}
		if(_countTime >= 1.5f){
				AdsController.instance.isShowInterstitial = false;
			gameObject.SetActive(false);
		}
	}
}
