/*
 * Replaces each pixel with the standard deviation of its neighbourhood, computed separately for
 * red, green and blue, so flat areas turn dark and busy or edged areas turn bright. For every
 * pixel, a square window centred on it is scanned twice: first to sum the mean, then to sum
 * squared differences from that mean. Window positions past the image edges are passed through
 * Modulus with the dimension length before indexing. The serial and parallel methods do the same
 * arithmetic per pixel. The parallel one needs no locking, because each pixel only reads the
 * source and writes its own result cell.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Threading.Tasks;
using ETMath.Extensions;

namespace JalvaVik.Filters.StandardDeviation
{
    public class StandardDeviation
    {
        /// <summary>
        /// The source is only read; the result is a new array of the same size.
        /// </summary>
        public static Color[,] RunFilter(Color[,] a_color_data, int a_aperture)
        {
            Color[,] ResultData = new Color[a_color_data.GetUpperBound(0) + 1, a_color_data.GetUpperBound(1) + 1];
            // The aperture sets both sides, so the window is square. Aperture 3 spans i-1..i+1 and
            // j-1..j+1, which is nine pixels.
            Size KernelSize = new Size(a_aperture, a_aperture);

            /* *Mean is the arithmetic average of all the values within the kernel */
            for (int i = 0; i <= a_color_data.GetUpperBound(0); i++)
            {
                for (int j = 0; j <= a_color_data.GetUpperBound(1); j++)
                {
                    double RMean = 0, GMean = 0, BMean = 0;

                    for (int kW = i - KernelSize.Width / 2; kW <= i + KernelSize.Width / 2; ++kW)
                    {
                        for (int kH = j - KernelSize.Height / 2; kH <= j + KernelSize.Width / 2; ++kH)
                        {
                            // Modulus with the dimension length turns window positions before
                            // index 0 or past the last index into array indices, so the reads
                            // below stay inside the array.
                            int kWC = kW.Modulus(a_color_data.GetUpperBound(0) + 1);
                            int kHC = kH.Modulus(a_color_data.GetUpperBound(1) + 1);

                            RMean +=  a_color_data[kWC, kHC].R;
                            GMean += a_color_data[kWC, kHC].G;
                            BMean += a_color_data[kWC, kHC].B;
                        } // for (int kH = j - KernelSize.Height / 2; kH <= j + KernelSize.Width / 2; ++kH)
                    } // for (int kW = i - KernelSize.Width / 2; kW <= i + KernelSize.Width / 2; ++kW)

                    // The sums are divided by aperture squared to give the mean; for aperture 3
                    // that divisor is 9.
                    RMean /= (KernelSize.Width * KernelSize.Height);
                    GMean /= (KernelSize.Width * KernelSize.Height);
                    BMean /= (KernelSize.Width * KernelSize.Height);


                    /* Sums of the squared differences from the mean */
                    double RSquareSum = 0, GSquareSum = 0, BSquareSum = 0;

                    for (int kW = i - KernelSize.Width / 2; kW <= i + KernelSize.Width / 2; ++kW)
                    {
                        for (int kH = j - KernelSize.Height / 2; kH <= j + KernelSize.Width / 2; ++kH)
                        {
                            int kWC = kW.Modulus(a_color_data.GetUpperBound(0) + 1);
                            int kHC = kH.Modulus(a_color_data.GetUpperBound(1) + 1);

                            // Each squared difference is measured against this pixel's own channel
                            // mean from the first scan, so the mean must be complete before this
                            // loop runs.
                            RSquareSum += Math.Pow(a_color_data[kWC, kHC].R - RMean, 2);
                            GSquareSum += Math.Pow(a_color_data[kWC, kHC].G - GMean, 2);
                            BSquareSum += Math.Pow(a_color_data[kWC, kHC].B - BMean, 2);
                        }
                    }

                    /* Results of the Standard Deviation calculation */
                    double RDeviation = Math.Pow(RSquareSum / ((KernelSize.Width * KernelSize.Height) - 1.0), 0.5);
                    double GDeviation = Math.Pow(GSquareSum / ((KernelSize.Width * KernelSize.Height) - 1.0), 0.5);
                    double BDeviation = Math.Pow(BSquareSum / ((KernelSize.Width * KernelSize.Height) - 1.0), 0.5);


                    // Each deviation divides by the count minus one. For a 3x3 window holding
                    // eight 0s and one 255, the mean is 28.33, the squared sum is 57800, 57800/8 =
                    // 7225, and the square root is 85. Values are clamped to 0..255 and cast to
                    // byte with alpha 255, so a uniform window gives black.
                    ResultData[i, j] = Color.FromArgb(255, (byte)Math.Min(255.0, Math.Max(0.0, RDeviation)), (byte)Math.Min(255.0, Math.Max(0.0, GDeviation)), (byte)Math.Min(255.0, Math.Max(0.0, BDeviation)));
                } // for (int j = 0; j <= a_color_data.GetUpperBound(1); j++)
            } // for (int i = 0; i <= a_color_data.GetUpperBound(0); i++)

            return ResultData;
        } // public static Color[,] RunFilter( Color[,] a_color_data, int a_aperture )

        /// <summary>
        /// Computes the same per-pixel values as RunFilter, with the pixels spread across threads.
        /// </summary>
        public static Color[,] RunFilterAsync(Color[,] a_color_data, int a_aperture)
        {
            Color[,] ResultData = new Color[a_color_data.GetUpperBound(0) + 1, a_color_data.GetUpperBound(1) + 1];
            Size KernelSize = new Size(a_aperture, a_aperture);

            /* *Mean is the arithmetic average of all the values within the kernel */
            Parallel.For(0, a_color_data.GetUpperBound(0) + 1, (int i) =>
                {
                    // Each (i, j) pair runs as its own iteration. All sums live in locals inside
                    // it, so iterations share nothing mutable except their separate cells of
                    // ResultData.
                    Parallel.For(0, a_color_data.GetUpperBound(1) + 1, (int j) =>
                        {
                            // The sums start at zero for each pixel, inside the iteration, so no
                            // total carries over between pixels or threads.
                            double RMean = 0, GMean = 0, BMean = 0;

                            for (int kW = i - KernelSize.Width / 2; kW <= i + KernelSize.Width / 2; ++kW)
                            {
                                for (int kH = j - KernelSize.Height / 2; kH <= j + KernelSize.Width / 2; ++kH)
                                {
                                    int kWC = kW.Modulus(a_color_data.GetUpperBound(0) + 1);
                                    int kHC = kH.Modulus(a_color_data.GetUpperBound(1) + 1);

                                    RMean += a_color_data[kWC, kHC].R;
                                    GMean += a_color_data[kWC, kHC].G;
                                    BMean += a_color_data[kWC, kHC].B;
                                } // for (int kH = j - KernelSize.Height / 2; kH <= j + KernelSize.Width / 2; ++kH)
                            } // for (int kW = i - KernelSize.Width / 2; kW <= i + KernelSize.Width / 2; ++kW)

                            RMean /= (KernelSize.Width * KernelSize.Height);
                            GMean /= (KernelSize.Width * KernelSize.Height);
                            BMean /= (KernelSize.Width * KernelSize.Height);

                            /* Sums of the squared differences from the mean */
                            double RSquareSum = 0, GSquareSum = 0, BSquareSum = 0;

                            for (int kW = i - KernelSize.Width / 2; kW <= i + KernelSize.Width / 2; ++kW)
                            {
                                for (int kH = j - KernelSize.Height / 2; kH <= j + KernelSize.Width / 2; ++kH)
                                {
                                    int kWC = kW.Modulus(a_color_data.GetUpperBound(0) + 1);
                                    int kHC = kH.Modulus(a_color_data.GetUpperBound(1) + 1);

                                    RSquareSum += Math.Pow(a_color_data[kWC, kHC].R - RMean, 2);
                                    GSquareSum += Math.Pow(a_color_data[kWC, kHC].G - GMean, 2);
                                    BSquareSum += Math.Pow(a_color_data[kWC, kHC].B - BMean, 2);
                                }
                            }

                            /* Results of the Standard Deviation calculation */
                            double RDeviation = Math.Pow(RSquareSum / ((KernelSize.Width * KernelSize.Height) - 1.0), 0.5);
                            double GDeviation = Math.Pow(GSquareSum / ((KernelSize.Width * KernelSize.Height) - 1.0), 0.5);
                            double BDeviation = Math.Pow(BSquareSum / ((KernelSize.Width * KernelSize.Height) - 1.0), 0.5);


                            // Same clamp, cast and opaque alpha as the serial method, written only
                            // to this iteration's own cell.
                            ResultData[i, j] = Color.FromArgb(255, (byte)Math.Min(255.0, Math.Max(0.0, RDeviation)), (byte)Math.Min(255.0, Math.Max(0.0, GDeviation)), (byte)Math.Min(255.0, Math.Max(0.0, BDeviation)));
                        }); // Parallel.For(0, a_color_data.GetUpperBound(1) + 1, (int j) =>
                }); // Parallel.For(0, a_color_data.GetUpperBound(0) + 1, (int i) =>

            // Parallel.For returns only after all its iterations finish, so ResultData is complete
            // here.
            return ResultData;
        } // public static Color[,] RunFilterAsync( Color[,] a_color_data, int a_aperture )

    } // public class StandardDeviation
} // namespace JalvaVik.Filters.StandardDeviation
