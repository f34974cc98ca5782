/*
 * Shows a smoothed frame rate in a sibling Text. Each frame stores its rounded instantaneous FPS
 * in a 30-slot ring buffer, and every updateInterval seconds the text shows the integer average of
 * the buffer.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class FPSCounter : MonoBehaviour
{
    public bool hideOnReleaseBuild = true;
    public float updateInterval = 0.5f;
    
    private Text _text;
    private int[] _fpsValues;
    private int _valuesIndex;
    private float _nextUpdateIn;
    
    void Start()
    {
        _text = GetComponent<Text>();
        _fpsValues = new int[30];
        _nextUpdateIn = updateInterval;
    }

    void Update()
    {
        var fpsValue = (int) Mathf.Round(1f / Time.deltaTime);
        _fpsValues[_valuesIndex++] = fpsValue;
        if (_valuesIndex >= _fpsValues.Length) _valuesIndex = 0;

        _nextUpdateIn -= Time.deltaTime;
        if (_nextUpdateIn <= 0)
        {
            // Integer division truncates, so a sum of 1795 over 30 slots shows 59.
            var averageFps = _fpsValues.Sum() / _fpsValues.Length;
            _text.text = $"FPS : {averageFps}";
            _nextUpdateIn = updateInterval;
        }
    }
}
