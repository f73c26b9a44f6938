/*
 * Exercises the JalvaVik image library on small grids built pixel by pixel: per-pixel, median,
 * morphology, standard deviation and composite filters, histogram tools, thresholding, clustering,
 * HSL conversion, dot extraction and bitmap data access. Grids are indexed [x, y], so the first
 * index is the column. `ImageData` keeps raw bytes as [x, y, channel] with red, green and blue at
 * 0, 1 and 2, and its channel overloads change only the named channel.
 */
using System;
using System.Drawing;
using JalvaVik;
using JalvaVik.Clustering;
using JalvaVik.Extensions;
using JalvaVik.Filters.Composite;
using JalvaVik.Filters.Median;
using JalvaVik.Filters.Morphology;
using JalvaVik.Filters.PerPixel;
using JalvaVik.Filters.StandardDeviation;
using JalvaVik.Utilities;
using JalvaVik.Utilities.HistogramTools;
using Xunit;

public class JalvaVikTests
{
    static Color[,] Grid(int width, int height, Func<int, int, Color> pixel)
    {
        var grid = new Color[width, height];
        for (int x = 0; x < width; x++)
            for (int y = 0; y < height; y++)
                grid[x, y] = pixel(x, y);
        return grid;
    }

    /// <summary>
    /// Gives an opaque gray with all three channels equal to `v`.
    /// </summary>
    static Color Gray(int v) { return Color.FromArgb(v, v, v); }

    /// <summary>
    /// Compares `ToArgb` values because `Color` equality also compares names, so `Color.White`
    /// would not equal `FromArgb(255, 255, 255)`.
    /// </summary>
    static void AllPixels(Color[,] grid, Func<int, int, Color> expected)
    {
        for (int x = 0; x <= grid.GetUpperBound(0); x++)
            for (int y = 0; y <= grid.GetUpperBound(1); y++)
                Assert.Equal(expected(x, y).ToArgb(), grid[x, y].ToArgb());
    }

    [Fact]
    public void PerPixelFiltersReachEveryPixel()
    {
        Color[,] source = Grid(3, 2, (x, y) => Gray(x == 2 ? 200 : 50));

        // Invert maps each channel to 255 minus its value: 200 becomes 55 and 50 becomes 205.
        AllPixels(PerPixelFilter.RunFilter(source, PerPixelFilters.BlackAndWhite), (x, y) => x == 2 ? Color.White : Color.Black);
        AllPixels(PerPixelFilter.RunFilterAsync(source, PerPixelFilters.Invert), (x, y) => Gray(x == 2 ? 55 : 205));
        // Only red is inverted, so green and blue keep 50 or 200.
        ImageData red = PerPixelFilter.RunFilterAsync(new ImageData(source), PerPixelFilters.Invert, ImageData.ColorChannel.RED);
        AllPixels(red.GetData(), (x, y) => x == 2 ? Color.FromArgb(55, 200, 200) : Color.FromArgb(205, 50, 50));
    }

    [Fact]
    public void BlackAndWhiteTakesAThresholdArgument()
    {
        // The threshold is inclusive: a gray equal to it turns white and one just below it turns
        // black. The other per-pixel filters take null as their argument.
        Assert.Equal(Color.White.ToArgb(), PerPixelFilters.BlackAndWhite(Gray(100), 100).ToArgb());
        Assert.Equal(Color.Black.ToArgb(), PerPixelFilters.BlackAndWhite(Gray(99), 100).ToArgb());
        Assert.Equal(Gray(76).ToArgb(), PerPixelFilters.GrayScale(Color.Red, null).ToArgb());
        Assert.Equal(Color.FromArgb(255, 255, 238).ToArgb(), PerPixelFilters.SepiaTone(Color.White, null).ToArgb());
        Assert.Equal(Gray(211).ToArgb(), PerPixelFilters.LogrithmicCompression(Gray(100), null).ToArgb());
    }

    [Fact]
    public void MedianRemovesALonePixel()
    {
        // One bright pixel in a field of 10s is outvoted in every 3 by 3 window it falls in.
        Color[,] source = Grid(4, 4, (x, y) => Gray(x == 1 && y == 2 ? 255 : 10));

        AllPixels(MedianFilter.RunFilter(source, 3), (x, y) => Gray(10));
        ImageData corner = new ImageData(Grid(4, 4, (x, y) => Gray(x == 3 && y == 3 ? 255 : 10)));
        // The corner pixel's window holds eight 10s and one 255, so its red byte becomes 10.
        Assert.Equal(10, MedianFilter.RunFilter(corner, ImageData.ColorChannel.RED, 3).RawData[3, 3, 0]);
        // Every 3x3 window of a 3x3 grid holds all nine values, whose middle is 50.
        AllPixels(MedianFilter.RunFilter(Grid(3, 3, (x, y) => Gray(10 + 10 * (3 * x + y))), 3), (x, y) => Gray(50));
    }

