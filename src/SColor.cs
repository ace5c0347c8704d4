/*
 * Maps SColorEnum to Unity's built-in colors.
 */
using UnityEngine;

namespace SYDENOR
{
    public class SColor
    {
        public static Color GetColor(SColorEnum color)
        {
            switch (color)
            {
                case SColorEnum.Black:
                    return Color.black;
                case SColorEnum.Blue:
                    return Color.blue;
                case SColorEnum.Green:
                    return Color.green;
                case SColorEnum.Red:
                    return Color.red;
                case SColorEnum.Yellow:
                    return Color.yellow;
                case SColorEnum.White:
                    return Color.white;
            }
            // Any value not listed falls back to white.
            return Color.white;
        }
    }
}
