/*
 * Shows the rate prompt with a scale-in animation and records the player's answer through
 * BaseService events and PopupRateOptions. Every choice, and the back key, ends with the same
 * shrink-and-deactivate animation.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class RateController : MonoBehaviour
{
	[SerializeField]
	private Transform _myBorder;

	public Transform reviewPanel;
	[SerializeField]
	private Button[] stars;
	public Sprite activeStarSprite, inactiveStarSprite;

	void OnEnable()
	{
		_myBorder.localScale = Vector3.one * 0.3f; 
		_myBorder.DOScale(1, 0.25f).SetEase(Ease.OutBack).OnComplete(OnCompleteShow);
	}
	void OnCompleteShow()
	{
		_myBorder.localScale = Vector3.one; 
	}
 
	/// <summary>
	/// Button ids: 0 is "later" and passes true to PopupRateOptions, while 1 and 2 pass false; only
	/// 1 also calls RateMe.
	/// </summary>
	public void BtnClick(int id)
	{
		switch (id)
		{
			case 0:
				//Later Btn
				BaseService.LogEvent("RateMeLater");
				BaseService._instance.PopupRateOptions(true);

				EndPopup();
				break;
			case 1:
				//Yes Btn
				BaseService.LogEvent("RateMeYes");
				BaseService._instance.PopupRateOptions(false);
				BaseService.RateMe();
				EndPopup();
				break;
			case 2:
				//No Btn
				BaseService.LogEvent("RateMeNo");
				BaseService._instance.PopupRateOptions(false);

				EndPopup();
				break;

		}
		EndPopup();
	}

	/// <summary>
	/// starIndex is zero-based, so Rate(3) lights buttons 0 to 3, which is four stars, and
	/// takes the RateMe path logged as 4-5 stars. Rate(2) or lower opens reviewPanel instead, and
	/// both paths save "Rated" as "true".
	/// </summary>
	public void Rate(int starIndex)
	{
		for (int i = 0; i < stars.Length; i++)
		{
			if (i <= starIndex)
			{
				if (activeStarSprite != null)
				{
					stars[i].image.sprite = activeStarSprite;
				}
				else
				{
					stars[i].image.color = Color.yellow;
				}
			}
			else
			{
				if (inactiveStarSprite != null)
				{
					stars[i].image.sprite = inactiveStarSprite;
				}
				else
				{
					stars[i].image.color = Color.white;
				}
			}
		}

		if (starIndex >= 3)
		{
			BaseService.LogEvent("RateMeYes");

			BaseService._instance.PopupRateOptions(false);
			BaseService.RateMe();
			BaseService.LogEvent("4-5_STARS_CLICKED");
			PlayerPrefs.SetString("Rated", "true");
			EndPopup();
		}
		else
		{

			BaseService.LogEvent("RateMeNo");
			BaseService._instance.PopupRateOptions(false);
			reviewPanel.gameObject.SetActive(true);
			PlayerPrefs.SetString("Rated", "true");
			BaseService.LogEvent("1-3_STARS_CLICKED");
			EndPopup();
		}
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			EndPopup();
		}

	}

	void EndPopup()
	{
		_myBorder.DOScale(0.3f, 0.3f).SetEase(Ease.InOutBack).OnComplete(DeActivePanel);
	}

	void DeActivePanel()
	{
		gameObject.SetActive(false);
	}
}
