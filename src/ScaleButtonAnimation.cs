/*
 * Scales a button up to 1.2 over 0.1 s when pressed and back to 1 when released. If a tween is
 * still running, it is reversed instead of starting another, and onComplete clears _tween.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ScaleButtonAnimation : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    private const float duration = 0.1f;
    private AbstractGoTween _tween;

    public void OnPointerDown(PointerEventData e)
    {
        if (_tween != null) {
            _tween.reverse();
            return;
        }
        _tween = Go.to(transform, duration, new GoTweenConfig()
            .onComplete(t => { _tween = null; })
            .scale(1.2f, false));
    }

    public void OnPointerUp(PointerEventData e)
    {
        if (_tween != null) {
            _tween.reverse();
            return;
        }
        _tween = Go.to(transform, duration, new GoTweenConfig()
            .onComplete(t => {
                _tween = null;
            })
            .scale(1f, false));
    }
}
