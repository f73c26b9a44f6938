using System;
using System.Linq;
using System.Drawing;
using System.Threading.Tasks;
using ETMath.Extensions;

namespace JalvaVik.Filters.StandardDeviation
{
    /// <summary>
    /// Local standard-deviation filter: each output channel measures how much that channel varies
    /// in the square window around the pixel.
    /// </summary>
    public class StandardDeviation
    {
        /// <summary>
        /// a_aperture is the window side. Odd values centre the window, so 3 covers the pixel and
        /// its eight neighbours.
        /// </summary>
        public static Color[,] RunFilter(Color[,] a_color_data, int a_aperture)
        {
            Color[,] ResultData = null;

            ResultData = new Color[a_color_data.GetUpperBound(0) + 1, a_color_data.GetUpperBound(1) + 1];
            Size KernelSize = new Size(a_aperture, a_aperture);

            /* var *MA is the arithmetic average of all the values within the kernel */
            for (int i = 0; i <= a_color_data.GetUpperBound(0); i++)
            {
                for (int j = 0; j <= a_color_data.GetUpperBound(1); j++)
                {
                    double R_MA2 = 0, G_MA2 = 0, B_MA2 = 0;

                    // The window runs from half the aperture before to half after the pixel. For
                    // aperture 3 at i=5 this is 4..6.
                    for (int kW = i - KernelSize.Width / 2; kW <= i + KernelSize.Width / 2; ++kW)
                    {
                        for (int kH = j - KernelSize.Height / 2; kH <= j + KernelSize.Width / 2; ++kH)
                        {
                            // Indices wrap around the image edges, so a window at x=0 also reads
                            // the last column.
                            int kWC = kW.Modulus(a_color_data.GetUpperBound(0) + 1);
                            int kHC = kH.Modulus(a_color_data.GetUpperBound(1) + 1);

                            R_MA2 +=  a_color_data[kWC, kHC].R;
                            G_MA2 += a_color_data[kWC, kHC].G;
                            B_MA2 += a_color_data[kWC, kHC].B;
                        } // for (int kH = j - KernelSize.Height / 2; kH <= j + KernelSize.Width / 2; ++kH)
                    } // for (int kW = i - KernelSize.Width / 2; kW <= i + KernelSize.Width / 2; ++kW)

                    // Dividing by the window area gives the mean. This relies on the loop visiting
                    // Width*Height cells.
                    R_MA2 /= (KernelSize.Width * KernelSize.Height);
                    G_MA2 /= (KernelSize.Width * KernelSize.Height);
                    B_MA2 /= (KernelSize.Width * KernelSize.Height);


                    /* Results of the Mathematical expression */
                    double RCO = 0, GCO = 0, BCO = 0;

                    // Second pass sums squared distances from that mean, so the mean has to be
                    // complete first.
                    for (int kW = i - KernelSize.Width / 2; kW <= i + KernelSize.Width / 2; ++kW)
                    {
                        for (int kH = j - KernelSize.Height / 2; kH <= j + KernelSize.Width / 2; ++kH)
                        {
                            int kWC = kW.Modulus(a_color_data.GetUpperBound(0) + 1);
                            int kHC = kH.Modulus(a_color_data.GetUpperBound(1) + 1);

                            RCO += Math.Pow(a_color_data[kWC, kHC].R - R_MA2, 2);
                            GCO += Math.Pow(a_color_data[kWC, kHC].G - G_MA2, 2);
                            BCO += Math.Pow(a_color_data[kWC, kHC].B - B_MA2, 2);
                        }
                    }

                    /* Results of the Standard Deviation calculation */
                    double RCOS = Math.Pow(RCO / ((KernelSize.Width * KernelSize.Height) - 1.0), 0.5);
                    double GCOS = Math.Pow(GCO / ((KernelSize.Width * KernelSize.Height) - 1.0), 0.5);
                    double BCOS = Math.Pow(BCO / ((KernelSize.Width * KernelSize.Height) - 1.0), 0.5);


                    // Results above 255 are clamped before the byte cast.
                    ResultData[i, j] = Color.FromArgb(255, (byte)Math.Min(255.0, Math.Max(0.0, RCOS)), (byte)Math.Min(255.0, Math.Max(0.0, GCOS)), (byte)Math.Min(255.0, Math.Max(0.0, BCOS)));
                } // for (int j = 0; j <= a_color_data.GetUpperBound(1); j++)
            } // for (int i = 0; i <= a_color_data.GetUpperBound(0); i++)

            return ResultData;
        } // public static Color[,] RunFilter( Color[,] a_color_data, int a_aperture )

