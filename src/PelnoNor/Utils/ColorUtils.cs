using System.Globalization;
using UnityEngine;

namespace PelnoNor.Utils
{
	/// <summary>
	/// Colour helpers; brightness and saturation are those of the HSB model (brightness is the largest
	/// channel), changed with the hue kept.
	/// </summary>
	public static class ColorUtils
	{
		public static Color GetColorBlend(Color a, Color b, float ratio)
		{
			return a + (b - a) * ratio;
		}

		/// <summary>
		/// Parses "RRGGBB" or "RRGGBBAA", with or without a leading '#'.
		/// </summary>
		public static Color ParseHex(string hex)
		{
			hex = hex.TrimStart('#');
			uint value = uint.Parse(hex, NumberStyles.HexNumber);
			if (hex.Length <= 6)
			{
				value = (value << 8) | 0xFF;
			}
			return new Color32((byte) (value >> 24), (byte) (value >> 16), (byte) (value >> 8), (byte) value);
		}

		public static string HexValue(this Color color)
		{
			Color32 c = color;
			return c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2");
		}

		public static Color Alpha(this Color color, float alpha)
		{
			return new Color(color.r, color.g, color.b, alpha);
		}

		public static Color Brightness(this Color color, float brightness)
		{
			float max = MaxChannel(color);
			brightness = Mathf.Clamp01(brightness);
			return max > 0
				? new Color(color.r * brightness / max, color.g * brightness / max, color.b * brightness / max, color.a)
				: new Color(brightness, brightness, brightness, color.a);
		}

		public static Color BrightnessMul(this Color color, float factor)
		{
			return color.Brightness(MaxChannel(color) * factor);
		}

		public static Color SaturationMul(this Color color, float factor)
		{
			float max = MaxChannel(color);
			float min = Mathf.Min(color.r, Mathf.Min(color.g, color.b));
			if (max > min)
			{
				// saturation is kept at most 1
				factor = Mathf.Min(factor, max / (max - min));
			}
			return new Color(max - (max - color.r) * factor, max - (max - color.g) * factor, max - (max - color.b) * factor, color.a);
		}

		private static float MaxChannel(Color color)
		{
			return Mathf.Max(color.r, Mathf.Max(color.g, color.b));
		}
	}
}
