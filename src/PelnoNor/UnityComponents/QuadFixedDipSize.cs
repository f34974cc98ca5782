using UnityEngine;
using PelnoNor.Utils;

namespace PelnoNor.UnityComponents
{
	/// <summary>
	/// Adjusts local scale of this object to get a fixed size in dips.
	/// </summary>
	public class QuadFixedDipSize : MonoBehaviour
	{
		public Camera targetCamera;
		public float dipWidth = 100;
		public float dipHeight = 100;

		void Start()
		{
			if (ScreenSizeObserver.current != null)
			{
				ScreenSizeObserver.current.SizeChanged += UpdateSize;
			}
			UpdateSize();
		}

		void OnDestroy()
		{
			if (ScreenSizeObserver.current != null)
			{
				ScreenSizeObserver.current.SizeChanged -= UpdateSize;
			}
		}

		public void UpdateSize()
		{
			transform.localScale = ScreenUtils.DipToWorldUnits(targetCamera, new Vector2(dipWidth, dipHeight));
		}
	}
}
