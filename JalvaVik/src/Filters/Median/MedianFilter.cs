/*
 * Replaces each pixel with the per-channel median of a square neighbourhood around it, and maps
 * edge positions through Modulus with the image size. The Color[,] overload finds all three
 * medians by counting values in 256-bin histograms and returns a new, fully opaque grid. The
 * ImageData overload collects and sorts the window's values, takes the middle one, and writes only
 * the selected channel into a result built from the input's GetData().
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Media.Media3D;
using System.Linq.Expressions;

using System.Drawing.Imaging;
using ETMath.Extensions;

namespace JalvaVik.Filters.Median
{
    /// <summary>
    /// Provides a median filter class with a method to run the filter.
    /// </summary>
    public class MedianFilter
    {
        #region methods

        /// <summary>
        /// Runs the median filter.
        /// </summary>
        /// <param name="a_color_data">The color data to filter.</param>
        /// <param name="a_aperture">The width and height of the filter window.</param>
        /// <returns>Returns a new color array.</returns>
        public static Color[,] RunFilter(Color[,] a_color_data, int a_aperture) 
        {
            Color[,] l_result_data = new Color[a_color_data.GetUpperBound(0) + 1, a_color_data.GetUpperBound(1) + 1];

            Size l_aperture = new Size(a_aperture, a_aperture);

            for (int i = 0; i <= a_color_data.GetUpperBound(0); i++)
            {
                for (int j = 0; j <= a_color_data.GetUpperBound(1); j++)
                {
                    // Fresh histograms are made for every pixel. There are 256 bins because each
                    // channel value is a byte from 0 to 255.
                    int[] l_reds = new int[256]; int[] l_greens = new int[256]; int[] l_blues = new int[256];
                    // The window covers a_aperture/2 cells on either side, so its side is always
                    // odd: an aperture of 3 gives 9 samples. The upper bound of l uses Width where
                    // the lower uses Height, which is the same value because the Size is square.
                    for (int k = i - l_aperture.Width / 2; k <= i + l_aperture.Width / 2; k++)
                    {
                        for (int l = j - l_aperture.Height / 2; l <= j + l_aperture.Width / 2; l++) 
                        {
                            int l_mod_i = k.Modulus(a_color_data.GetUpperBound(0) + 1);
                            int l_mod_j = l.Modulus(a_color_data.GetUpperBound(1) + 1);

                            l_reds[a_color_data[l_mod_i, l_mod_j].R]++;
                            l_greens[a_color_data[l_mod_i, l_mod_j].G]++;
                            l_blues[a_color_data[l_mod_i, l_mod_j].B]++;  
                        }
                    }

                    int l_red_c = 0; int l_green_c = 0; int l_blue_c = 0;
                    int l_median_red = 0; int l_median_green = 0; int l_median_blue = 0;
                    bool l_red_searching = true;
                    bool l_blue_searching = true;
                    bool l_green_searching = true;

                    // The bins are walked upward and the first bin whose running count passes the
                    // threshold is taken; the flags stop later bins from overwriting it. For reds
                    // {0,0,0,50,50,90,200,200,255}, the count is 3 after bin 0 and 5 after bin 50,
                    // so the median is 50.
                    for (int k = 0; k < 256; k++) 
                    {
                        l_red_c += l_reds[k];
                        // The running count must pass floor(w*h/2). For a 3x3 aperture that is 4,
                        // so the fifth-smallest of the 9 values, the middle one, is picked.
                        if ((int)(l_aperture.Width * l_aperture.Height / 2.0) < l_red_c && l_red_searching) 
                        {
                            l_median_red = k;
                            l_red_searching = false;
                        }

                        l_green_c += l_greens[k];
                        if ((int)(l_aperture.Width * l_aperture.Height / 2.0) < l_green_c && l_green_searching) 
                        {
                            l_median_green = k;
                            l_green_searching = false;
                        }

                        l_blue_c += l_blues[k];
                        if ((int)(l_aperture.Width * l_aperture.Height / 2.0) < l_blue_c && l_blue_searching) 
                        {
                            l_median_blue = k;
                            l_blue_searching = false;
                        }
                    }
                    // The three-argument FromArgb gives alpha 255, so the source alpha is not
                    // kept.
                    l_result_data[i, j] = Color.FromArgb(l_median_red, l_median_green, l_median_blue);
                }
            }
            
            return l_result_data;
        }

        /// <summary>
        /// Runs the median filter.
        /// </summary>
        /// <param name="a_color_data">The image data to filter.</param>
        /// <param name="a_color_channel">The color channel which is written to the result.</param>
        /// <param name="a_aperture">The width and height of the filter window.</param>
        /// <returns>Returns a new ImageData object.</returns>
        public static ImageData RunFilter(ImageData a_color_data, ImageData.ColorChannel a_color_channel, int a_aperture)
        {
            ImageData l_result_data = new ImageData(a_color_data.GetData());

            Size l_aperture = new Size(a_aperture, a_aperture);

            // The lists are allocated once and cleared for each pixel, so their storage is reused
            // across the whole image.
            List<int> l_r_values = new List<int>();
            List<int> l_g_values = new List<int>();
            List<int> l_b_values = new List<int>();

            for (int i = 0; i <= a_color_data.RawData.GetUpperBound(0); i++)
            {
                for (int j = 0; j <= a_color_data.RawData.GetUpperBound(1); j++)
                {
                    l_r_values.Clear();
                    l_g_values.Clear();
                    l_b_values.Clear();

                    // The window side is 2 * (a_aperture / 2) + 1. That is always odd, so an
                    // aperture of 4 samples 5x5 and the sorted lists always have a single middle
                    // element.
                    for (int k = i - l_aperture.Width / 2; k <= i + l_aperture.Width / 2; k++)
                    {
                        for (int l = j - l_aperture.Height / 2; l <= j + l_aperture.Width / 2; l++)
                        {
                            int l_mod_i = k.Modulus(a_color_data.RawData.GetUpperBound(0) + 1);
                            int l_mod_j = l.Modulus(a_color_data.RawData.GetUpperBound(1) + 1);

                            l_r_values.Add(a_color_data.RawData[l_mod_i, l_mod_j, 0]);
                            l_g_values.Add(a_color_data.RawData[l_mod_i, l_mod_j, 1]);
                            l_b_values.Add(a_color_data.RawData[l_mod_i, l_mod_j, 2]);
                        }
                    }

                    // After an ascending sort, Count / 2 indexes the middle element. For 9 samples
                    // that is index 4, the fifth smallest.
                    l_r_values.Sort();
                    l_g_values.Sort();
                    l_b_values.Sort();

                    // A value of a_color_channel other than RED, GREEN or BLUE writes nothing for
                    // this pixel.
                    switch (a_color_channel) 
                    {
                        case (ImageData.ColorChannel.RED):
                            l_result_data.RawData[i, j, 0] = (byte)l_r_values[l_r_values.Count / 2];
                            break;
                        case (ImageData.ColorChannel.GREEN):
                            l_result_data.RawData[i, j, 1] = (byte)l_g_values[l_g_values.Count / 2];
                            break;
                        case (ImageData.ColorChannel.BLUE):
                            l_result_data.RawData[i, j, 2] = (byte)l_b_values[l_b_values.Count / 2];
                            break;
                    }
                }
            }

            return l_result_data;
        }

        #endregion

    }
}
