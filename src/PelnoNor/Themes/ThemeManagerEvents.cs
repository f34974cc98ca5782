using UnityEngine;

namespace PelnoNor.Themes {

	/// <summary>
	/// Lazily instantiated soon after game start.
	/// Can't do too much otherwise it could trigger immediate instantiation of other components.
	/// </summary>
	public class ThemeManagerEvents : MonoBehaviour {

		void Awake() {
			ThemeManager.current.InitializeForPlaying();
		}

		void OnApplicationQuit() {
			ThemeManager.applicationIsQuitting = true;
		}
	}
}
