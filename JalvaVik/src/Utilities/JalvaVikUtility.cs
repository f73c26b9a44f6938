/*
 * Helpers that connect System.Drawing images to the rest of the program. They turn a Bitmap into a
 * Color grid, choose a threshold by repeatedly averaging two groups of pixels, and convert a GDI+
 * Bitmap to a WPF BitmapSource.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Drawing;
using JalvaVik.Extensions;
using System.Windows.Media.Imaging;
using System.Windows;

namespace JalvaVik.Utilities
{
    public static class JalvaVikUtility
    {
        /// <summary>
        /// gdi32 export used to free the HBITMAP that GetHbitmap creates.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        public static Color[,] ToColor(Bitmap a_source)
        {
            return a_source.GetData();
        }

        public static Byte GetOptimalThreshold(Color[,] a_image_data)
        {
            // Starting from 128, each round splits the pixels at the current threshold, averages
            // each side with integer division, and takes the midpoint, stopping when the value
            // repeats. Intensities split half at 50 and half at 200 give 125 after one round; the
            // next round gives 125 again, so 125 is returned. An empty side counts as an average
            // of 0.
            int LastThreshold = 0, Threshold = 128;
            int SumK0 = 0, SumK1 = 0, CountK0 = 0, CountK1 = 0;

            while (Threshold != LastThreshold)
            {
                LastThreshold = Threshold;
                SumK0 = SumK1 = CountK0 = CountK1 = 0;

                for (int i = 0; i <= a_image_data.GetUpperBound(0); i++)
                {
                    for (int j = 0; j <= a_image_data.GetUpperBound(1); j++)
                    {
                        int TempIntensity = a_image_data[i, j].GetIntensity();

                        if (TempIntensity < LastThreshold)
                        {
                            SumK0 += TempIntensity;
                            CountK0++;
                        }
                        else
                        {
                            SumK1 += TempIntensity;
                            CountK1++;
                        }
                    }
                }

                if (CountK1 != 0) SumK1 /= CountK1;
                if (CountK0 != 0) SumK0 /= CountK0;

                Threshold = (SumK1 + SumK0) / 2;
            }

            return (byte)Math.Min(255, Math.Max(0, LastThreshold));
        }

        public static BitmapSource CreateBitmapSourceFromBitmap(Bitmap a_source_bitmap)
        {
            if (a_source_bitmap == null)
            {
                throw new ArgumentNullException("Source Bitmap is NULL");
            }

            // Locking on the bitmap makes conversions of the same bitmap, and any other code that
            // locks on it, take turns.
            lock (a_source_bitmap)
            {
                IntPtr SourceBitmap = a_source_bitmap.GetHbitmap();
                try
                {
                    return System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(SourceBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                }
                finally
                {
                    // The finally block frees the GDI handle whether the conversion returns or
                    // throws.
                    DeleteObject(SourceBitmap);
                }
            }
        } // public static BitmapSource CreateBitmapSourceFromBitmap( Bitmap a_source_bitmap )

    } // public static class JalvaVikUtility
} // namespace JalvaVik.Utilities
