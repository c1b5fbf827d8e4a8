using System;
using UnityEngine;

namespace Colorful
{
    /// <summary>
    /// CLib
    /// </summary>
    public static class CLib
    {
        /// <summary>
        /// A quarter turn in radians, about 1.5708.
        /// </summary>
        public const float PI_2 = Mathf.PI / 2f;
        /// <summary>
        /// A full turn in radians, about 6.2832.
        /// </summary>
        public const float PI2 = Mathf.PI * 2f;

        /// <summary>
        /// Fractional part of x. I.E. x - floor(x)
        /// 
        /// Unlike the HLSL version, x can be negative: Frac floors toward negative infinity, so
        /// Frac(-0.25) returns 0.75.
        /// </summary>
        public static float Frac(float f) { return f - Mathf.Floor(f); }

        /// <summary>
        /// Checks if the current color space is linear.
        /// </summary>
        public static bool IsLinearColorSpace() { return QualitySettings.activeColorSpace == ColorSpace.Linear; }
        /// <summary>
        /// Determines whether source is approximately the specified distance about.
        /// </summary>
        /// <param name="source">Source.</param>
        /// <param name="about">About.</param>
        /// <param name="range">Range.</param>
        public static bool Approximately(float source, float about, float range = 0.0001f) { return Mathf.Abs(source - about) < range; }
    }
}
