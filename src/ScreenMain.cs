/*
 * Main menu screen: it hides the app's top bar while shown, can reveal a rating panel, and enables
 * the input module once the screen has appeared. Both navigation handlers first let the app show
 * any pending info message and then open either the pack list or the daily puzzle pack.
 */
using UnityEngine;
using UnityEngine.UI;
using PelnoNor;
using PelnoNor.ScreenSystem;
using PelnoNor.Utils;
using I2.Loc;

public class ScreenMain : TweenFadeGUIScreen
{
    public GameObject _panelRate;
    
  #region Screen life-cycle
    
    protected override void OnAppearing(object objParam)
    {
      App.current.showTopBar = false;
      if (BaseService._instance.isShowRatePopup())
      {
          this._panelRate.SetActive(true);
      }
    }
    
    protected override void OnAppeared()
    {
      App.current.standaloneInputModule.enabled = true;
    }
    
    protected override void OnDisappearing()
    {
      App.current.showTopBar = true;
    }
    
  #endregion

  #region Events handlers

	  public void ButtonPlay_Click()
	  {
			App.current.TryDisplayInfoMessage(() =>
			{
	      ScreenManager.current.GoToScreen<ScreenPackList>(null);
			});
	  }

	  public void OpenDailyPuzzlePack()
	  {
			App.current.TryDisplayInfoMessage(() =>
			{
	      // -1 makes the browser open at the last opened daily level.
	      ScreenManager.current.GoToScreen<ScreenLevelBrowser>(new ScreenLevelBrowser.Parameter(DailyPuzzlesManager.current.skuDailyPuzzlePack, -1));
	    });
		}
    #endregion
}
