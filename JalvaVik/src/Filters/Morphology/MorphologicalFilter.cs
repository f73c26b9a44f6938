/*
 * Grey-level erosion and dilation on each colour channel. Each output value is the minimum (erode)
 * or maximum (dilate) of the neighbours that lie under entries equal to 1 in a structuring element
 * centred on the pixel, with edge positions mapped through Modulus with the image size. Close runs
 * dilate then erode, and Open runs erode then dilate, passing the first result into the second
 * with the same element. The Color[,] methods process all three channels and return new, fully
 * opaque grids. The ImageData methods compute all three channels but write only the selected one
 * into a result built from the input's GetData(). StructuringElement supplies square elements
 * filled with 1.
 */
using System.Drawing;
using System.Windows.Media.Media3D;
using System.Linq.Expressions;

using ETMath.Extensions;

namespace JalvaVik.Filters.Morphology
{
    /// <summary>
    /// Applies morphological operations using a structuring element.
    /// </summary>
    public static class Morphology 
    {
        #region basic
        /// <summary>
        /// Erodes the image given the structuring element.
        /// </summary>
        public static Color[,] Erode(Color[,] a_color_data, int[,] a_structuring_element) 
        {
            // The result is a new grid the size of the input, and the input is only read.
            Color[,] l_result_data = new Color[a_color_data.GetUpperBound(0) + 1, a_color_data.GetUpperBound(1) + 1];

            // Element dimensions need to be odd. For a size of 2, the window spans three positions
            // (k from i-1 to i+1) and the element index reaches 2, past the end of the array, so
            // the access throws IndexOutOfRangeException.
            Size l_se_size = new Size(a_structuring_element.GetUpperBound(0) + 1, a_structuring_element.GetUpperBound(1) + 1);

            for (int i = 0; i <= a_color_data.GetUpperBound(0); i++) 
            {
                for (int j = 0; j <= a_color_data.GetUpperBound(1); j++)
                {
                    // Each minimum starts at 255, the largest byte value, so it stays 255 if no
                    // element entry equals 1.
                    byte l_min_r = 255; byte l_min_g = 255; byte l_min_b = 255;

                    for (int k = i - l_se_size.Width / 2; k <= i + l_se_size.Width / 2; k++)
                    {
                        for (int l = j - l_se_size.Height / 2; l <= j + l_se_size.Height / 2; l++)
                        {
                            // Positions past an edge, such as -1 or the image size, go through
                            // Modulus with the image size before indexing, because the array
                            // access needs an index within 0..size-1.
                            int l_mod_i = k.Modulus(a_color_data.GetUpperBound(0) + 1);
                            int l_mod_j = l.Modulus(a_color_data.GetUpperBound(1) + 1);

                            // The element index runs 0..Width-1 as k walks the window, in the same
                            // way as the convolution kernel index. The element is laid over the
                            // neighbourhood without flipping.
                            int l_se_i = k - (i - l_se_size.Width / 2);
                            int l_se_j = l - (j - l_se_size.Height / 2);

                            // Only element entries equal to exactly 1 take part, and the smallest
                            // value under them is kept. Any other value leaves that neighbour out.
                            if (a_structuring_element[l_se_i, l_se_j] == 1 && a_color_data[l_mod_i, l_mod_j].R < l_min_r)
                            {
                                l_min_r = a_color_data[l_mod_i, l_mod_j].R;
                            }

                            if (a_structuring_element[l_se_i, l_se_j] == 1 && a_color_data[l_mod_i, l_mod_j].G < l_min_g)
                            {
                                l_min_g = a_color_data[l_mod_i, l_mod_j].G;
                            }

                            if (a_structuring_element[l_se_i, l_se_j] == 1 && a_color_data[l_mod_i, l_mod_j].B < l_min_b)
                            {
                                l_min_b = a_color_data[l_mod_i, l_mod_j].B;
                            }
                        }
                    }

                    // The three-argument FromArgb gives alpha 255, so the source alpha is dropped.
                    l_result_data[i, j] = Color.FromArgb(l_min_r, l_min_g, l_min_b);
                }
            }

            return l_result_data;
        }