    [Fact]
    public void MorphologyGrowsAndShrinksAPixel()
    {
        Color[,] source = Grid(5, 5, (x, y) => Gray(x == 2 && y == 2 ? 0 : 255));

        // Erode keeps the smallest value under the element, so a dark dot grows to its 3x3
        // neighbourhood; Dilate keeps the largest, so the dot vanishes; Open gives the dot back.
        AllPixels(Morphology.Erode(source, StructuringElement.Square3x3), (x, y) => Gray(Math.Abs(x - 2) <= 1 && Math.Abs(y - 2) <= 1 ? 0 : 255));
        AllPixels(Morphology.Dilate(source, StructuringElement.Square3x3), (x, y) => Gray(255));
        AllPixels(Morphology.Open(source, StructuringElement.Square3x3), (x, y) => source[x, y]);
        // A 1 by 3 element reaches along the second index only.
        AllPixels(Morphology.Erode(source, new int[,] { { 1, 1, 1 } }), (x, y) => Gray(x == 2 && Math.Abs(y - 2) <= 1 ? 0 : 255));

        // On one channel, a dot beside the last row and column reaches them.
        var dark = new ImageData(Grid(5, 5, (x, y) => Gray(x == 3 && y == 3 ? 0 : 255)));
        // Erosion reaches (4, 4) from the dark dot at (3, 3), so the last row and column are
        // processed.
        Assert.Equal(0, Morphology.Erode(dark, StructuringElement.Square3x3, ImageData.ColorChannel.RED).RawData[4, 4, 0]);
        var bright = new ImageData(Grid(5, 5, (x, y) => Gray(x == 3 && y == 3 ? 255 : 0)));
        // Index 2 is blue, the channel dilated here.
        Assert.Equal(255, Morphology.Dilate(bright, StructuringElement.Square3x3, ImageData.ColorChannel.BLUE).RawData[4, 4, 2]);
    }

    [Fact]
    public void StandardDeviationIsZeroOnFlatAreas()
    {
        Color[,] source = Grid(4, 4, (x, y) => Gray(x < 2 ? 0 : 90));

        Color[,] result = StandardDeviation.RunFilter(source, 3);
        // A window clipped to the grid at [3, 3] would hold only 90s and give 0, so the non-zero
        // result shows that edge windows cover more than the clipped neighbourhood.
        Assert.All(new[] { result[3, 3], result[0, 0] }, c => Assert.NotEqual(0, c.R));
        Assert.Equal(0, StandardDeviation.RunFilter(Grid(4, 4, (x, y) => Gray(90)), 3)[3, 3].R);

        // Every window of a 3x3 grid holds one 90 and eight 0s: the mean is 10 and the sample
        // deviation sqrt((80² + 8 * 10²) / 8) is 30.
        Color[,] spot = Grid(3, 3, (x, y) => Gray(x == 1 && y == 1 ? 90 : 0));
        AllPixels(StandardDeviation.RunFilter(spot, 3), (x, y) => Color.FromArgb(30, 30, 30));
        // The async variant must match the plain one.
        AllPixels(StandardDeviation.RunFilterAsync(spot, 3), (x, y) => Color.FromArgb(30, 30, 30));
    }

    [Fact]
    public void CompositeFiltersCombineTwoImages()
    {
        Color[,] a = Grid(2, 2, (x, y) => Gray(200));
        Color[,] b = Grid(2, 2, (x, y) => Gray(x == 1 ? 100 : 30));

        // 200 + 100 is clamped to 255, and 200 + 30 gives 230.
        AllPixels(CompositeFilter.RunFilter(a, b, CompositeFilters.Additive), (x, y) => Gray(x == 1 ? 255 : 230));
        // The absolute differences are |200 − 100| = 100 and |200 − 30| = 170.
        AllPixels(CompositeFilter.RunFilterAsync(a, b, CompositeFilters.AbsoluteValueOfDifference), (x, y) => Gray(x == 1 ? 100 : 170));
        AllPixels(CompositeFilter.RunFilter(new[] { a, b, Grid(2, 2, (x, y) => Gray(20)) }, CompositeFilters.MinFilter), (x, y) => Gray(20));
        // Inputs of different sizes are rejected with an `ArgumentException` or a subclass of it.
        Assert.ThrowsAny<ArgumentException>(() => CompositeFilter.RunFilter(a, new Color[1, 2], CompositeFilters.Additive));
    }

