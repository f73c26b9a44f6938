/*
 * Starts the editor on a blank 11.5 x 11 in page at 20 dots per inch (216 x 216 embossable dots)
 * for the embosser named by the first argument, "Phoenix (gold)" when none is given.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TelriNix
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            DalleRix.Embosser embosser = new DalleRix.Embosser() { Name = args.Length > 0 ? args[0] : "Phoenix (gold)" };
            WriteableBitmap page = new WriteableBitmap(216, 216, 96d, 96d, PixelFormats.Bgra32, BitmapPalettes.BlackAndWhite);
            new Application().Run(new BrailleEditDisplay(page, new Point(216, 216), new Point(0, 0), 20d, new Point(11.5, 11), true, embosser, new DalleRix.InstalledUnit()));
        }
    }
}