        /// <summary>
        /// Dilates the image given the structuring element.
        /// </summary>
        public static Color[,] Dilate(Color[,] a_color_data, int[,] a_structuring_element)
        {
            Color[,] l_result_data = new Color[a_color_data.GetUpperBound(0) + 1, a_color_data.GetUpperBound(1) + 1];

            Size l_se_size = new Size(a_structuring_element.GetUpperBound(0) + 1, a_structuring_element.GetUpperBound(1) + 1);

            for (int i = 0; i <= a_color_data.GetUpperBound(0); i++)
            {
                for (int j = 0; j <= a_color_data.GetUpperBound(1); j++)
                {
                    // Each maximum starts at 0, the smallest byte value.
                    byte l_max_r = 0; byte l_max_g = 0; byte l_max_b = 0;

                    for (int k = i - l_se_size.Width / 2; k <= i + l_se_size.Width / 2; k++)
                    {
                        for (int l = j - l_se_size.Height / 2; l <= j + l_se_size.Height / 2; l++)
                        {
                            int l_mod_i = k.Modulus(a_color_data.GetUpperBound(0) + 1);
                            int l_mod_j = l.Modulus(a_color_data.GetUpperBound(1) + 1);

                            int l_se_i = k - (i - l_se_size.Width / 2);
                            int l_se_j = l - (j - l_se_size.Height / 2);

                            // Only element entries equal to 1 take part, and the largest value under
                            // them is kept. The starting value of 0 is what remains if none do.
                            if (a_structuring_element[l_se_i, l_se_j] == 1 && !(a_color_data[l_mod_i, l_mod_j].R < l_max_r))
                            {
                                l_max_r = a_color_data[l_mod_i, l_mod_j].R;
                            }

                            // !(value < max) means value >= max. An equal value rewrites the same
                            // number, which changes nothing.
                            if (a_structuring_element[l_se_i, l_se_j] == 1 && !(a_color_data[l_mod_i, l_mod_j].G < l_max_g))
                            {
                                l_max_g = a_color_data[l_mod_i, l_mod_j].G;
                            }

                            if (a_structuring_element[l_se_i, l_se_j] == 1 && !(a_color_data[l_mod_i, l_mod_j].B < l_max_b))
                            {
                                l_max_b = a_color_data[l_mod_i, l_mod_j].B;
                            }
                        }
                    }

                    // As in Erode, the three-argument FromArgb yields fully opaque pixels.
                    l_result_data[i, j] = Color.FromArgb(l_max_r, l_max_g, l_max_b);
                }
            }

            return l_result_data;
        }
        #endregion

        #region derivative

        /// <summary>
        /// Closes the image given the structuring element.
        /// </summary>
        public static Color[,] Close(Color[,] a_color_data, int[,] a_structuring_element) 
        {
            // Dilation runs first, then erosion with the same element. With Square3x3, a single
            // pixel of 0 among pixels of 200 becomes 200 after dilation, and erosion of that now
            // uniform area keeps 200, so small dark spots are removed.
            return Erode(Dilate(a_color_data, a_structuring_element), a_structuring_element);
        }

        /// <summary>
        /// Opens the image given the structuring element.
        /// </summary>
        public static Color[,] Open(Color[,] a_color_data, int[,] a_structuring_element)
        {
            // Erosion runs first, then dilation with the same element. With Square3x3, a single
            // pixel of 255 among pixels of 50 becomes 50 after erosion, and dilation of that
            // uniform area keeps 50, so small bright spots are removed.
            return Dilate(Erode(a_color_data, a_structuring_element), a_structuring_element);
        }

        #endregion

        #region ImageData

