/*
 * Closes the current screen when its background is tapped, unless dismissOnClick is off, as
 * DialogScreen sets it while an interstitial is pending.
 */
using PelnoNor.ScreenSystem;
using UnityEngine;
using UnityEngine.EventSystems;


public class DialogBackgroundHandler : MonoBehaviour, IPointerClickHandler
{

    public bool dismissOnClick = true;

    public void OnPointerClick(PointerEventData eventData)
    {
        if (dismissOnClick)
        {
            ScreenManager.current.NavigateBack();
        }
    }
}
