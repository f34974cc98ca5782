/*
 * Converts between pixels, dips (1/160 inch) and the world units of an orthographic camera. The
 * screen DPI is read once and cached.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace PelnoNor.Utils
{
	public static class ScreenUtils
	{
		private static float _screenDpi;
		private static float _screenDpiFactor;

		public static float ScreenDpi
		{
			get
			{
				// A value of 1 or less counts as unknown, so the code tries Screen.dpi, then the
				// Android density, then 160.
				if (_screenDpi <= 1)
				{
					_screenDpi = Screen.dpi;
					if (_screenDpi <= 1)
					{
						_screenDpi = DisplayMetricsAndroid.DensityDPI;
					}
					if (_screenDpi <= 1)
					{
						_screenDpi = 160;
					}
				}
				return _screenDpi;
			}
		}

		public static float ScreenDpiFactor
		{
			get
			{
				// At 480 dpi the factor is 3, so 100 dips are 300 pixels.
				_screenDpiFactor = ScreenDpi / 160;
				return _screenDpiFactor;
			}
		}

		public static Vector2 screenSizeDip { get { return new Vector2(Screen.width / ScreenDpiFactor, Screen.height / ScreenDpiFactor); } }

		public static Vector2 GetOrthographicCameraWorldSize(Camera camera)
		{
			float ortho = camera.orthographicSize * 2;
			// With orthographicSize 5 the height is 10. On a 1920x1080 screen with rect height 1,
			// the width is 10*1920/1080, about 17.8.
			float width = ortho * Screen.width / (Screen.height * camera.rect.height);
			return new Vector2(width, ortho);
		}

		public static float DipToPixels(float dips)
		{
			return dips * ScreenDpiFactor;
		}

		public static float PixelToDips(float pixels)
		{
			return pixels / ScreenDpiFactor;
		}

		public static float DipToWorldUnits(Camera camera, float dips)
		{
			return PixelToWorldUnits(camera, dips * ScreenDpiFactor);
		}

		public static Vector2 DipToWorldUnits(Camera camera, Vector2 v)
		{
			return PixelToWorldUnits(camera, v * ScreenDpiFactor);
		}

		public static float PixelToWorldUnits(Camera camera, float pixels)
		{
			// Scales by the camera's visible height over the screen height: with orthographicSize
			// 5 and a 1000-pixel screen, 300 pixels become 3 units.
			return pixels * (camera.orthographicSize * 2) / Screen.height;
		}

		public static Vector2 PixelToWorldUnits(Camera camera, Vector2 v)
		{
			return new Vector2(PixelToWorldUnits(camera, v.x), PixelToWorldUnits(camera, v.y));
		}

		public static bool IsPointerOverUIObject()
		{
			// Checks the mouse pointer, then the first touch by finger ID. Needs an active
			// EventSystem.
			return EventSystem.current.IsPointerOverGameObject() || (Input.touchCount > 0 && EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId));
		}
	}
}
