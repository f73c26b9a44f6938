/*
 * Computes a color's grey intensity as the truncated mean of red, green and blue, ignoring alpha.
 */
using System;
using System.Linq;
using System.Windows.Media;
using System.Drawing;

namespace JalvaVik.Extensions
{
    public static class ColorEX
    {
        public static byte GetIntensity(this System.Drawing.Color a_input)
        {
            return (byte)Math.Max(0, Math.Min(255, (a_input.R + a_input.G + a_input.B) / 3));
        }
    }
}
