/*
 * Applies a caller-supplied function to every pixel independently and collects the results in a
 * new image of the same size, leaving the source untouched. The function receives each pixel's
 * colour plus one argument object, which is passed unchanged to every call. One method walks the
 * pixels serially, one spreads them over nested Parallel.For loops, and one works on ImageData and
 * rewrites a single colour channel. The parallel methods block until every pixel is done before
 * they return.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;

namespace JalvaVik.Filters.PerPixel
{
    public static class PerPixelFilter
    {
        /// <summary>
        /// The filter is called once per pixel, row by row. a_argument defaults to null when the
        /// filter needs no extra data.
        /// </summary>
        public static Color[,] RunFilter( Color[,] a_source_data, Func<Color, Object, Color> a_filter, Object a_argument = null)
        {
            Color[,] ReturnValue = new Color[a_source_data.GetUpperBound(0) + 1, a_source_data.GetUpperBound(1) + 1];

            for (int i = 0; i <= a_source_data.GetUpperBound(0); i++)
            {
                for (int j = 0; j <= a_source_data.GetUpperBound(1); j++)
                {
                    ReturnValue[i, j] = a_filter(a_source_data[i, j], a_argument);
                }
            }

            return ReturnValue;
        } // public static Color[,] RunFilter( Color[,] a_source_data, Func<Color, Object, Color> a_filter, Object a_argument = null)

        public static Color[,] RunFilterAsync(Color[,] a_source_data, Func<Color, Object, Color> a_filter, Object a_argument = null)
        {
            Color[,] ResultData = new Color[a_source_data.GetUpperBound(0) + 1, a_source_data.GetUpperBound(1) + 1];

            // Each iteration reads only its own source pixel and writes only its own result cell,
            // so the loops need no locking. The filter and a_argument are shared across threads,
            // so the filter must tolerate concurrent calls.
            Parallel.For(0, a_source_data.GetUpperBound(0) + 1, (int x) =>
            {
                Parallel.For(0, a_source_data.GetUpperBound(1) + 1, (int y) =>
                {
                    ResultData[x, y] = a_filter(a_source_data[x, y], a_argument);
                });
            });

            return ResultData;
        } // public static Color[,] RunFilterAsync( Color[,] a_source_data, Func<Color, Object, Color> a_filter, Object a_argument = null)

        public static ImageData RunFilterAsync( ImageData a_source_data, Func<Color, Object, Color> a_filter, ImageData.ColorChannel a_color_channel, Object a_argument = null)
        {
            // Because the result starts as a copy of the source, the two channels that are not
            // chosen keep their original values.
            ImageData ResultData = new ImageData(a_source_data.GetData());

            Parallel.For(0, a_source_data.RawData.GetUpperBound(0) + 1, (int x) =>
            {
                Parallel.For(0, a_source_data.RawData.GetUpperBound(1) + 1, (int y) =>
                {
                    switch(a_color_channel)
                    {
                        case ImageData.ColorChannel.RED:
                            // The filter sees the full colour, rebuilt from the three bytes with
                            // alpha 255, but only its red component is stored. The green and blue
                            // cases below do the same for their own channel.
                            ResultData.RawData[x, y, (int)a_color_channel] = a_filter(Color.FromArgb(a_source_data.RawData[x, y, (int)ImageData.ColorChannel.RED], a_source_data.RawData[x, y, (int)ImageData.ColorChannel.GREEN], a_source_data.RawData[x, y, (int)ImageData.ColorChannel.BLUE]), a_argument).R;
                            break;
                        case ImageData.ColorChannel.GREEN:
                            ResultData.RawData[x, y, (int)a_color_channel] = a_filter(Color.FromArgb(a_source_data.RawData[x, y, (int)ImageData.ColorChannel.RED], a_source_data.RawData[x, y, (int)ImageData.ColorChannel.GREEN], a_source_data.RawData[x, y, (int)ImageData.ColorChannel.BLUE]), a_argument).G;
                            break;
                        case ImageData.ColorChannel.BLUE:
                            ResultData.RawData[x, y, (int)a_color_channel] = a_filter(Color.FromArgb(a_source_data.RawData[x, y, (int)ImageData.ColorChannel.RED], a_source_data.RawData[x, y, (int)ImageData.ColorChannel.GREEN], a_source_data.RawData[x, y, (int)ImageData.ColorChannel.BLUE]), a_argument).B;
                            break;
                    } // switch
                });
            });

            return ResultData;
        } // public static ImageData RunFilterAsync( ImageData a_source_data, Func<Color, Object, Color> a_filter, ImageData.ColorChannel a_color_channel, Object a_argument = null)
    } // public static class PerPixelFilter
} // namespace JalvaVik.Filters.PerPixel
