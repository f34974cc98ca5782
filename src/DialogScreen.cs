/*
 * Base class for dialogs. It finds optional loading and background handlers on its own GameObject
 * and hides the loading overlay whenever the dialog appears. It also offers a helper that shows an
 * interstitial ad, keeps the dialog from being closed while it loads, and then closes the dialog.
 */
using I2.Loc;
using PelnoNor.ScreenSystem;
using PelnoNor.Utils;
using UnityEngine;
using UnityEngine.UI;
using System;
using PelnoNor.Ads;

public class DialogScreen : TweenFadeGUIScreen
{

    // Permet de contrôler le fade out du background ainsi que de le dévérouiller pour permettre
    // de fermer le dialog en tapant sur le background
    protected DialogLoadingContainerHandler loadingContainerHandler;
    protected DialogBackgroundHandler backgroundHandler;

    protected override void Awake()
    {
        base.Awake();
        // Either handler may be missing; OnAppearing checks for that but
        // DismissAndShowInterstitialIfReady does not, so dialogs that use the helper need both
        // components.
        loadingContainerHandler = GetComponent<DialogLoadingContainerHandler>();
        backgroundHandler = GetComponent<DialogBackgroundHandler>();
    }

    override protected void OnAppearing(object objParam)
    {
        base.OnAppearing(objParam);
        if (loadingContainerHandler != null)
        {
            loadingContainerHandler.ShowLoadingContainer(false);
        }
    }

    // Common dialog behavior: prevent user from closing the dialog while interstitial is loading, and dismiss
    // it as soon as the interstitial is closed
    // Also calls an optional callback
    protected void DismissAndShowInterstitialIfReady(Action onFinished = null)
    {        
		Debug.Log("dismiss and show inster !");
        AdsManager.current.ShowInterstitialIfReady(() =>
            {
                backgroundHandler.dismissOnClick = false;
                loadingContainerHandler.ShowLoadingContainer(true);
            },
            () =>
            {
                backgroundHandler.dismissOnClick = true;
                loadingContainerHandler.ShowLoadingContainer(false);
                ScreenManager.current.NavigateBack();

                if (onFinished != null) {
                    onFinished();
                }
            }
            );
    }
}
