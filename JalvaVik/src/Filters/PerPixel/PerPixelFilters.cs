using System;
using System.Linq;
using System.Drawing;

using JalvaVik.Extensions;

namespace JalvaVik.Filters.PerPixel
{
    /// <summary>
    /// Provides filters which work in a per pixel basis.
    /// </summary>
    public static class PerPixelFilters 
    {
        /// <summary>
        /// Returns the inverse of the input pixel.
        /// </summary>
        public static Color Invert(Color a_input, object a_argument) 
        {
            // XOR with 255 flips every bit of a byte channel, which equals 255 minus the value.
            // For example, R=200 becomes 55. Alpha is carried over unchanged.
            return Color.FromArgb(a_input.A, a_input.R ^ 255, a_input.G ^ 255, a_input.B ^ 255);
        }

        /// <summary>
        /// Sets the saturation of pixel (absolute).
        /// </summary>
        public static Color SetSaturation(Color a_input, object a_argument) 
        {
            // A null argument returns the pixel as is. Any other argument must be a boxed float,
            // because the unboxing cast throws on a boxed int or double.
            if (a_argument == null) 
            {
                return a_input;
            }
            else 
            {
                HSLColor l_hsl = HSLColor.FromRGB(a_input);
                l_hsl.Saturation = (float)a_argument;

                return l_hsl.RGB;
            }
        }

        /// <summary>
        /// Adjusts the saturation of pixel a_input (relative to current saturation).
        /// </summary>
        public static Color AdjustSaturation(Color a_input, object a_argument) 
        {
            if (a_argument == null) 
            {
                return a_input;
            }
            else 
            {
                HSLColor l_hsl = HSLColor.FromRGB(a_input);
                // Relative change: the current saturation is multiplied by the argument, so 0.5
                // halves it and 1.0 leaves it unchanged.
                l_hsl.Saturation = l_hsl.Saturation * (float)a_argument;

                return l_hsl.RGB;
            }
        }

        /// <summary>
        /// Sets the luminance of a_input to a_argument (absolute).
        /// </summary>
        public static Color SetLuminance(Color a_input, object a_argument) 
        {
            if (a_argument == null) 
            {
                return a_input;
            }
            else 
            {
                HSLColor l_hsl = HSLColor.FromRGB(a_input);
                // The argument must be a boxed float and replaces the luminance outright.
                l_hsl.Luminance = (float)a_argument;

                return l_hsl.RGB;
            }
        }

        /// <summary>
        /// Adjusts the Luminance of pixel a_input (relative to current luminance).
        /// </summary>
        public static Color AdjustLuminance(Color a_input, object a_argument) 
        {
            if (a_argument == null) 
            {
                return a_input;
            }
            else 
            {
                HSLColor l_hsl = HSLColor.FromRGB(a_input);
                // Relative change: 1.0 keeps the luminance, and 0 drives it to zero.
                l_hsl.Luminance = l_hsl.Luminance * (float)a_argument;

                return l_hsl.RGB;
            }
        }

        /// <summary>
        /// Sets the hue of pixel (absolute).
        /// </summary>
        public static Color SetHue(Color a_input, object a_argument) 
        {
            if (a_argument == null) 
            {
                return a_input;
            }
            else 
            {
                HSLColor l_hsl = HSLColor.FromRGB(a_input);
                // The argument must be a boxed float and replaces the hue outright.
                l_hsl.Hue = (float)a_argument;

                return l_hsl.RGB;
            }
        }

        /// <summary>
        /// Adjusts the hue of pixel a_input (relative to current hue).
        /// </summary>
        public static Color AdjustHue(Color a_input, object a_argument) 
        {
            if (a_argument == null) 
            {
                return a_input;
            }
            else 
            {
                HSLColor l_hsl = HSLColor.FromRGB(a_input);
                // The hue is scaled rather than shifted, so a factor of 1.0 is the only value that
                // keeps every pixel's hue.
                l_hsl.Hue = l_hsl.Hue * (float)a_argument;

                return l_hsl.RGB;
            }
        }

        /// <summary>
        /// Converts composite colors to their grayscale counterpart.
        /// </summary>
        public static Color GrayScale(Color a_input, object a_argument) 
        {
            // The weights sum to 1.0, so the result stays within 0..255. For example, pure red
            // (255,0,0) gives 76.
            int l_avg = (int)(a_input.R * 0.30 + a_input.G * 0.59 + a_input.B * 0.11);
            return Color.FromArgb(a_input.A, l_avg, l_avg, l_avg);
        }