        /// <summary>
        /// Erodes the image given the structuring element. (ImageData)
        /// </summary>
        public static ImageData Erode(ImageData a_color_data, int[,] a_structuring_element, ImageData.ColorChannel a_color_channel)
        {
            // The result starts as an ImageData built from the input's GetData(). Only the
            // selected channel is overwritten below, so the other two channels hold whatever that
            // constructor produced.
            ImageData l_result_data = new ImageData(a_color_data.GetData());

            Size l_se_size = new Size(a_structuring_element.GetUpperBound(0) + 1, a_structuring_element.GetUpperBound(1) + 1);

            for (int i = 0; i <= a_color_data.RawData.GetUpperBound(0); i++)
            {
                for (int j = 0; j <= a_color_data.RawData.GetUpperBound(1); j++)
                {
                    // All three minima are computed for every pixel even though only one is
                    // written. Each starts at 255, which remains if no element entry equals 1.
                    byte l_min_r = 255; byte l_min_g = 255; byte l_min_b = 255;

                    for (int k = i - l_se_size.Width / 2; k <= i + l_se_size.Width / 2; k++)
                    {
                        for (int l = j - l_se_size.Height / 2; l <= j + l_se_size.Height / 2; l++)
                        {
                            int l_mod_i = k.Modulus(a_color_data.RawData.GetUpperBound(0) + 1);
                            int l_mod_j = l.Modulus(a_color_data.RawData.GetUpperBound(1) + 1);

                            // The element index runs 0..Width-1 as k walks the window. This needs
                            // odd element dimensions, as in the Color[,] Erode.
                            int l_se_i = k - (i - l_se_size.Width / 2);
                            int l_se_j = l - (j - l_se_size.Height / 2);

                            if (a_structuring_element[l_se_i, l_se_j] == 1 && a_color_data.RawData[l_mod_i, l_mod_j, 0] < l_min_r)
                            {
                                l_min_r = a_color_data.RawData[l_mod_i, l_mod_j, 0];
                            }

                            if (a_structuring_element[l_se_i, l_se_j] == 1 && a_color_data.RawData[l_mod_i, l_mod_j, 1] < l_min_g)
                            {
                                l_min_g = a_color_data.RawData[l_mod_i, l_mod_j, 1];
                            }

                            if (a_structuring_element[l_se_i, l_se_j] == 1 && a_color_data.RawData[l_mod_i, l_mod_j, 2] < l_min_b)
                            {
                                l_min_b = a_color_data.RawData[l_mod_i, l_mod_j, 2];
                            }
                        }
                    }

                    // A value of a_color_channel other than RED, GREEN or BLUE writes nothing for
                    // this pixel.
                    switch (a_color_channel) 
                    {
                        case ImageData.ColorChannel.RED:
                            l_result_data.RawData[i, j, 0] = l_min_r;
                            break;
                        case ImageData.ColorChannel.GREEN:
                            l_result_data.RawData[i, j, 1] = l_min_g;
                            break;
                        case ImageData.ColorChannel.BLUE:
                            l_result_data.RawData[i, j, 2] = l_min_b;
                            break;
                    }
                    
                }
            }

            return l_result_data;
        }

