/*
 * Holds the game cube and shows or hides it together with the camera's game view; the cube starts
 * hidden, and the latest instance is kept in the static current.
 */
using UnityEngine;

public class BaseCubeController : MonoBehaviour
{
    public static BaseCubeController current;

    public GameCube gameCube;

    protected virtual void Awake()
    {
        current = this;
    }

    protected virtual void Start()
    {
        ShowCube(false);
    }

    public void ShowCube(bool show)
    {
        if (!show) gameCube.selectionCircle.gameObject.SetActive(false);
        gameCube.gameObject.SetActive(show);

        CameraManager.current.ShowGame(show);
    }
}
