/*
 * Stores an image as a width by height by 3 byte array, with one plane each for red, green and
 * blue indexed by ColorChannel, and converts to and from Color grids. Alpha is not kept, and
 * GetData rebuilds every pixel as opaque.
 */
using System;
using System.Threading.Tasks;
using System.Drawing;

namespace JalvaVik
{
    public class ImageData
    {
        public enum ColorChannel { RED = 0, GREEN, BLUE };
        public Byte[, ,] RawData { get; set; }

        public ImageData(Color[,] a_source_data)
        {
            SetData(a_source_data);
        }

        public void SetData(Color[,] a_source_data)
        {
            // RawData is replaced by a new array sized to the source, so earlier contents and
            // dimensions are discarded.
            RawData = new byte[a_source_data.GetUpperBound(0) + 1, a_source_data.GetUpperBound(1) + 1, 3];

            Parallel.For(0, a_source_data.GetUpperBound(0) + 1, (int x) =>
                {
                    // Each iteration writes only the three bytes of its own pixel, so iterations
                    // never touch the same cells.
                    Parallel.For(0, a_source_data.GetUpperBound(1) + 1, (int y) =>
                        {
                            RawData[x, y, (int)ColorChannel.RED] = a_source_data[x, y].R;
                            RawData[x, y, (int)ColorChannel.GREEN] = a_source_data[x, y].G;
                            RawData[x, y, (int)ColorChannel.BLUE] = a_source_data[x, y].B;
                        });
                });
        }

        public Color[,] GetData()
        {
            Color[,] ReturnValue = new Color[RawData.GetUpperBound(0) + 1, RawData.GetUpperBound(1) + 1];

            Parallel.For(0, RawData.GetUpperBound(0) + 1, (int x) =>
                {
                    Parallel.For(0, RawData.GetUpperBound(1) + 1, (int y) =>
                        {
                            ReturnValue[x,y] = Color.FromArgb(RawData[x,y,(int)ColorChannel.RED], RawData[x, y, (int)ColorChannel.GREEN], RawData[x, y, (int)ColorChannel.BLUE]);
                        });
                });

            return ReturnValue;
        }
    } // public class ImageData
} // namespace JalvaVik
