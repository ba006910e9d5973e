using System;
using UnityEngine;

namespace CalveDex.Utilities
{
    public static class MathHelper
    {
        /// <summary>The value rounded to the given number of decimals (halves away from zero), as the stat screens show it.</summary>
        public static float RoundToDecimals(this float value, int decimals)
        {
            return (float)Math.Round(value, decimals, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Maps a value of the range [fromMin, fromMax] linearly onto [toMin, toMax].
        /// </summary>
        public static float Map(float fromMin, float fromMax, float toMin, float toMax, float value)
        {
            return toMin + (value - fromMin) * (toMax - toMin) / (fromMax - fromMin);
        }

        /// <summary>The vector rotated counterclockwise by the given angle in degrees.</summary>
        public static Vector2 RotateByDegrees(Vector2 vector, float degrees)
        {
            float radians = degrees * Mathf.Deg2Rad;
            float sin = Mathf.Sin(radians);
            float cos = Mathf.Cos(radians);

            return new Vector2(vector.x * cos - vector.y * sin, vector.x * sin + vector.y * cos);
        }
    }
}