        /// <summary>
        /// Allows intensity values of each color channel to be adjusted (multiplied) by a scalar.
        /// (Can also be thought of as per channel image brightening/ dimming)
        /// </summary>
        public static Color IntensityAdjustment(Color a_input, object a_argument) 
        {
            // "as float?" yields null for null or for any boxed type other than float, and those
            // fall back to 1.0, which leaves the channel unchanged. Each product is clamped to
            // 0..255, so R=200 with 1.5 gives 300, then 255.
            return Color.FromArgb(a_input.A, (int)Math.Min(255, Math.Max(0, a_input.R * ((a_argument as float?) ?? 1.0))), (int)Math.Min(255, Math.Max(0, a_input.G * ((a_argument as float?) ?? 1.0))), (int)Math.Min(255, Math.Max(0, a_input.B * ((a_argument as float?) ?? 1.0))));
        }

        /// <summary>
        /// Converts an image to sepiatone.
        /// </summary>
        public static Color SepiaTone(Color a_input, object a_argument) 
        {
            // Every row of weights sums above 1, so bright input overflows before the clamp. White
            // gives R = 255 * 1.351 ≈ 344, then 255. The inputs are never negative, so only the
            // upper bound is clamped.
            return Color.FromArgb(a_input.A,
                                  Math.Min(255, (int)((a_input.R * 0.393) + a_input.G * 0.769 + a_input.B * 0.189))
                                , Math.Min(255, (int)((a_input.R * 0.349) + a_input.G * 0.686 + a_input.B * 0.168))
                                , Math.Min(255, (int)((a_input.R * 0.272) + a_input.G * 0.534 + a_input.B * 0.131)));
        }

        /// <summary>
        /// Converts an image to just black and white (given threshold).
        /// </summary>
        public static Color BlackAndWhite(Color a_input, object a_argument) 
        {
            // A non-null argument must be a boxed int. When no argument is given, the threshold is
            // 128.
            int l_threshold = a_argument != null ? (int)a_argument : 128;

            if (a_input.GetIntensity() < l_threshold)
            {
                return Color.Black;
            }
            else 
            {
                return Color.White;
            }
        }

        /// <summary>
        /// Increases or decreases the image contrast.
        /// </summary>
        public static Color AdjustContrast(Color a_input, object a_argument) 
        {
            // The argument is a boxed int percentage. The default of 0 gives factor 1.0, 50 gives
            // 1.5, and -100 gives 0, which collapses every channel to mid grey.
            a_argument = a_argument ?? 0;
            double contrastlevel = (100.0 + (int)a_argument) / 100.0;

            // Each channel is centred on 0.5, scaled, then shifted back. For example, R=200 at 1.5
            // gives (0.784 - 0.5) * 1.5 + 0.5 ≈ 0.926, which is 236. The three-argument FromArgb
            // makes the output fully opaque.
            return Color.FromArgb((int)Math.Min(255.0, Math.Max(0.0, (((((a_input.R / 255.0) - 0.5) * contrastlevel) + 0.5) * 255.0))), (int)Math.Min(255.0, Math.Max(0.0, (((((a_input.G / 255.0) - 0.5) * contrastlevel) + 0.5) * 255.0))), (int)Math.Min(255.0, Math.Max(0.0, (((((a_input.B / 255.0) - 0.5) * contrastlevel) + 0.5) * 255.0))));
        }

        /// <summary>
        /// Applies a logrithmic transformation to the image.
        /// </summary>
        public static Color LogrithmicCompression(Color a_input, object a_argument) 
        {
            // The base defaults to 10.0, and a non-null argument must be a boxed double. The log is
            // scaled so that 255 stays 255: for example, a channel of 100 gives 2 in base 10, which
            // becomes 211. Log of 0 is negative infinity, which the Max clamps to 0. The output is
            // fully opaque.
            a_argument = a_argument ?? 10.0;
            double l_scale = 255 / Math.Log(255, (double)a_argument);
            return Color.FromArgb((byte)Math.Min(255, Math.Max(0, l_scale * Math.Log(a_input.R, (double)a_argument))), (byte)Math.Min(255, Math.Max(0, l_scale * Math.Log(a_input.G, (double)a_argument))), (byte)Math.Min(255, Math.Max(0, l_scale * Math.Log(a_input.B, (double)a_argument))));
        }
    }
}
