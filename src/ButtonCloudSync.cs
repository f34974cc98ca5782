/*
 * Draws a cloud sync toggle from two flags. The background color follows isOn, and at most one of
 * the on, off and loading icons is shown, with loading hiding both others.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonCloudSync : MonoBehaviour
{
    public Image imageOn;
    public Image imageOff;
    public Image imageLoading;

    public Image toggleBackground;
    public Color toggleColorOn;
    public Color toggleColorOff;

    private bool _isOn;
    private bool _isLoading;

    public bool isOn
    {
        get { return _isOn; }
        set
        {
            // Setting the current value again returns early and skips the redraw.
            if (_isOn == value)
            {
                return;
            }

            _isOn = value;
            UpdateToggleGraphics();
        }
    }

    public bool isLoading
    {
        get { return _isLoading; }
        set
        {
            if (_isLoading == value)
            {
                return;
            }

            _isLoading = value;
            UpdateToggleGraphics();
        }
    }

    void Awake()
    {
        // Both flags start false, so the off icon and off color show until a setter changes them.
        UpdateToggleGraphics();
    }

    private void UpdateToggleGraphics()
    {
        toggleBackground.color = _isOn ? toggleColorOn : toggleColorOff;
        imageOn.gameObject.SetActive(!_isLoading && _isOn);
        imageOff.gameObject.SetActive(!_isLoading && !_isOn);
        imageLoading.gameObject.SetActive(_isLoading);
    }
}
