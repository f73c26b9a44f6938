/*
 * Extension methods that copy pixels between a WPF WriteableBitmap and a Color[x, y] grid, and
 * resize one by routing it through the System.Drawing Bitmap helpers. Pixels pass through a byte
 * array whose offsets assume four bytes per pixel in blue, green, red, alpha order. Resize
 * converts the image to a Bitmap with SetData, scales it with BitmapEX.Resize, and copies the
 * result into a new WriteableBitmap.
 */
using System;
using System.Windows.Media.Imaging;
using System.Drawing;
using ETReflection;
using JalvaVik.Exceptions;

namespace JalvaVik.Extensions
{
    public static class WriteableBitmapEX
    {
        public static Color[,] GetData(this WriteableBitmap a_source_image)
        {
            if (a_source_image != null)
            {
                Color[,] Data = new Color[a_source_image.PixelWidth, a_source_image.PixelHeight];

                // The buffer holds width*height*4 bytes, and the offsets below use 4*(y*width+x),
                // so each row is addressed as width*4 bytes.
                byte[] Pixels = new byte[a_source_image.PixelWidth * a_source_image.PixelHeight * 4];
                a_source_image.CopyPixels(Pixels, a_source_image.BackBufferStride, 0);

                for (int y = 0; y < a_source_image.PixelHeight; y++)
                {
                    for (int x = 0; x < a_source_image.PixelWidth; x++)
                    {
                        Data[x, y] = Color.FromArgb(Pixels[4 * (y * a_source_image.PixelWidth + x) + 3],
                                                        Pixels[4 * (y * a_source_image.PixelWidth + x) + 2],
                                                        Pixels[4 * (y * a_source_image.PixelWidth + x) + 1],
                                                        Pixels[4 * (y * a_source_image.PixelWidth + x)]);
                    }
                }

                return Data;
            }
            else
            {
                throw new NullImageException("Object a_source_image has a value of NULL", "a_source_image");
            }
        }

        public static void SetData(this WriteableBitmap a_source_image, Color[,] a_color_data)
        {
            if (a_source_image != null)
            {
                if (a_color_data.GetUpperBound(0) + 1 == a_source_image.PixelWidth && a_color_data.GetUpperBound(1) + 1 == a_source_image.PixelHeight)
                {
                    byte[] Data = new byte[a_source_image.PixelWidth * a_source_image.PixelHeight * 4];
                    // The current pixels are read first, then every pixel is overwritten before
                    // WritePixels copies the whole buffer back.
                    a_source_image.CopyPixels(Data, a_source_image.BackBufferStride, 0);

                    for (int y = 0; y < a_source_image.PixelHeight; y++)
                    {
                        for (int x = 0; x < a_source_image.PixelWidth; x++)
                        {
                            // Each color is split into bytes in blue, green, red, alpha order, the
                            // reverse of ARGB.
                            Data[4 * (y * a_source_image.PixelWidth + x)] = a_color_data[x, y].B;
                            Data[4 * (y * a_source_image.PixelWidth + x) + 1] = a_color_data[x, y].G;
                            Data[4 * (y * a_source_image.PixelWidth + x) + 2] = a_color_data[x, y].R;
                            Data[4 * (y * a_source_image.PixelWidth + x) + 3] = a_color_data[x, y].A;
                        }
                    }

                    a_source_image.WritePixels(new System.Windows.Int32Rect(0, 0, a_source_image.PixelWidth, a_source_image.PixelHeight), Data, a_source_image.BackBufferStride, 0);
                }
                else
                {
                    throw new InvalidDimensionException("Dimensions of a_color_data do not match the dimensions of the calling object.", "a_color_data");
                }
            }
            else
            {
                throw new NullImageException("a_source_image has NULL value.", "a_source_image");
            }         
        }

        public static WriteableBitmap Resize(this WriteableBitmap a_source_image, int a_width, int a_height)
        {
            // The size is validated before the null check, as in BitmapEX.Resize.
            if (a_width <= 0 || a_height <= 0)
            {
                //If this is the invalid value, ask reflection for its instance name
                throw new InvalidDimensionException("Invalid Dimension Specified For Resize.", (a_width <= 0 ? ETReflection.ETReflection.GetInstanceName(a_width) : ETReflection.ETReflection.GetInstanceName(a_height)));
            }

            if (a_source_image != null)
            {
                // Bitmap(int, int) creates a 32bppArgb image, matching the format SetData locks.
                Bitmap Source = new Bitmap(a_source_image.PixelWidth, a_source_image.PixelHeight);
                Source.SetData(a_source_image.GetData());
                // BitmapEX.Resize keeps the aspect ratio, so one side may come out smaller than
                // requested.
                Bitmap Result = Source.Resize(a_width, a_height);
                Source.Dispose();

                // The new bitmap keeps the source's DPI, pixel format and palette, with only the
                // dimensions changed.
                WriteableBitmap NewWBM = new WriteableBitmap(Result.Width, Result.Height, a_source_image.DpiX, a_source_image.DpiY, a_source_image.Format, a_source_image.Palette);
                NewWBM.SetData(Result.GetData());
                // Each intermediate bitmap is disposed as soon as its pixels have been copied.
                Result.Dispose();

                return NewWBM;
            }
            else
            {
                throw new NullImageException("Calling object has a value of NULL.", "a_source_image");
            }
        }
    }
}
