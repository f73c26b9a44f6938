/*
 * Extension methods that copy pixels between a System.Drawing Bitmap and a Color[x, y] grid, and
 * resize a bitmap while keeping its aspect ratio. GetData and SetData lock the whole image as
 * 32-bit ARGB, walk it pixel by pixel through the unsafe GetColor and SetColor helpers, then
 * unlock it. The BitmapData from the lock must be the one passed to the helpers and then back to
 * UnlockImage. Resize fits the longer side to the smaller of the two requested dimensions. A null
 * image raises NullImageException and a bad size raises InvalidDimensionException.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using ETReflection;
using JalvaVik.Exceptions;

namespace JalvaVik.Extensions
{
    public static class BitmapEX
    {
        public static Color[,] GetData(this Bitmap a_source_image)
        {
            if (a_source_image != null)
            {
                BitmapData ImageData = LockImage(a_source_image);
                Color[,] Data = new Color[a_source_image.Width, a_source_image.Height];

                for (int y = 0; y < a_source_image.Height; y++)
                {
                    for (int x = 0; x < a_source_image.Width; x++)
                    {
                        Data[x, y] = GetColor(ImageData, x, y);
                    }
                }

                UnlockImage(a_source_image, ImageData);

                return Data;
            }
            else
            {
                throw new NullImageException("Object a_source_image has a value of NULL", "a_source_image");
            }
        }

        public static void SetData(this Bitmap a_source_image, Color[,] a_color_data)
        {
            if (a_source_image != null)
            {
                // GetUpperBound gives the last index, so adding 1 gives the length; the grid must
                // match the image exactly, with x first.
                if (a_color_data.GetUpperBound(0) + 1 == a_source_image.Width && a_color_data.GetUpperBound(1) + 1 == a_source_image.Height)
                {
                    BitmapData ImageData = LockImage(a_source_image);

                    for (int y = 0; y < a_source_image.Height; y++)
                    {
                        for (int x = 0; x < a_source_image.Width; x++)
                        {
                            SetColor(ImageData, x, y, a_color_data[x, y]);
                        }
                    }

                    UnlockImage(a_source_image, ImageData);
                }
                else
                {
                    throw new InvalidDimensionException("Color Data Has Incompatible Dimensions.", "a_color_data");
                }
            }
            else
            {
                throw new NullImageException("Object a_source_image has a value of NULL", "a_source_image");
            }
        }

        #region Coloring

        internal static unsafe Color GetColor(BitmapData a_bitmap_data, int a_x, int a_y)
        {
            byte* ptr = (byte*)a_bitmap_data.Scan0;

            // Stride is the byte length of one row, padding included, so it is used for y, while x
            // advances 4 bytes per pixel in the 32-bit format.
            ptr += (a_y * a_bitmap_data.Stride) + (a_x * 4);

            // The 32-bit ARGB format stores each pixel in memory as blue, green, red, alpha, so
            // the bytes are read in reverse.
            return Color.FromArgb(ptr[3], ptr[2], ptr[1], ptr[0]);
        }

        internal static unsafe void SetColor(BitmapData a_bitmap_data, int a_x, int a_y, Color a_color)
        {
            byte* ptr = (byte*)a_bitmap_data.Scan0;

            ptr += (a_y * a_bitmap_data.Stride) + (a_x * 4);

            ptr[3] = a_color.A;
            ptr[2] = a_color.R;
            ptr[1] = a_color.G;
            // Same byte order as GetColor: blue at offset 0, alpha at offset 3.
            ptr[0] = a_color.B;
        }
        #endregion

        #region Image Locking
        internal static BitmapData LockImage(this Bitmap a_source_image)
        {     
            if (a_source_image != null)
            {
                // LockBits converts to Format32bppArgb whatever the bitmap's own format, which is
                // what the 4-byte offsets in GetColor and SetColor assume; ReadWrite lets one lock
                // serve both reading and writing.
                return a_source_image.LockBits(new Rectangle(0, 0, a_source_image.Width, a_source_image.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            }
            else
            { 
                throw new NullImageException("Object a_source_image has a value of NULL", "a_source_image");
            }
        }

        internal static void UnlockImage(this Bitmap a_source_image, BitmapData a_bitmap_data)
        {            
            if (a_source_image != null)
            {
                // Must receive the BitmapData returned by LockImage for this same bitmap; until
                // then the pixel buffer stays locked.
                a_source_image.UnlockBits(a_bitmap_data);
            }
            else
            {
                throw new NullImageException("Object a_source_image has a value of NULL", "a_source_image");
            }
        }
        #endregion

        #region Resize
        public static Bitmap Resize(this Bitmap a_source_image, int desired_width, int desired_height)
        {
            // Sizes are checked before the null check, so a null image with a bad size reports the
            // size.
            if (desired_width <= 0 || desired_height <= 0)
            {
                //If this is the invalid value, ask reflection for its instance name
                throw new InvalidDimensionException("Invalid Dimension Specified For Resize.", (desired_width <= 0 ? ETReflection.ETReflection.GetInstanceName(desired_width) : ETReflection.ETReflection.GetInstanceName(desired_height)));
            }

            if (a_source_image != null)
            {
                int width = 0;
                int height = 0;

                // The longer side becomes the smaller requested dimension: a 400x200 image with
                // 300x100 requested gives 100x50, and a 200x400 image with 100x300 requested gives
                // 50x100.
                if (a_source_image.Width >= a_source_image.Height)
                {
                    if (desired_width > desired_height)
                    {
                        desired_width = desired_height;
                    }

                    width = desired_width;
                    // Truncated toward zero, but at least 1, so a very wide image still gives a
                    // bitmap the constructor accepts.
                    height = Math.Max(1, (int)(desired_width * ((double)a_source_image.Height / a_source_image.Width)));
                }
                else
                {
                    if (desired_width <= desired_height)
                    {
                        desired_height = desired_width;
                    }

                    height = desired_height;
                    width = Math.Max(1, (int)(desired_height * ((double)a_source_image.Width / a_source_image.Height)));
                }

                // The Bitmap(Image, Size) constructor draws a scaled copy; the source is left as
                // it was and stays with the caller.
                return new Bitmap(a_source_image, new Size(width, height));
            }
            else
            {
                //Throw a NullReferenceException
                throw new NullImageException("Object a_source_image has a value of NULL", "a_source_image");
            }
        }
        #endregion
    }
}
