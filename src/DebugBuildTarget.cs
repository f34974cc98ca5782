/*
 * Writes a fixed build label into the Text component on Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugBuildTarget : MonoBehaviour {

	// Use this for initialization
	void Start () {
        var text = GetComponent<Text>();
        text.text = "Google Play Build";
    }
	
}
