/*
 * Shows a server-supplied info message full screen. OnAppearing fills the title, body and button
 * from the message, takes the title color from a hex flag and centers the body when a flag is set.
 * The OK button runs the message's first action, if there is one, and then the caller's
 * actionAfter callback.
 */
using System;
using PelnoNor.Utils;
using UnityEngine;
using UnityEngine.UI;
using PelnoNor.ScreenSystem;
using I2.Loc;
using PelnoNor;

public class ScreenInfoMessageFullscreen : TweenFadeGUIScreen
{
  private const string FlagCenterText = "center_text";
  private const string FlagTitleColor = "title_color";

  public Text textTitle;
  public Text textMessage;
  public Button buttonOK;
  public Text textButtonOK;

  public Color defaultTitleColor = Color.white;

  private Parameter _param;

  public sealed class Parameter
  {
    public PelnoNor.BrareLinServer.InfoMessage message;
    public Action actionAfter;
  }
    
    /// <summary>
    /// Always true, so this screen stays out of the back stack.
    /// </summary>
    public override bool ScreenIgnoresBackStack
    {
        get
        {
            return true;
        }
    }
    
  protected override void OnFirstLoad()
  {
    // Added once, but reads _param at click time, so it always acts on the latest shown message.
    buttonOK.onClick.AddListener(() =>
    {
      if(_param.message.actions.Count > 0)
        _param.message.actions[0].actionFunc();

      if(_param.actionAfter != null)
        _param.actionAfter();
    });
  }

  protected override void OnAppearing(object objParam)
  {
    _param = (Parameter) objParam;

    var message = _param.message;
    App.current.screenTitle = String.Empty;

    var titleColorValue = message.GetFlag(FlagTitleColor);
    textTitle.text = message.title;
    // Without a title_color flag, defaultTitleColor is used.
    textTitle.color = (titleColorValue == null
      ? defaultTitleColor
      : ColorUtils.ParseHex(titleColorValue));

    textMessage.text = message.description;
    // Label of the first action, or the localized OK when the message has no actions.
    textButtonOK.text = message.actions.Count > 0 ? message.actions[0].label : ScriptLocalization.OK;

    textMessage.alignment = message.HasFlag(FlagCenterText) ? TextAnchor.MiddleCenter : TextAnchor.MiddleLeft;
  }
}
