using System;
using UnityEngine;

namespace GarleVia.Libraries.Utils
{
    /// <summary>
    /// A colour as hue, saturation and brightness, each from 0 to 1.
    /// </summary>
    public struct HSBColor
    {
        public float h;
        public float s;
        public float b;

        public HSBColor(float h, float s, float b)
        {
            this.h = h;
            this.s = s;
            this.b = b;
        }

        public Color ToColor()
        {
            return new Color(Channel(5), Channel(3), Channel(1));
        }

        // n is 5 for red, 3 for green and 1 for blue
        private float Channel(int n)
        {
            float k = (n + h * 6f) % 6f;
            return b - b * s * Math.Max(0f, Math.Min(Math.Min(k, 4f - k), 1f));
        }
    }
}