    [Fact]
    public void HistogramEqualizeAndStretchSpreadValues()
    {
        Color[,] source = Grid(2, 2, (x, y) => Gray(x == 0 ? 50 : 150));

        // Each value covers half of the pixels, so 50 maps to 255 × 2 / 4 = 127.5, which truncates
        // to 127, and 150 maps to 255.
        AllPixels(HistogramTools.EqualizeHistogram(source), (x, y) => Gray(x == 0 ? 127 : 255));
        ImageData red = HistogramTools.EqualizeHistogram(new ImageData(source), ImageData.ColorChannel.RED);
        AllPixels(red.GetData(), (x, y) => x == 0 ? Color.FromArgb(127, 50, 50) : Color.FromArgb(255, 150, 150));
        // The stretch sends the smallest value, 50, to 0 and the largest, 150, to 255.
        AllPixels(HistogramTools.StretchHistogram(source), (x, y) => Gray(x == 0 ? 0 : 255));
        ImageData blue = HistogramTools.StretchHistogram(new ImageData(source), ImageData.ColorChannel.BLUE);
        AllPixels(blue.GetData(), (x, y) => x == 0 ? Color.FromArgb(50, 50, 0) : Color.FromArgb(150, 150, 255));

        // A channel with one value throughout keeps it.
        Color[,] flatRed = Grid(2, 2, (x, y) => Color.FromArgb(90, 0, x * 51));
        // Red is 90 throughout, so it has no range to stretch and stays 90, while blue's 0 and 51
        // stretch to 0 and 255.
        AllPixels(HistogramTools.StretchHistogram(flatRed), (x, y) => Color.FromArgb(90, 0, x * 255));
        Assert.Equal(90, HistogramTools.StretchHistogram(new ImageData(flatRed), ImageData.ColorChannel.RED).RawData[1, 1, 0]);
    }

    [Fact]
    public void OptimalThresholdLiesBetweenTheTwoClasses()
    {
        Color[,] source = Grid(4, 4, (x, y) => Gray(x < 2 ? 40 : 200));

        // Half the pixels are 40 and half are 200, and 120 is their midpoint.
        Assert.Equal(120, JalvaVikUtility.GetOptimalThreshold(source));
        // The last row and column count too.
        Assert.Equal(120, JalvaVikUtility.GetOptimalThreshold(Grid(2, 2, (x, y) => Gray(x == 1 && y == 1 ? 200 : 40))));
    }

    [Fact]
    public void OneClusterTakesTheMemberNearestTheMean()
    {
        Color[,] source = Grid(3, 1, (x, y) => Gray(new[] { 10, 20, 90 }[x]));

        // The mean of 10, 20 and 90 is 40; 20 is the nearest member (distance 20, against 30 and
        // 50), so every pixel takes it.
        AllPixels(KMeansClusteringTool.RunClusterAnalysis(1, source, (a, b) => Math.Abs(a - b), c => c.R), (x, y) => Gray(20));
    }

    [Fact]
    public void HslConvertsBothWays()
    {
        // Hue is measured in degrees and saturation and luminance run from 0 to 1, so pure red
        // gives 0, 1 and 0.5.
        HSLColor hsl = HSLColor.FromRGB(Color.FromArgb(255, 0, 0));

        Assert.Equal(0f, hsl.Hue);
        Assert.Equal(1f, hsl.Saturation);
        Assert.Equal(0.5f, hsl.Luminance);
        Assert.Equal(Color.FromArgb(0, 255, 0).ToArgb(), new HSLColor(120, 1, 0.5f).RGB.ToArgb());
        // With saturation 0 the hue is ignored, and luminance 0.5 gives 127.5, which truncates to
        // 127.
        Assert.Equal(Gray(127).ToArgb(), new HSLColor(300, 0, 0.5f).RGB.ToArgb());
    }

    [Fact]
    public void ToDotsRaisesDarkPixels()
    {
        // 102 is darker than the threshold of 128, so that dot is raised; 130 is not. The result
        // keeps the [x, y] layout.
        bool[,] dots = Grid(2, 1, (x, y) => Gray(x == 0 ? 102 : 130)).ToDots(128);

        Assert.Equal(new[,] { { true }, { false } }, dots);
    }

    [Fact]
    public void BitmapDataRoundTripsAndChecksDimensions()
    {
        var bitmap = new Bitmap(3, 2);
        bitmap.SetData(Grid(3, 2, (x, y) => Gray(10 * x + y)));

        AllPixels(bitmap.GetData(), (x, y) => Gray(10 * x + y));
        // In both cases the longer side becomes 200 and the other side keeps the 2:1 ratio.
        Assert.Equal(new Size(200, 100), new Bitmap(800, 400).Resize(300, 200).Size);
        Assert.Equal(new Size(100, 200), new Bitmap(400, 800).Resize(200, 300).Size);
        // A 2 by 2 grid does not match the 3 by 2 bitmap and is rejected.
        Assert.ThrowsAny<ArgumentException>(() => bitmap.SetData(new Color[2, 2]));
        // Because `GetData` is an extension method, calling it on null reaches the method and
        // fails there.
        Assert.ThrowsAny<NullReferenceException>(() => ((Bitmap)null).GetData());
    }

    [Fact]
    public void ImageDataKeepsColoursAndDropsAlpha()
    {
        // Alpha 7 is dropped: `RawData` keeps only red, green and blue, and `GetData` returns
        // opaque colours.
        var data = new ImageData(Grid(2, 1, (x, y) => Color.FromArgb(7, 1, 2, 3)));

        Assert.Equal(new byte[] { 1, 2, 3 }, new[] { data.RawData[1, 0, 0], data.RawData[1, 0, 1], data.RawData[1, 0, 2] });
        AllPixels(data.GetData(), (x, y) => Color.FromArgb(1, 2, 3));
    }
}
