/*
 * Publishes the attached camera through the static current instance. It runs the animated
 * background only while the game is hidden, and because Start hides the game, the animation begins
 * at once.
 */
using UnityEngine;

/// <summary>
/// A component that holds the main camera and starts or stops
/// the animated background depending on whether the game is shown.
/// </summary>
public class CameraManager : MonoBehaviour
{
    public static CameraManager current;

    public Camera mainCamera { get; private set; }
    public Camera gameCamera;

    void Awake()
    {
        current = this;
        mainCamera = GetComponent<Camera>();
    }

    void Start()
    {
        ShowGame(false);
    }

    public void ShowGame(bool show)
    {
		// When there are no animated pipes, the call does nothing.
		if (App.current.animatedPipes == null) return;

        if (!show)
        {
            App.current.animatedPipes.StartAnimating();
        }
        else
        {
            App.current.animatedPipes.Stop();
        }
    }
}
