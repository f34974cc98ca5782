/*
 * Destroys the listed scene objects in Awake, before any Start runs. The release list is cleared
 * only when Debug.isDebugBuild is false, and the outside-of-editor list only outside the editor.
 */
using UnityEngine;

/// <summary>
/// Helper class to clean up the build from unnecessary game objects.
/// </summary>
public class BuildManager : MonoBehaviour
{
    public GameObject[] removedInReleaseBuild;
    public GameObject[] removedOutsideOfEditor;
    public GameObject[] removedInWinRT;
    public GameObject[] removedInAmazonBuild;

    void Awake()
    {
        if (!Debug.isDebugBuild)
        {
            foreach (GameObject o in removedInReleaseBuild)
            {
                Destroy(o);
            }
        }

#if !UNITY_EDITOR
        foreach (GameObject o in removedOutsideOfEditor)
        {
            Destroy(o);
        }
#endif
    }

    void Start()
    {
    }
}
