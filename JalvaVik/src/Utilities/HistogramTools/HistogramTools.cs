/*
 * Spreads the tonal range of an image per colour channel, either by equalization or by linear
 * stretching. Equalization counts how often each value 0..255 occurs, turns the counts into
 * running totals, and maps each value to its total scaled by 255 over the pixel count. Stretching
 * finds each channel's minimum and maximum and maps that span linearly onto 0..255. Each method
 * has a Color grid version that adjusts all three channels and an ImageData version that adjusts
 * one chosen channel and copies the other two. Every pass is a blocking Parallel.For, so counts
 * and bounds are complete before they are used.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;

namespace JalvaVik.Utilities.HistogramTools
{
    public static class HistogramTools
    {
        /// <summary>
        /// Each channel is equalized on its own histogram, so hues can shift when the channels have
        /// different distributions.
        /// </summary>
        public static Color[,] EqualizeHistogram(Color[,] a_image_data)
        {
            // Results go to a new array; the source is only read.
            Color[,] ResultData = new Color[a_image_data.GetUpperBound(0) + 1, a_image_data.GetUpperBound(1) + 1];

            int[] RedFrequencies = new int[256], GreenFrequencies = new int[256], BlueFrequencies = new int[256];

            // First pass counts how many pixels hold each value 0..255 in each channel. The counts
            // are shared by the parallel iterations, so each one is raised atomically.
            Parallel.For(0, a_image_data.GetUpperBound(0) + 1, (int x) =>
                {
                    Parallel.For(0, a_image_data.GetUpperBound(1) + 1, (int y) =>
                        {
                            Interlocked.Increment(ref RedFrequencies[a_image_data[x, y].R]);
                            Interlocked.Increment(ref GreenFrequencies[a_image_data[x, y].G]);
                            Interlocked.Increment(ref BlueFrequencies[a_image_data[x, y].B]);
                        });
                });


            // Turns counts into running totals: after this loop, entry v holds how many pixels
            // have value v or lower, and entry 255 equals the pixel count. Count() is 256, and
            // starting at 1 leaves entry 0 as it was.
            for (int i = 1; i < RedFrequencies.Count(); ++i)
            {
                RedFrequencies[i] += RedFrequencies[i - 1];
                GreenFrequencies[i] += GreenFrequencies[i - 1];
                BlueFrequencies[i] += BlueFrequencies[i - 1];
            }

            // Alpha is 255 divided by the pixel count, so the largest running total maps to 255.
            // For four pixels with red 10, 10, 20 and 30, the totals are 2, 3 and 4 and Alpha is
            // 63.75, giving 127, 191 and 255 after truncation.
            float Alpha = (float)(255.0 / ((a_image_data.GetUpperBound(0) + 1) * (a_image_data.GetUpperBound(1) + 1)));

            Parallel.For(0, a_image_data.GetUpperBound(0) + 1, (int x) =>
                {
                    Parallel.For(0, a_image_data.GetUpperBound(1) + 1, (int y) =>
                        {
                            // Each pixel only reads the finished shared totals and writes its own
                            // cell. The product is clamped to 0..255 before the byte cast, and
                            // output alpha is 255.
                            ResultData[x, y] = Color.FromArgb((byte)Math.Min(255, Math.Max(0f, (RedFrequencies[a_image_data[x, y].R] * Alpha))),
                                                              (byte)Math.Min(255, Math.Max(0f, (GreenFrequencies[a_image_data[x, y].G] * Alpha))),
                                                              (byte)Math.Min(255, Math.Max(0f, (BlueFrequencies[a_image_data[x, y].B] * Alpha))));
                        });
                });

            return ResultData;
        } // public static Color[,] EqualizeHistogram( Color[,] a_image_data )

        /// <summary>
        /// Only a_color_channel is remapped; the other two channels keep their source values.
        /// </summary>
        public static ImageData EqualizeHistogram(ImageData a_image_data, ImageData.ColorChannel a_color_channel)
        {
            // GetData followed by a new ImageData gives a separate byte array, so writes to
            // ResultData leave a_image_data unchanged.
            ImageData ResultData = new ImageData(a_image_data.GetData());

            int[] RedFrequencies = new int[256], GreenFrequencies = new int[256], BlueFrequencies = new int[256];

            // All three histograms are built here; the switch below reads only the one for
            // a_color_channel.
            Parallel.For(0, a_image_data.RawData.GetUpperBound(0) + 1, (int x) =>
            {
                Parallel.For(0, a_image_data.RawData.GetUpperBound(1) + 1, (int y) =>
                {
                    Interlocked.Increment(ref RedFrequencies[a_image_data.RawData[x, y, (int)ImageData.ColorChannel.RED]]);
                    Interlocked.Increment(ref GreenFrequencies[a_image_data.RawData[x, y, (int)ImageData.ColorChannel.GREEN]]);
                    Interlocked.Increment(ref BlueFrequencies[a_image_data.RawData[x, y, (int)ImageData.ColorChannel.BLUE]]);
                });
            });


            for (int i = 1; i < RedFrequencies.Count(); ++i)
            {
                RedFrequencies[i] += RedFrequencies[i - 1];
                GreenFrequencies[i] += GreenFrequencies[i - 1];
                BlueFrequencies[i] += BlueFrequencies[i - 1];
            }

            // Same scale as the Color version: 255 over the pixel count taken from the first two
            // dimensions of RawData.
            float Alpha = (float)(255.0 / ((a_image_data.RawData.GetUpperBound(0) + 1) * (a_image_data.RawData.GetUpperBound(1) + 1)));

            Parallel.For(0, a_image_data.RawData.GetUpperBound(0) + 1, (int x) =>
            {
                Parallel.For(0, a_image_data.RawData.GetUpperBound(1) + 1, (int y) =>
                {
                    // The switch picks the same case for every pixel. A value outside the three
                    // enum members writes nothing and leaves ResultData as an unchanged copy.
                    switch(a_color_channel)
                    {
                        case ImageData.ColorChannel.RED:
                            ResultData.RawData[x,y, (int)ImageData.ColorChannel.RED] = (byte)Math.Min(255, Math.Max(0f, (RedFrequencies[a_image_data.RawData[x, y, (int)ImageData.ColorChannel.RED]] * Alpha)));
                            break;

                        case ImageData.ColorChannel.GREEN:
                            ResultData.RawData[x,y, (int)ImageData.ColorChannel.GREEN] = (byte)Math.Min(255, Math.Max(0f, (GreenFrequencies[a_image_data.RawData[x, y, (int)ImageData.ColorChannel.GREEN]] * Alpha)));
                            break;

                        case ImageData.ColorChannel.BLUE:
                            ResultData.RawData[x,y, (int)ImageData.ColorChannel.BLUE] = (byte)Math.Min(255, Math.Max(0f, (BlueFrequencies[a_image_data.RawData[x, y, (int)ImageData.ColorChannel.BLUE]] * Alpha)));
                            break;
                    } // switch(a_color_channel)
                }); // Parallel.For(0, a_image_data.RawData.GetUpperBound(1) + 1, (int y) =>
            }); // Parallel.For(0, a_image_data.RawData.GetUpperBound(0) + 1, (int x) =>

            return ResultData;
        } // public static ImageData EqualizeHistogram( ImageData a_image_data, ImageData.ColorChannel a_color_channel )

        /// <summary>
        /// A channel that already spans 0 to 255 gets P = 1 and L = 0 and comes out unchanged.
        /// </summary>
        public static Color[,] StretchHistogram(Color[,] a_image_data)
        {
            Color[,] ResultData = new Color[a_image_data.GetUpperBound(0) + 1, a_image_data.GetUpperBound(1) + 1];

            // Each minimum starts at 255 and each maximum at 0, so the first pixel read replaces
            // both. After the pass, each pair holds the channel's actual range.
            int RedMin = 255, RedMax = 0, GreenMin = 255, GreenMax = 0, BlueMin = 255, BlueMax = 0;
            // The parallel iterations share the bounds, so each check and update is made under
            // one lock.
            object MinMaxLock = new object();

            // Iteration order across threads is not fixed, which does not matter here because a
            // minimum or maximum comes out the same in any order.
            Parallel.For(0, a_image_data.GetUpperBound(0) + 1, (int x) =>
                {
                    Parallel.For(0, a_image_data.GetUpperBound(1) + 1, (int y) =>
                        {
                            // All six checks sit inside one lock, so one pixel's comparisons and
                            // updates cannot interleave with another's.
                            lock (MinMaxLock)
                            {
                                if (a_image_data[x, y].R < RedMin)
                                {
                                    RedMin = a_image_data[x, y].R;
                                }

                                if (a_image_data[x, y].R > RedMax)
                                {
                                    RedMax = a_image_data[x, y].R;
                                }

                                if (a_image_data[x, y].G < GreenMin)
                                {
                                    GreenMin = a_image_data[x, y].G;
                                }

                                if (a_image_data[x, y].G > GreenMax)
                                {
                                    GreenMax = a_image_data[x, y].G;
                                }

                                if (a_image_data[x, y].B < BlueMin)
                                {
                                    BlueMin = a_image_data[x, y].B;
                                }

                                if (a_image_data[x, y].B > BlueMax)
                                {
                                    BlueMax = a_image_data[x, y].B;
                                }
                            }
                        });
                });

            // Scale and offset of the line v*P + L. For min 50 and max 150, P=2.55 and L=-127.5,
            // so 100 maps to 127. A channel with one value throughout keeps it.
            double PRed = RedMax > RedMin ? 255.0 / (RedMax - RedMin) : 1.0;
            double LRed = RedMax > RedMin ? -RedMin * (255.0 / (RedMax - RedMin)) : 0.0;

            double PGreen = GreenMax > GreenMin ? 255.0 / (GreenMax - GreenMin) : 1.0;
            double LGreen = GreenMax > GreenMin ? -GreenMin * (255.0 / (GreenMax - GreenMin)) : 0.0;

            double PBlue = BlueMax > BlueMin ? 255.0 / (BlueMax - BlueMin) : 1.0;
            double LBlue = BlueMax > BlueMin ? -BlueMin * (255.0 / (BlueMax - BlueMin)) : 0.0;

            // This pass starts only after the bounds pass has returned, so every pixel uses the
            // same final P and L.
            Parallel.For(0, a_image_data.GetUpperBound(0) + 1, (int x) =>
                {
                    Parallel.For(0, a_image_data.GetUpperBound(1) + 1, (int y) =>
                        {
                            // Results are clamped to 0..255 before the byte cast, which truncates,
                            // and alpha is set to 255.
                            ResultData[x, y] = Color.FromArgb(255, (byte)Math.Min(255.0, Math.Max(0.0, PRed * a_image_data[x, y].R + LRed)), 
                                                                   (byte)Math.Min(255.0, Math.Max(0.0, PGreen * a_image_data[x, y].G + LGreen)), 
                                                                   (byte)Math.Min(255.0, Math.Max(0.0, PBlue * a_image_data[x, y].B + LBlue)));
                        });
                });

            return ResultData;
        } // public static Color[,] StretchHistogram( Color[,] a_image_data )

        public static ImageData StretchHistogram(ImageData a_image_data, ImageData.ColorChannel a_color_channel)
        {
            // A separate copy of the source; only the chosen channel is overwritten below.
            ImageData ResultData = new ImageData(a_image_data.GetData());

            int RedMin = 255, RedMax = 0, GreenMin = 255, GreenMax = 0, BlueMin = 255, BlueMax = 0;
            // As above, the bounds are checked and updated under one lock.
            object MinMaxLock = new object();

            // Bounds are gathered for all three channels under one lock, as in the Color version.
            Parallel.For(0, a_image_data.RawData.GetUpperBound(0) + 1, (int x) =>
            {
                Parallel.For(0, a_image_data.RawData.GetUpperBound(1) + 1, (int y) =>
                {
                    lock (MinMaxLock)
                    {
                        if (a_image_data.RawData[x, y, (int)ImageData.ColorChannel.RED] < RedMin)
                        {
                            RedMin = a_image_data.RawData[x, y, (int)ImageData.ColorChannel.RED];
                        }

                        if (a_image_data.RawData[x, y, (int)ImageData.ColorChannel.RED] > RedMax)
                        {
                            RedMax = a_image_data.RawData[x, y, (int)ImageData.ColorChannel.RED];
                        }

                        if (a_image_data.RawData[x, y, (int)ImageData.ColorChannel.GREEN] < GreenMin)
                        {
                            GreenMin = a_image_data.RawData[x, y, (int)ImageData.ColorChannel.GREEN];
                        }

                        if (a_image_data.RawData[x, y, (int)ImageData.ColorChannel.GREEN] > GreenMax)
                        {
                            GreenMax = a_image_data.RawData[x, y, (int)ImageData.ColorChannel.GREEN];
                        }

                        if (a_image_data.RawData[x, y, (int)ImageData.ColorChannel.BLUE] < BlueMin)
                        {
                            BlueMin = a_image_data.RawData[x, y, (int)ImageData.ColorChannel.BLUE];
                        }

                        if (a_image_data.RawData[x, y, (int)ImageData.ColorChannel.BLUE] > BlueMax)
                        {
                            BlueMax = a_image_data.RawData[x, y, (int)ImageData.ColorChannel.BLUE];
                        }
                    }
                });
            });

            // Scale and offset are computed for every channel. A channel holding a single value
            // gets 1 and 0, so it is copied unchanged.
            double PRed = RedMax > RedMin ? 255.0 / (RedMax - RedMin) : 1.0;
            double LRed = RedMax > RedMin ? -RedMin * (255.0 / (RedMax - RedMin)) : 0.0;

            double PGreen = GreenMax > GreenMin ? 255.0 / (GreenMax - GreenMin) : 1.0;
            double LGreen = GreenMax > GreenMin ? -GreenMin * (255.0 / (GreenMax - GreenMin)) : 0.0;

            double PBlue = BlueMax > BlueMin ? 255.0 / (BlueMax - BlueMin) : 1.0;
            double LBlue = BlueMax > BlueMin ? -BlueMin * (255.0 / (BlueMax - BlueMin)) : 0.0;

            Parallel.For(0, a_image_data.RawData.GetUpperBound(0) + 1, (int x) =>
            {
                Parallel.For(0, a_image_data.RawData.GetUpperBound(1) + 1, (int y) =>
                {
                    // Only the case matching a_color_channel writes, using the same formula as the
                    // Color version.
                    switch(a_color_channel)
                    {
                        case ImageData.ColorChannel.RED:
                            ResultData.RawData[x, y, (int)ImageData.ColorChannel.RED] = (byte)Math.Min(255.0, Math.Max(0.0, PRed * a_image_data.RawData[x, y, (int)ImageData.ColorChannel.RED] + LRed));
                            break;
                        case ImageData.ColorChannel.GREEN:
                            ResultData.RawData[x, y, (int)ImageData.ColorChannel.GREEN] = (byte)Math.Min(255.0, Math.Max(0.0, PGreen * a_image_data.RawData[x, y, (int)ImageData.ColorChannel.GREEN] + LGreen));
                            break;
                        case ImageData.ColorChannel.BLUE:
                            ResultData.RawData[x, y, (int)ImageData.ColorChannel.BLUE] = (byte)Math.Min(255.0, Math.Max(0.0, PBlue * a_image_data.RawData[x, y, (int)ImageData.ColorChannel.BLUE] + LBlue));
                            break;
                    } // switch
                });
            });

            // The returned ImageData is new; a_image_data is only read.
            return ResultData;
        } // public static ImageData StretchHistogram( ImageData a_image_data, ImageData.ColorChannel a_color_channel )
    } // public static class HistogramTools
} // namespace JalvaVik.Utilities.HistogramTools