        /// <summary>
        /// Parallel version of RunFilter. Each (i, j) writes only its own output cell and only
        /// reads the shared input.
        /// </summary>
        public static Color[,] RunFilterAsync(Color[,] a_color_data, int a_aperture)
        {
            Color[,] ResultData = null;

            ResultData = new Color[a_color_data.GetUpperBound(0) + 1, a_color_data.GetUpperBound(1) + 1];
            Size KernelSize = new Size(a_aperture, a_aperture);

            /* var *MA is the arithmetic average of all the values within the kernel */
            Parallel.For(0, a_color_data.GetUpperBound(0) + 1, (int i) =>
                {
                    Parallel.For(0, a_color_data.GetUpperBound(1) + 1, (int j) =>
                        {
                            double R_MA2 = 0, G_MA2 = 0, B_MA2 = 0;

                            for (int kW = i - KernelSize.Width / 2; kW <= i + KernelSize.Width / 2; ++kW)
                            {
                                for (int kH = j - KernelSize.Height / 2; kH <= j + KernelSize.Width / 2; ++kH)
                                {
                                    int kWC = kW.Modulus(a_color_data.GetUpperBound(0) + 1);
                                    int kHC = kH.Modulus(a_color_data.GetUpperBound(1) + 1);

                                    R_MA2 += a_color_data[kWC, kHC].R;
                                    G_MA2 += a_color_data[kWC, kHC].G;
                                    B_MA2 += a_color_data[kWC, kHC].B;
                                } // for (int kH = j - KernelSize.Height / 2; kH <= j + KernelSize.Width / 2; ++kH)
                            } // for (int kW = i - KernelSize.Width / 2; kW <= i + KernelSize.Width / 2; ++kW)

                            R_MA2 /= (KernelSize.Width * KernelSize.Height);
                            G_MA2 /= (KernelSize.Width * KernelSize.Height);
                            B_MA2 /= (KernelSize.Width * KernelSize.Height);

                            /* Results of the Mathematical expression */
                            double RCO = 0, GCO = 0, BCO = 0;

                            for (int kW = i - KernelSize.Width / 2; kW <= i + KernelSize.Width / 2; ++kW)
                            {
                                for (int kH = j - KernelSize.Height / 2; kH <= j + KernelSize.Width / 2; ++kH)
                                {
                                    int kWC = kW.Modulus(a_color_data.GetUpperBound(0) + 1);
                                    int kHC = kH.Modulus(a_color_data.GetUpperBound(1) + 1);

                                    RCO += Math.Pow(a_color_data[kWC, kHC].R - R_MA2, 2);
                                    GCO += Math.Pow(a_color_data[kWC, kHC].G - G_MA2, 2);
                                    BCO += Math.Pow(a_color_data[kWC, kHC].B - B_MA2, 2);
                                }
                            }

                            /* Results of the Standard Deviation calculation */
                            double RCOS = Math.Pow(RCO / ((KernelSize.Width * KernelSize.Height) - 1.0), 0.5);
                            double GCOS = Math.Pow(GCO / ((KernelSize.Width * KernelSize.Height) - 1.0), 0.5);
                            double BCOS = Math.Pow(BCO / ((KernelSize.Width * KernelSize.Height) - 1.0), 0.5);


                            ResultData[i, j] = Color.FromArgb(255, (byte)Math.Min(255.0, Math.Max(0.0, RCOS)), (byte)Math.Min(255.0, Math.Max(0.0, GCOS)), (byte)Math.Min(255.0, Math.Max(0.0, BCOS)));
                        }); // Parallel.For(0, a_color_data.GetUpperBound(1) + 1, (int j) =>
                }); // Parallel.For(0, a_color_data.GetUpperBound(0) + 1, (int i) =>

            return ResultData;
        } // public static Color[,] RunFilterAsync( Color[,] a_color_data, int a_aperture )

    } // public class StandardDeviation
} // namespace JalvaVik.Filters.StandardDeviation
