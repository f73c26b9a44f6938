using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using JalvaVik;
using JalvaVik.Extensions;
using TelriNix;
using Xunit;

public class BrailleDisplayTests
{
    [Fact]
    public void CellTextComesBackAsTheDotsItHolds()
    {
        // Each character stores six dots as its code minus 32; 'A' is 65, giving 33, so bits 0 and
        // 5 are set: column 0 row 0 and column 1 row 2 of its cell.
        string[] lines = { "A(!", " _P" };
        Image page = BrailleDisplay.InputToImage(string.Join("\r\n", lines) + "\r\n");

        // Three cells by two lines give 12 by 12 pixels, so each cell takes 4 by 6 pixels of the
        // page image.
        Assert.Equal(new Size(12, 12), page.Size);
        // After `FromRowsAndColumns` the dot grid is 6 by 6: three cells of two dot columns
        // across, and two lines of three dot rows down.
        bool[,] dots = ((Bitmap)BrailleDisplay.FromRowsAndColumns(page)).GetData().ToDots(128);
        Assert.Equal(6, dots.GetLength(0));
        Assert.Equal(6, dots.GetLength(1));
        // Read back the way ConvertToAscii packs a cell: bit k is row k % 3 of column k / 3.
        for (int line = 0; line < 2; line++)
            for (int cell = 0; cell < 3; cell++)
                for (int bit = 0; bit < 6; bit++)
                    Assert.Equal(((lines[line][cell] - 32) & (1 << bit)) != 0, dots[cell * 2 + bit / 3, line * 3 + bit % 3]);
    }

    [Fact]
    public void OtherCharactersAreBlankCells()
    {
        // Form feed is below the space, and '~' is 126, which gives 94 and does not fit in six
        // dots (63 at most). Both cells still take their 4 by 6 pixels, and the input needs no
        // trailing line break.
        Image page = BrailleDisplay.InputToImage("\x0c~");

        Assert.Equal(new Size(8, 6), page.Size);
        Assert.DoesNotContain(true, ((Bitmap)BrailleDisplay.FromRowsAndColumns(page)).GetData().ToDots(128).Cast<bool>());
    }

    [Fact]
    public void ChordBecomesACellAndALabel()
    {
        // Chord bits 0x01 and 0x08 are dots 1 and 4 of the cell, and they map to the letter "c".
        string cell = BrailleDisplay.dots_to_braille(0x01 | 0x08);
        Assert.Equal("c", cell);

        // At 20 dpi the dots of a cell are 2 embosser dots, 4 pixels, apart.
        Bitmap label = (Bitmap)BrailleDisplay.TextToBigImage(cell.ToUpper(), 20);
        // Only the top two rows hold ink: two opaque 2 by 2 squares at x 0 to 1 and x 4 to 5, one
        // for each dot of "C". Every other pixel is fully transparent.
        Assert.Equal(new Size(10, 16), label.Size);
        for (int x = 0; x < label.Width; x++)
            for (int y = 0; y < label.Height; y++)
                Assert.Equal((x < 2 || (x >= 4 && x < 6)) && y < 2 ? 255 : 0, (int)label.GetPixel(x, y).A);

        // An empty string still gives a 1 by 1 image rather than one with a zero size.
        Assert.Equal(new Size(1, 1), BrailleDisplay.TextToBigImage("", 20).Size);
    }

    /// <summary>
    /// Subclasses the display so a test can call the protected `OnMouseDown` with a left click at
    /// given control coordinates.
    /// </summary>
    class Panel : BrailleDisplay
    {
        public void Press(int x, int y) { OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); }
    }

    /// <summary>
    /// At zoom 2, control coordinates are halved before `ImageMouseDown` reports them, so (40, 30)
    /// becomes (20, 15). The scroll area is the image size times the zoom: 100 × 2 = 200.
    /// </summary>
    [Fact]
    public void MouseReportsImagePixelsAtZoom()
    {
        var panel = new Panel();
        panel.Image = new Bitmap(100, 100);
        panel.Zoom = 2f;
        Point reported = Point.Empty;
        panel.ImageMouseDown += (sender, e) => reported = e.Location;

        panel.Press(40, 30);

        Assert.Equal(new Point(20, 15), reported);
        Assert.Equal(new Size(200, 200), panel.AutoScrollMinSize);

        // Beside or below the page, the pointer is reported at the page's edge.
        panel.Press(300, -6);
        // (300, -6) halves to (150, -3), which is clamped to the last column, 99, and the first
        // row, 0.
        Assert.Equal(new Point(99, 0), reported);
    }
}
