using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xunit;

public class ConvertorsTests
{
    const string Marker = "\x1B\x04\x00\x00\x01";

    // One page 4 dots wide and 7 rows high: row 0 has dots in columns 0 and 3, the rest is blank.
    static string Page()
    {
        return Page(4, 0x80, 1, 2, 0, 0x80, 1, 0, 2, 0x80, 12, 0, 0, 0xFF);
    }

    // A page 7 rows high of the given width and raster data.
    static string Page(byte width, params byte[] data)
    {
        var bytes = new List<byte> { width, 0, 7, 0, 0, 0, 0, 0, 0, 0, 0 };
        bytes.AddRange(data);
        // Decoded the way the editor reads a .prn file.
        return Encoding.GetEncoding(1252).GetString(bytes.ToArray());
    }

    [Fact]
    public void OnePageJobGivesTheCellsOfItsRaster()
    {
        List<string> pages = Convertors.Convert.doConversion(Marker + Page(), 2);

        Assert.Equal("\u001BFgg2\u001BT@" + "!(" + System.Environment.NewLine + "\x0c\x1a", Assert.Single(pages));

        // Data that stops after row 0 leaves the other rows blank.
        Assert.Contains("@!(" + System.Environment.NewLine, Convertors.Convert.doConversion(Marker + Page(4, 0x80, 1, 2, 0, 0x80, 1, 0, 2, 0xFF), 2)[0]);
        // Dots only in the left half of a page 8 wide keep both of their cells.
        Assert.Contains("@!(" + System.Environment.NewLine, Convertors.Convert.doConversion(Marker + Page(8, 0x80, 1, 2, 0, 0x80, 1, 0, 2, 0x80, 26, 0, 0, 0xFF), 2)[0]);
    }

    [Fact]
    public void FirstPrinterTypeCentresTheLineAndEndsWithoutFormFeed()
    {
        string page = Convertors.Convert.doConversion(Marker + Page(), 1)[0];

        // Two cells centred in the 108 of a line, less the 4 the converter holds back.
        Assert.Equal(new string(' ', 49) + "!(", page.Split('\r', '\n')[0].Substring(8));
        Assert.EndsWith("\n\x1a", page);
    }

    [Fact]
    public void TwoMarkersGiveTwoPages()
    {
        List<string> pages = Convertors.Convert.doConversion(Marker + Page() + Marker + Page(), 2);

        Assert.Equal(2, pages.Count);
        Assert.All(pages, p => Assert.Contains("!(", p));
    }

    [Fact]
    public void TextThatIsNotAJobPassesThrough()
    {
        Assert.Equal(new[] { "plain text" }, Convertors.Convert.doConversion("\0\0plain text", 2).ToArray());
    }
}
