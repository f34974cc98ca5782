/*
 * A short message over the screen: Show activates it and hides it again after displayDuration.
 */
using UnityEngine;

public class ToastNotification : MonoBehaviour
{
    public float displayDuration = 3f;

    public void Show()
    {
        gameObject.SetActive(true);
        CancelInvoke("Hide");
        Invoke("Hide", displayDuration);
    }

    private void Hide()
    {
        gameObject.SetActive(false);
    }
}
