/*
 * Turns a colour image into a same-sized grid of flags, one per pixel, where true marks a pixel
 * whose brightness falls below a threshold.
 */
using System.Drawing;

namespace JalvaVik
{
    public static class BrailleTools
    {
        public static bool[,] ToDots(this Color[,] a_source_image, int a_threshold = 128)
        {
            bool[,] ReturnValue = new bool[a_source_image.GetUpperBound(0) + 1, a_source_image.GetUpperBound(1) + 1];

            for (int i = 0; i <= ReturnValue.GetUpperBound(0); i++)
            {
                for (int j = 0; j <= ReturnValue.GetUpperBound(1); j++)
                {
                    // GetBrightness gives 0 to 1, so it is scaled to 0..255 before the comparison.
                    // For example, gray 100,100,100 gives 100, which is below the default 128, so
                    // that pixel becomes true.
                    if (a_source_image[i, j].GetBrightness() * 255f < a_threshold)
                    {
                        ReturnValue[i, j] = true;
                    }
                    else
                    {
                        ReturnValue[i, j] = false;
                    }
                }
            }

            return ReturnValue;
        } // public static bool[,] ToDots(this Color[,] a_source_image, int a_threshold = 128 )
    } // public static class BrailleTools
} // namespace JalvaVik