        /// <summary>
        /// Dilates the image given the structuring element. (ImageData)
        /// </summary>
        public static ImageData Dilate(ImageData a_color_data, int[,] a_structuring_element, ImageData.ColorChannel a_color_channel)
        {
            // As in Erode, the result starts from the input's GetData(), and only the selected
            // channel is overwritten.
            ImageData l_result_data = new ImageData(a_color_data.GetData());

            Size l_se_size = new Size(a_structuring_element.GetUpperBound(0) + 1, a_structuring_element.GetUpperBound(1) + 1);

            for (int i = 0; i <= a_color_data.RawData.GetUpperBound(0); i++)
            {
                for (int j = 0; j <= a_color_data.RawData.GetUpperBound(1); j++)
                {
                    // Each maximum starts at 0, which remains if no element entry equals 1.
                    byte l_max_r = 0; byte l_max_g = 0; byte l_max_b = 0;

                    for (int k = i - l_se_size.Width / 2; k <= i + l_se_size.Width / 2; k++)
                    {
                        for (int l = j - l_se_size.Height / 2; l <= j + l_se_size.Height / 2; l++)
                        {
                            int l_mod_i = k.Modulus(a_color_data.RawData.GetUpperBound(0) + 1);
                            int l_mod_j = l.Modulus(a_color_data.RawData.GetUpperBound(1) + 1);

                            int l_se_i = k - (i - l_se_size.Width / 2);
                            int l_se_j = l - (j - l_se_size.Height / 2);

                            if (a_structuring_element[l_se_i, l_se_j] == 1 && !(a_color_data.RawData[l_mod_i, l_mod_j, 0] < l_max_r))
                            {
                                l_max_r = a_color_data.RawData[l_mod_i, l_mod_j, 0];
                            }

                            if (a_structuring_element[l_se_i, l_se_j] == 1 && !(a_color_data.RawData[l_mod_i, l_mod_j, 1] < l_max_g))
                            {
                                l_max_g = a_color_data.RawData[l_mod_i, l_mod_j, 1];
                            }

                            if (a_structuring_element[l_se_i, l_se_j] == 1 && !(a_color_data.RawData[l_mod_i, l_mod_j, 2] < l_max_b))
                            {
                                l_max_b = a_color_data.RawData[l_mod_i, l_mod_j, 2];
                            }
                        }
                    }

                    // A value of a_color_channel other than RED, GREEN or BLUE writes nothing for
                    // this pixel.
                    switch (a_color_channel)
                    {
                        case ImageData.ColorChannel.RED:
                            l_result_data.RawData[i, j, 0] = l_max_r;
                            break;
                        case ImageData.ColorChannel.GREEN:
                            l_result_data.RawData[i, j, 1] = l_max_g;
                            break;
                        case ImageData.ColorChannel.BLUE:
                            l_result_data.RawData[i, j, 2] = l_max_b;
                            break;
                    }

                }
            }

            return l_result_data;
        }

        /// <summary>
        /// Closes the image given the structuring element. (ImageData)
        /// </summary>
        public static ImageData Close(ImageData a_color_data, int[,] a_structuring_element, ImageData.ColorChannel a_color_channel)
        {
            // The ImageData returned by Dilate becomes the input of Erode, which builds its own
            // result from that intermediate's GetData(). The same channel is processed in both
            // steps.
            return Erode(Dilate(a_color_data, a_structuring_element, a_color_channel), a_structuring_element, a_color_channel);
        }

        /// <summary>
        /// Opens the image given the structuring element. (ImageData)
        /// </summary>
        public static ImageData Open(ImageData a_color_data, int[,] a_structuring_element, ImageData.ColorChannel a_color_channel)
        {
            // The ImageData returned by Erode becomes the input of Dilate, which builds its own
            // result from that intermediate's GetData(). The same channel is processed in both
            // steps.
            return Dilate(Erode(a_color_data, a_structuring_element, a_color_channel), a_structuring_element, a_color_channel);
        }

        #endregion
    }

    /// <summary>
    /// Provides structuring elements to use in morphological operations.
    /// </summary>
    public static class StructuringElement
    {
        /// <summary>
        /// 3x3 square structuring element (2d, binary integer)
        /// </summary>
        public static int[,] Square3x3 = new int[,]{{1, 1, 1}, 
                                                    {1, 1, 1}, 
                                                    {1, 1, 1}};

        /// <summary>
        /// 5x5 square structuring element (2d, binary integer)
        /// </summary>
        public static int[,] Square5x5 = new int[,]{{1, 1, 1, 1, 1}, 
                                                    {1, 1, 1, 1, 1}, 
                                                    {1, 1, 1, 1, 1},
                                                    {1, 1, 1, 1, 1},
                                                    {1, 1, 1, 1, 1}};

        /// <summary>
        /// 7x7 square structuring element (2d, binary integer)
        /// </summary>
        public static int[,] Square7x7 = new int[,]{{1, 1, 1, 1, 1, 1, 1}, 
                                                    {1, 1, 1, 1, 1, 1, 1}, 
                                                    {1, 1, 1, 1, 1, 1, 1},
                                                    {1, 1, 1, 1, 1, 1, 1},
                                                    {1, 1, 1, 1, 1, 1, 1},
                                                    {1, 1, 1, 1, 1, 1, 1},
                                                    {1, 1, 1, 1, 1, 1, 1}};
    }

}
