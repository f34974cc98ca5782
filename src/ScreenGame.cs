/*
 * Runs the in-game screen. On appearing it reads a Parameter and switches the HUD between the
 * normal and time-trial layouts. It then starts either a time trial or a pack level on the shared
 * GameController, shows the cube and keeps the device awake. While the screen is visible it
 * listens for sound-setting and screen-size changes, and OnDisappearing undoes each of these
 * steps, so the two must stay paired. ToggleSettings animates a collapsible settings panel, and
 * the write-only properties at the end let game code push moves, hints, timer and progress text
 * into the HUD.
 */
using UnityEngine;
using UnityEngine.UI;
using PelnoNor;
using PelnoNor.ScreenSystem;
using PelnoNor.Utils;
using I2.Loc;

public class ScreenGame : TweenFadeGUIScreen
{
  public Text textMoves;
  public Text textMovesTitle;
  public Text textBestMoves;
  public Text textTimeLeft;
  public Text textFilledPaths;
  public Text textHintsCount;
  public Button buttonPrevious;
  public Button buttonNext;

  public Image imageSettingSounds;
  public Image imageSettingLabels;
  public Image buttonSettingsImage;

  public RectTransform panelLevelSolved;
  public RectTransform panelLevelPerfect;
  
  public RectTransform panelSettings;
  public Sprite spriteSoundOn;
  public Sprite spriteSoundOff;

  /// <summary>
  /// Argument for OnAppearing: a TimeTrialTime above zero selects time-trial mode, in which Sku and
  /// Level are not read; otherwise TimeTrialLevel is not read.
  /// </summary>
  public sealed class Parameter
  {
    public readonly string Sku;
    public readonly int Level;
    public readonly int TimeTrialTime;
    public readonly int TimeTrialLevel;

    public Parameter(string sku, int level, int timeTrialTime = 0, int timeTrialLevel = 0)
    {
      Sku = sku;
      Level = level;
      TimeTrialTime = timeTrialTime;
      TimeTrialLevel = timeTrialLevel;
    }
  }

  /// <summary>
  /// Running settings-panel animation, or null when idle; the flow's completion callback clears it
  /// so the next toggle builds a fresh flow.
  /// </summary>
  private AbstractGoTween _showSettingsTween;
  
  private CanvasGroup _panelSettingsCanvasGroup;
  /// <summary>
  /// Number of buttons the panel holds, counted as its children plus one; it is the divisor for the
  /// collapsed scale.
  /// </summary>
  private int _settingsButtonCount;

  protected override void Awake()
  {
    base.Awake();

    _panelSettingsCanvasGroup = panelSettings.GetComponent<CanvasGroup>();
    _panelSettingsCanvasGroup.alpha = 0f;

    // The collapsed panel is scaled vertically to one button's height, e.g. 3 children give a
    // count of 4 and a Y scale of 0.25; starting transparent makes the first ToggleSettings call a
    // show.
    _settingsButtonCount = 1 + panelSettings.transform.childCount;
    panelSettings.localScale = new Vector3(1f, 1f / _settingsButtonCount, 1f);
  }

  protected override void OnAppearing(object objParam)
  {
    var param = (Parameter) objParam;

    GameController.current.gameObject.SetActive(true);

    // Time trial is chosen only by a positive time; zero or negative loads the given pack level.
    bool isTimeTrialMode = (param.TimeTrialTime > 0);
    SetTimeTrialMode(isTimeTrialMode);

    if (isTimeTrialMode)
    {
      GameController.current.StartTimeTrial(param.TimeTrialLevel, param.TimeTrialTime);
    }
    else
    {
      GameController.current.LoadLevel(param.Sku, param.Level);
    }

    GameController.current.ShowCube(true);
    // Keeps the display from sleeping during play; OnDisappearing restores the system setting.
    Screen.sleepTimeout = SleepTimeout.NeverSleep;

		DataManager.current.soundsEnabled.ValueChanged += UpdateSettingsPanelUi;
    ScreenSizeObserver.current.SizeChanged += OnScreenSizeChanged;
    
    // Syncs the sound and label icons once, since the handler only fires on later changes.
    UpdateSettingsPanelUi();
  }

  protected override void OnAppeared()
  {
    GameController.current.gameCube.UpdateFPS();
  }

  protected override void OnDisappearing()
  {
    GameController.current.ShowCube(false);
    GameController.current.gameObject.SetActive(false);
    Screen.sleepTimeout = SleepTimeout.SystemSetting;

    // Removes exactly the handlers added in OnAppearing so a hidden screen no longer reacts to
    // setting or size changes.
    DataManager.current.soundsEnabled.ValueChanged -= UpdateSettingsPanelUi;
    ScreenSizeObserver.current.SizeChanged -= OnScreenSizeChanged;
  }

  public void SetTimeTrialMode(bool enable)
  {
    // textBestMoves, like textFilledPaths, may be left unassigned and is null-checked; the other
    // HUD fields are used without a check.
    if (textBestMoves != null)
      textBestMoves.gameObject.SetActive(!enable);
		
    textMovesTitle.gameObject.SetActive(!enable);
    textMoves.gameObject.SetActive(!enable);

    // Going back a level is disabled in time trials; a later SetNavigationButtonsEnabled call
    // overwrites this.
    buttonPrevious.interactable = !enable;

    textTimeLeft.gameObject.SetActive(enable);
  }

