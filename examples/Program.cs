/*
 * Library example: prints an image as braille dots and converts a .prn embosser job into pages.
 * Usage: mono BrailleExample.exe picture.png job.prn
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using JalvaVik;
using JalvaVik.Extensions;
using JalvaVik.Filters.PerPixel;

static class Program
{
    static void Main(string[] args)
    {
        Color[,] pixels = new Bitmap(args[0]).GetData();
        bool[,] dots = PerPixelFilter.RunFilter(pixels, PerPixelFilters.BlackAndWhite).ToDots(128);
        for (int y = 0; y <= dots.GetUpperBound(1); y++)
        {
            StringBuilder line = new StringBuilder();
            for (int x = 0; x <= dots.GetUpperBound(0); x++)
                line.Append(dots[x, y] ? '#' : '.');
            Console.WriteLine(line);
        }

        string job = Encoding.GetEncoding(1252).GetString(File.ReadAllBytes(args[1]));
        var pages = Convertors.Convert.doConversion(job, 2);
        Console.WriteLine("pages: " + pages.Count);
        Console.WriteLine(pages[0]);
    }
}
