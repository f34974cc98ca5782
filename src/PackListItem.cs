/*
 * Fills one pack list entry from a pack and the player's total stars. A pack is locked when that
 * total is below its unlock threshold, unless the all-access pass is owned. Locked entries show a
 * lock, the stars still needed and desaturated, darker colors. Unlocked entries show stars earned,
 * percent solved and a progress pie. Awake must cache the Button before SetClickAction or
 * UpdateContent runs.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using PelnoNor.Utils;
using GarleVia.Libraries.Flow3D;

public class PackListItem : MonoBehaviour
{
	public float pieBackgroundBrightness;
	public float pieForegroundBrightness;
	public float titleBrightness = 1f;
	public float lockedColorSaturation;
	public float lockedColorCircleBrightness;

	public bool showMaxStars = true;
	
	public Text textTitle;
	public Text textDescription;
	public Text textStars;
	public Text textPercent;
	public Image imageBackground;
	public Image imagePieBackground;
	public Image imagePieProgress;
	public Image imageStar;
	public Image imageLock;

	private Button _button;
	private UnityEngine.Events.UnityAction _buttonListener;

	void Awake()
	{
		_button = GetComponent<Button>();
	}

	public void SetClickAction(UnityEngine.Events.UnityAction action)
	{
		// Removes the earlier listener, so repeated calls leave only the newest action attached.
		if (_buttonListener != null)
			_button.onClick.RemoveListener(_buttonListener);

		_button.onClick.AddListener(action);
		_buttonListener = action;
	}


	public void UpdateContent(int totalStars, LevelPacks.Entry pack)
	{
		var locked = totalStars < pack.StarsToUnlock && !PurchaseManager.current.hasAllAccessPass;
		imageStar.gameObject.SetActive(!locked);
		imageLock.gameObject.SetActive(locked);
		// Rich text is turned on only for the color tag in the locked message.
		textDescription.supportRichText = locked;
		_button.interactable = !locked;

		var actualPackColor = pack.Color.BrightnessMul(titleBrightness);
		var bgCircleColor = pack.Color.BrightnessMul(pieBackgroundBrightness);
		var progressCircleColor = pack.Color.BrightnessMul(pieForegroundBrightness);

		var backgroundColor = actualPackColor;

		if (locked)
		{
			// With StarsToUnlock 30 and 12 stars, the message shows 18.
			textDescription.text = string.Format(ScriptLocalization.Format.Get_Stars_To_Unlock, "<color=#FFF>" + (pack.StarsToUnlock - totalStars) + "</color>");
			textStars.text = string.Empty;
			textPercent.text = string.Empty;
			imagePieProgress.fillAmount = 0;
			backgroundColor = actualPackColor.SaturationMul(lockedColorSaturation);
			bgCircleColor = bgCircleColor.SaturationMul(lockedColorSaturation).BrightnessMul(lockedColorCircleBrightness);
			progressCircleColor = progressCircleColor.SaturationMul(lockedColorSaturation).BrightnessMul(lockedColorCircleBrightness);
		}
		else
		{
			var solved = PlayerProgressManager.current.GetLevelSolvedCount(pack.Sku);
			var stars = PlayerProgressManager.current.GetStarsCount(pack.Sku);
			var ratio = (float)solved / pack.LevelCount;

			// With 7 of 12 levels solved, 0.583 rounds to 58, which shows as "58 %", and the pie
			// fills to 0.58.
			var percent = Mathf.RoundToInt(ratio * 100f);

			textTitle.color = pack.Color;
			textDescription.text = pack.Description;
			textStars.text = stars + (showMaxStars ? (" / " + (pack.LevelCount * App.StarsPerLevel)) : string.Empty);
			// A fully solved pack shows 100 without the percent sign.
			textPercent.text = percent < 100 ? (percent + " %" ) : "100";

			imagePieProgress.fillAmount = percent / 100f;
		}

		textTitle.text = pack.Title;
		textTitle.color = actualPackColor;

		imageBackground.color = backgroundColor;
		imagePieBackground.color = bgCircleColor;
		imagePieProgress.color = progressCircleColor;
	}
}