  public void ToggleSound()
  {
    DataManager.current.soundsEnabled.Value = !DataManager.current.soundsEnabled.Value;
  }

  public void ToggleLabels()
  {
    DataManager.current.displayLabels.Value = !DataManager.current.displayLabels.Value;
    // Changing labels rebuilds the cube through RecreateCube rather than only updating the icon.
    RecreateCube();
  }

  public void ToggleSettings()
  {
      // A call while the animation is still running reverses it in place instead of starting a
      // second flow.
      if(_showSettingsTween != null)
      {
        _showSettingsTween.reverse();
        return;
      }
      
    const float duration = 0.3f;
    // Direction comes from the current alpha: nearly transparent (0.05 or less) means hidden, so
    // this call shows the panel.
    bool show = (_panelSettingsCanvasGroup.alpha <= 0.05f);

    GoTweenFlow flow = new GoTweenFlow(new GoTweenCollectionConfig().onComplete(t =>
          {
            _showSettingsTween = null;
          }));

    // All four tweens start at time 0 with the same duration: fade, expand or collapse to the
    // 1/_settingsButtonCount scale, gray the settings button and rotate it by -90 degrees.
    flow.insert(0f, new GoTween(_panelSettingsCanvasGroup, duration, new GoTweenConfig().floatProp("alpha", show ? 1 : 0)));
    flow.insert(0f, new GoTween(panelSettings.transform, duration, new GoTweenConfig().setEaseType(GoEaseType.CubicOut).scale(new Vector3(1f, show ? 1f : 1f / _settingsButtonCount, 1f))));
    flow.insert(0f, new GoTween(buttonSettingsImage, duration, new GoTweenConfig().colorProp("color", show ? Color.gray : Color.white)));
    flow.insert(0f, new GoTween(buttonSettingsImage.transform, duration, new GoTweenConfig().setEaseType(GoEaseType.CubicOut).localRotation(show ? Quaternion.Euler(0f, 0f, -90f) : Quaternion.identity)));
    _showSettingsTween = flow;
    _showSettingsTween.play();
  }

  private void RecreateCube()
  {
    // Called before ReloadLevel so the reload keeps the current puzzle; the panel icons are
    // refreshed afterwards because the labels setting may have changed.
    GameController.current.KeepPuzzleOnNextLoad();
    GameController.current.ReloadLevel();
    UpdateSettingsPanelUi();
  }
    
  #region Event handlers

    private void OnScreenSizeChanged()
    {
      RecreateCube();
    }
    
    private void UpdateSettingsPanelUi()
	  {
	    imageSettingSounds.sprite = (DataManager.current.soundsEnabled.Value ? spriteSoundOn : spriteSoundOff);
	    imageSettingLabels.color = (DataManager.current.displayLabels.Value ? Color.white : Color.gray);
	  }
  #endregion

  public void UpdateSolvedStatus(bool isSolved, bool isPerfect)
  {
    // A perfect result shows only the perfect panel, a plain solve only the solved panel, and an
    // unsolved level neither.
    panelLevelSolved.gameObject.SetActive((isSolved && !isPerfect));
    panelLevelPerfect.gameObject.SetActive(isPerfect);
  }

  public void SetNavigationButtonsEnabled(bool prevEnabled, bool nextEnabled)
  {
    buttonPrevious.interactable = prevEnabled;
    buttonNext.interactable = nextEnabled;
  }

  #region Screen update methods

  public int bestMoves
  {
    set
    {
      // Zero or negative shows a dash, e.g. 0 gives "Best: -" and 14 gives "Best: 14".
      if(textBestMoves != null)
        textBestMoves.text = "Best: " + ((value > 0) ? value.ToString() : "-");
    }
  }
    
    public int hintsCount
	  {
	    set
	    {
	      // Padded to two digits, e.g. 7 shows as "07".
	      textHintsCount.text = value.ToString("D2");
	    }
	  }

    public int moves
    {
        set
        {
            textMoves.text = value.ToString();
        }
    }

    public float timeLeft
    {
        set
        {
            // Rounds up, so 0:00 appears only when no time is left; e.g. 65.2 becomes 66 and shows
            // "1:06". The text turns orange at 10 seconds or less and red at 5 or less.
            int timeLeftInt = (int)Mathf.Ceil(value);
            textTimeLeft.text = (timeLeftInt / 60) + ":" + (timeLeftInt % 60).ToString("00");
            if(value > 10f)
              textTimeLeft.color = Color.white;
            else if(value > 5f)
              textTimeLeft.color = new Color(1f, 0.5f, 0f);
            else
              textTimeLeft.color = Color.red;
        }
    }

    public void SetFilledPaths(int filled, int total)
    {
      // A zero total shows a dash; e.g. 3 of 8 shows "Filled: 3/8".
      if(textFilledPaths != null)
        textFilledPaths.text = "Filled: " + ((total > 0) ? (filled + "/" + total) : "-");
    }

  #endregion


}
