/*
 * Applies a kernel filter to an image held either as a Color[,] grid or as ImageData, and supplies
 * ready-made kernels. A ConvolutionFilter instance only carries a kernel, a Divisor and an Offset,
 * and the static Run methods read these three values on every call. Each output pixel is the
 * per-channel sum of its neighbours times the matching kernel weights, divided by Divisor, shifted
 * by Offset and clamped to 0..255. RunFilter does this in plain nested loops, while the
 * RunFilterAsync overloads spread the same per-pixel work over Parallel.For. The ImageData
 * overload writes only the chosen channel. In ConvolutionFilters, each instance whose kernel
 * weights have a non-zero sum uses that sum as its Divisor.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Media.Media3D;
using System.Linq.Expressions;
using System.Threading.Tasks;

using System.Drawing.Imaging;
using ETMath.Extensions;

namespace JalvaVik.Filters.Convolution
{
    /// <summary>
    /// Provides a convolution filter class with a method to run the filter.
    /// </summary>
    public class ConvolutionFilter
    {
        #region properties

        /// <summary>
        /// The divisor which is applied to pixels after convolution.
        /// (used for normalisation)
        /// </summary>
        public float Divisor { get; set; }

        /// <summary>
        /// The offset which is applied to the pixels after convolution.
        /// (used for normalisation)
        /// </summary>
        public float Offset { get; set; }

        /// <summary>
        /// The convolution kernel, must be odd X odd e.g. (3x3, 5x5, 7x7).
        /// </summary>
        public float[,] ConvolutionKernel { get; set; }

        #endregion

        #region constructors

        /// <summary>
        /// Stores the kernel array reference as given, so later changes to that array change the
        /// filter. Nothing is checked here; each Run method checks the kernel shape before it reads
        /// any pixel.
        /// </summary>
        public ConvolutionFilter(float[,] a_kernel, float a_divisor, float a_offset) 
        {
            ConvolutionKernel = a_kernel;
            Divisor = a_divisor;
            Offset = a_offset;
        }

        #endregion

        #region methods

        /// <summary>
        /// Runs the convolution filter.
        /// </summary>
        /// <param name="a_convolution_filter">The filter to apply.</param>
        /// <returns>Returns a new color array.</returns>
        public static Color[,] RunFilter(Color[,] a_color_data, ConvolutionFilter a_convolution_filter, Point[] a_vertices = null) 
        {
            Color[,] l_result_data = null;

            // GetUpperBound is the length minus one, so an even upper bound means an odd length. A
            // 3-long dimension gives 2 and passes, while a 4-long one gives 3 and throws below. An
            // odd length gives the kernel a centre cell at Width/2, Height/2. Both dimensions are
            // checked separately, so a 3x5 kernel is accepted.
            if (a_convolution_filter.ConvolutionKernel.GetUpperBound(0) % 2 == 0 && a_convolution_filter.ConvolutionKernel.GetUpperBound(1) % 2 == 0)
            {
                l_result_data = new Color[a_color_data.GetUpperBound(0) + 1, a_color_data.GetUpperBound(1) + 1];

                // Width is the kernel's extent along dimension 0, the same dimension that i walks,
                // and Height is its extent along dimension 1 with j.
                Size l_kernel_size = new Size(a_convolution_filter.ConvolutionKernel.GetUpperBound(0) + 1, a_convolution_filter.ConvolutionKernel.GetUpperBound(1) + 1);

                for (int i = 0; i <= a_color_data.GetUpperBound(0); i++)
                {
                    for (int j = 0; j <= a_color_data.GetUpperBound(1); j++)
                    {
                        // The sums are kept as doubles in a Point3D (X red, Y green, Z blue).
                        // Negative weights and totals above 255 therefore survive until the final
                        // clamp.
                        Point3D l_colour_sum = new Point3D(0, 0, 0);
                        // The window covers Width/2 cells on either side of i. For a 3-wide kernel
                        // at i = 0 that is k = -1, 0, 1.
                        for (int k = i - l_kernel_size.Width / 2; k <= i + l_kernel_size.Width / 2; k++)
                        {
                            for (int l = j - l_kernel_size.Height / 2; l <= j + l_kernel_size.Height / 2; l++) 
                            {
                                // Positions past an edge, such as -1 or the image size, go through
                                // Modulus with the image size before indexing, because the array
                                // access needs an index within 0..size-1.
                                int l_mod_i = k.Modulus(a_color_data.GetUpperBound(0) + 1);
                                int l_mod_j = l.Modulus(a_color_data.GetUpperBound(1) + 1);

                                // As k walks the window, the kernel index runs 0..Width-1. With i
                                // = 5 and Width 3, k = 4, 5, 6 gives 0, 1, 2. The kernel is laid
                                // over the neighbourhood without flipping, so
                                // ConvolutionKernel[0,0] weighs the neighbour at (i - Width/2, j -
                                // Height/2).
                                int l_kernel_i = k - (i - l_kernel_size.Width / 2);
                                int l_kernel_j = l - (j - l_kernel_size.Height / 2);

                                l_colour_sum.X += a_color_data[l_mod_i, l_mod_j].R * a_convolution_filter.ConvolutionKernel[l_kernel_i, l_kernel_j];
                                l_colour_sum.Y += a_color_data[l_mod_i, l_mod_j].G * a_convolution_filter.ConvolutionKernel[l_kernel_i, l_kernel_j];
                                l_colour_sum.Z += a_color_data[l_mod_i, l_mod_j].B * a_convolution_filter.ConvolutionKernel[l_kernel_i, l_kernel_j];
                            }
                        }

                        // Alpha is copied from the source pixel. Each colour becomes sum / Divisor
                        // + Offset, clamped to 0..255 before the byte cast. With Gaussian3x3 over
                        // a flat area of 100, the sum is 1600 and 1600 / 16 gives 100. A Divisor
                        // of 0 turns a non-zero sum into an infinity, which the clamp sends to 0
                        // or 255.
                        l_result_data[i, j] = Color.FromArgb(a_color_data[i, j].A, 
                                                             (byte)Math.Max(Math.Min(l_colour_sum.X / a_convolution_filter.Divisor + a_convolution_filter.Offset, 255), 0),
                                                             (byte)Math.Max(Math.Min(l_colour_sum.Y / a_convolution_filter.Divisor + a_convolution_filter.Offset, 255), 0),
                                                             (byte)Math.Max(Math.Min(l_colour_sum.Z / a_convolution_filter.Divisor + a_convolution_filter.Offset, 255), 0));
                    }
                }
            }
            else 
            {
                // An even-sized kernel is rejected before any output is allocated.
                throw new InvalidOperationException("Invalid Kernel Structure");
            }

            return l_result_data;
        }

        /// <summary>
        /// Runs the convolution filter in parallel using a parallel for loop.
        /// </summary>
        /// <param name="a_convolution_filter">The filter to apply.</param>
        /// <returns>Returns a new color array.</returns>
        public static Color[,] RunFilterAsync(Color[,] a_color_data, ConvolutionFilter a_convolution_filter, Point[] a_vertices = null) 
        {
            Color[,] ResultData = null;

            if (a_convolution_filter.ConvolutionKernel.GetUpperBound(0) % 2 == 0 && a_convolution_filter.ConvolutionKernel.GetUpperBound(1) % 2 == 0)
            {
                // Each parallel iteration writes only its own [x, y] cell and reads only the input
                // and the kernel, so no two iterations write the same memory.
                ResultData = new Color[a_color_data.GetUpperBound(0) + 1, a_color_data.GetUpperBound(1) + 1];
                Size KernelSize = new Size(a_convolution_filter.ConvolutionKernel.GetUpperBound(0) + 1, a_convolution_filter.ConvolutionKernel.GetUpperBound(1) + 1);

                // The outer loop covers dimension 0 and the nested Parallel.For covers dimension
                // 1. Parallel.For returns only after all its iterations finish, so ResultData is
                // fully written when it is returned.
                Parallel.For(0, a_color_data.GetUpperBound(0) + 1, x =>
                {
                    Parallel.For(0, a_color_data.GetUpperBound(1) + 1, y =>
                    {
                        Point3D colourSum = new Point3D(0, 0, 0);
                        for (int kx = x - KernelSize.Width / 2; kx <= x + KernelSize.Width / 2; kx++)
                        {
                            for (int ky = y - KernelSize.Height / 2; ky <= y + KernelSize.Height / 2; ky++)
                            {
                                int modx = kx.Modulus(a_color_data.GetUpperBound(0) + 1);
                                int mody = ky.Modulus(a_color_data.GetUpperBound(1) + 1);
                                int kernelx = kx - (x - KernelSize.Width / 2);
                                int kernely = ky - (y - KernelSize.Height / 2);
                                colourSum.X += a_color_data[modx, mody].R * a_convolution_filter.ConvolutionKernel[kernelx, kernely];
                                colourSum.Y += a_color_data[modx, mody].G * a_convolution_filter.ConvolutionKernel[kernelx, kernely];
                                colourSum.Z += a_color_data[modx, mody].B * a_convolution_filter.ConvolutionKernel[kernelx, kernely];
                            }
                        }

                        ResultData[x, y] = Color.FromArgb(a_color_data[x, y].A, 
                                                          (byte)Math.Max(Math.Min(colourSum.X / a_convolution_filter.Divisor + a_convolution_filter.Offset, 255), 0),
                                                          (byte)Math.Max(Math.Min(colourSum.Y / a_convolution_filter.Divisor + a_convolution_filter.Offset, 255), 0), 
                                                          (byte)Math.Max(Math.Min(colourSum.Z / a_convolution_filter.Divisor + a_convolution_filter.Offset, 255), 0));
                    });
                });
            }
            else 
            {
                throw new InvalidOperationException("Invalid Kernel Structure");
            }

            return ResultData;
        }

        /// <summary>
        /// Runs the convolution filter in parallel using a parallel for loop.
        /// </summary>
        /// <param name="a_convolution_filter">The filter to apply.</param>
        /// <returns>Returns a new ImageData object.</returns>
        public static ImageData RunFilterAsync(ImageData a_color_data, ConvolutionFilter a_convolution_filter, ImageData.ColorChannel a_color_channel, Point[] a_vertices = null)
        {
            ImageData ResultData = null;

            if (a_convolution_filter.ConvolutionKernel.GetUpperBound(0) % 2 == 0 && a_convolution_filter.ConvolutionKernel.GetUpperBound(1) % 2 == 0)
            {
                // The result starts as an ImageData built from the input's GetData(). The switch
                // below writes one channel per pixel, so the other two channels hold whatever that
                // constructor produced.
                ResultData = new ImageData(a_color_data.GetData());
                Size KernelSize = new Size(a_convolution_filter.ConvolutionKernel.GetUpperBound(0) + 1, a_convolution_filter.ConvolutionKernel.GetUpperBound(1) + 1);

                Parallel.For(0, a_color_data.RawData.GetUpperBound(0) + 1, x =>
                {
                    Parallel.For(0, a_color_data.RawData.GetUpperBound(1) + 1, y =>
                    {
                        Point3D colourSum = new Point3D(0, 0, 0);
                        for (int kx = x - KernelSize.Width / 2; kx <= x + KernelSize.Width / 2; kx++)
                        {
                            for (int ky = y - KernelSize.Height / 2; ky <= y + KernelSize.Height / 2; ky++)
                            {
                                int modx = kx.Modulus(a_color_data.RawData.GetUpperBound(0) + 1);
                                int mody = ky.Modulus(a_color_data.RawData.GetUpperBound(1) + 1);
                                int kernelx = kx - (x - KernelSize.Width / 2);
                                int kernely = ky - (y - KernelSize.Height / 2);
                                // The third RawData index selects the channel: 0 red, 1 green, 2
                                // blue. All three are summed here even though only one is written.
                                colourSum.X += a_color_data.RawData[modx, mody, 0] * a_convolution_filter.ConvolutionKernel[kernelx, kernely];
                                colourSum.Y += a_color_data.RawData[modx, mody, 1] * a_convolution_filter.ConvolutionKernel[kernelx, kernely];
                                colourSum.Z += a_color_data.RawData[modx, mody, 2] * a_convolution_filter.ConvolutionKernel[kernelx, kernely];
                            }
                        }

                        // A value of a_color_channel other than RED, GREEN or BLUE writes nothing
                        // for this pixel.
                        switch (a_color_channel) 
                        {
                            case ImageData.ColorChannel.RED:
                                ResultData.RawData[x, y, 0] = (byte)Math.Max(Math.Min(colourSum.X / a_convolution_filter.Divisor + a_convolution_filter.Offset, 255), 0);
                                break;
                            case ImageData.ColorChannel.GREEN:
                                ResultData.RawData[x, y, 1] = (byte)Math.Max(Math.Min(colourSum.Y / a_convolution_filter.Divisor + a_convolution_filter.Offset, 255), 0);
                                break;
                            case ImageData.ColorChannel.BLUE:
                                ResultData.RawData[x, y, 2] = (byte)Math.Max(Math.Min(colourSum.Z / a_convolution_filter.Divisor + a_convolution_filter.Offset, 255), 0);
                                break;
                        }
                    });
                });
            }
            else
            {
                throw new InvalidOperationException("Invalid Kernel Structure");
            }

            return ResultData;
        }

        #endregion
    }

    /// <summary>
    /// Provides a set of pre-loaded convolution filter instances.
    /// </summary>
    public static class ConvolutionFilters 
    {
        /// <summary>
        /// The weights sum to 16, the Divisor, so a flat area keeps its value while differences
        /// between neighbours are averaged out.
        /// </summary>
        public static ConvolutionFilter Gaussian3x3 = new ConvolutionFilter(new float[,]{{1, 2, 1}, {2, 4, 2}, {1, 2, 1}}, 16, 0);

        /// <summary>
        /// The rows sum to 17, 38, 49, 38 and 17, giving 159, the Divisor.
        /// </summary>
        public static ConvolutionFilter Gaussian5x5 = new ConvolutionFilter(new float[,]{{2, 4, 5, 4, 2}, 
                                                                                         {4, 9, 12, 9, 4}, 
                                                                                         {5, 12, 15, 12, 5}, 
                                                                                         {4, 9, 12, 9, 4}, 
                                                                                         {2, 4, 5, 4, 2}}, 159, 0);

        /// <summary>
        /// The weights sum to 11 - 4 * 2 = 3, the Divisor, so a flat area is unchanged while a
        /// pixel that differs from its four side neighbours is pushed further from them.
        /// </summary>
        public static ConvolutionFilter Sharpen3x3 = new ConvolutionFilter(new float[,]{{0, -2, 0}, {-2, 11, -2}, {0, -2, 0}}, 3, 0);

        /// <summary>
        /// The weights sum to 2.923 + 4 * 0.352 - 4 * 0.627 = 1.823, the Divisor, so a flat area
        /// keeps its value.
        /// </summary>
        public static ConvolutionFilter PointSpread = new ConvolutionFilter(new float[,]{{-0.627f, 0.352f, -0.627f}, {0.352f, 2.923f, 0.352f}, {-0.627f, 0.352f, -0.627f}}, 1.823f, 0);

        /// <summary>
        /// The weights sum to 0, so a flat area maps to 0. The response is positive where values
        /// rise with increasing i (dimension 0), and negative responses clamp to 0.
        /// </summary>
        public static ConvolutionFilter Sobel3x3Horizontal = new ConvolutionFilter(new float[,]{{-1, -2, -1}, {0, 0, 0}, {1, 2, 1}}, 1, 0);

        /// <summary>
        /// The weights sum to 0. The response is positive where values rise with increasing j
        /// (dimension 1), and negative responses clamp to 0.
        /// </summary>
        public static ConvolutionFilter Sobel3x3Vertical = new ConvolutionFilter(new float[,]{{-1, 0, 1}, {-2, 0, 2}, {-1, 0, 1}}, 1, 0);

        /// <summary>
        /// The weights sum to 1, so a flat area keeps its value. The result brightens where values
        /// rise toward the high-index corner and darkens where they fall.
        /// </summary>
        public static ConvolutionFilter Emboss3x3 = new ConvolutionFilter(new float[,]{{-2, -1, 0}, {-1, 1, 1}, {0, 1, 2}}, 1, 0);

        /// <summary>
        /// The weights sum to 0. The first row is positive, so the response is positive where
        /// values fall with increasing i, and the opposite case clamps to 0.
        /// </summary>
        public static ConvolutionFilter PrewittHorizontal = new ConvolutionFilter(new float[,] { { 1, 1, 1 }, { 0, 0, 0 }, { -1, -1, -1 } }, 1, 0);

        /// <summary>
        /// The weights sum to 0. The response is positive where values rise with increasing j, and
        /// negative responses clamp to 0.
        /// </summary>
        public static ConvolutionFilter PrewittVertical = new ConvolutionFilter(new float[,] { { -1, 0, 1 }, { -1, 0, 1 }, { -1, 0, 1 } }, 1, 0);

        /// <summary>
        /// The centre weight 4 minus the four side neighbours sums to 0, so a flat area gives 0. A
        /// pixel brighter than its side neighbours gives a positive value, and a darker one clamps
        /// to 0.
        /// </summary>
        public static ConvolutionFilter Laplacian3x3 = new ConvolutionFilter(new float[,] { { 0, -1, 0 }, { -1, 4, -1 }, { 0, -1, 0 } }, 1, 0);
    }
}
