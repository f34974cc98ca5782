/*
 * Sets the app title to a fixed label whenever the screen appears.
 */
using PelnoNor.ScreenSystem;
using PelnoNor.Utils;
using UnityEngine;
using UnityEngine.UI;

public class EmptyScreen : TweenFadeGUIScreen
{

    protected override void OnAppearing(object objParam)
    {
        App.current.screenTitle = "Screensaver Mode";
    }
}
