/*
 * Shows or hides the loading overlay, which DialogScreen toggles around interstitial ads.
 */
using UnityEngine;

public class DialogLoadingContainerHandler : MonoBehaviour {

    public RectTransform contentContainer;
    public RectTransform loadingContainer;

    public void ShowLoadingContainer(bool show)
    {
        loadingContainer.gameObject.SetActive (show);
    }
}
