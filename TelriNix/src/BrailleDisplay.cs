/*
 * The editor's drawing panel: a Windows Forms panel that shows Image scaled by Zoom, scrolls when
 * the scaled page is larger than the panel, and reports mouse actions in Image pixels. A page
 * image holds 2x2 pixels per embosser dot, Black for a raised dot and LightGray for blank paper.
 * The static methods convert between braille cell text and page images: each character from ' '
 * to '_' is a cell of value c - 32 whose bit k raises the dot at cell row k % 3, cell column k / 3.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using JalvaVik.Extensions;

namespace TelriNix
{
    public class BrailleDisplay : Panel
    {
        /// <summary>
        /// Braille ASCII: the character at index v is the cell whose six dots make the value v.
        /// </summary>
        public const string BrailleAscii = " a1b'k2l@cif/msp\"e3h9o6r^djg>ntq,*5<-u8v.%[$+x!&;:4\\0z7(_?w]#y)=";

        public delegate void MouseEventHandler(object sender, System.Windows.Forms.MouseEventArgs e);

        /// <summary>
        /// Raised from the panel's own mouse events, with X and Y in Image pixels.
        /// </summary>
        public event MouseEventHandler ImageMouseDown;
        public event MouseEventHandler ImageMouseMove;
        public event MouseEventHandler ImageMouseUp;

        private System.Drawing.Image m_image;
        private float m_zoom = 1f;

        public BrailleDisplay()
        {
            this.AutoScroll = true;
            this.DoubleBuffered = true;
            this.BackColor = Color.White;
            // Lets the panel take the focus, so that wheel events reach it.
            this.SetStyle(ControlStyles.Selectable, true);
        }

        public System.Drawing.Image Image
        {
            get { return m_image; }
            set { m_image = value; BrailleImage(); }
        }

        /// <summary>
        /// Display scale, 1 = 100%.
        /// </summary>
        public float Zoom
        {
            get { return m_zoom; }
            set { m_zoom = value; BrailleImage(); }
        }

        /// <summary>
        /// Sizes the scroll area to the zoomed image and repaints.
        /// </summary>
        public void BrailleImage()
        {
            this.AutoScrollMinSize = m_image == null ? Size.Empty :
                new Size((int)(m_image.Width * m_zoom), (int)(m_image.Height * m_zoom));
            this.Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (m_image == null)
                return;
            // Nearest neighbour keeps each dot a sharp square at any zoom.
            e.Graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
            e.Graphics.PixelOffsetMode = PixelOffsetMode.Half;
            e.Graphics.DrawImage(m_image, new Rectangle(this.AutoScrollPosition, this.AutoScrollMinSize));
        }

        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseDown(e);
            ImageMouseDown?.Invoke(this, ToImage(e));
        }

        protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseMove(e);
            ImageMouseMove?.Invoke(this, ToImage(e));
        }

        protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseUp(e);
            ImageMouseUp?.Invoke(this, ToImage(e));
        }

        /// <summary>
        /// The pointer in Image pixels; a point beyond an edge of the image is reported at that edge.
        /// </summary>
        private System.Windows.Forms.MouseEventArgs ToImage(System.Windows.Forms.MouseEventArgs e)
        {
            int x = (int)((e.X - this.AutoScrollPosition.X) / m_zoom), y = (int)((e.Y - this.AutoScrollPosition.Y) / m_zoom);
            if (m_image != null)
            {
                x = Math.Max(0, Math.Min(x, m_image.Width - 1));
                y = Math.Max(0, Math.Min(y, m_image.Height - 1));
            }
            return new System.Windows.Forms.MouseEventArgs(e.Button, e.Clicks, x, y, e.Delta);
        }

        /// <summary>
        /// Draws braille cell text as a page: a line is three dot rows, a character two dot
        /// columns. '\r' is ignored and a line ends at '\n'; characters outside ' ' to '_' are
        /// blank cells.
        /// </summary>
        public static System.Drawing.Image InputToImage(string text)
        {
            string[] lines = text.Replace("\r", "").Split('\n');
            int lineCount = lines.Length;
            // A final newline ends the last line rather than starting an empty one.
            if (lineCount > 1 && lines[lineCount - 1].Length == 0)
                lineCount--;
            int cellCount = 1;
            foreach (string line in lines)
                cellCount = Math.Max(cellCount, line.Length);

            Bitmap page = new Bitmap(cellCount * 4, lineCount * 6);
            using (Graphics g = Graphics.FromImage(page))
            {
                g.Clear(Color.LightGray);
                for (int row = 0; row < lineCount; row++)
                {
                    for (int col = 0; col < lines[row].Length; col++)
                    {
                        int value = lines[row][col] >= ' ' && lines[row][col] <= '_' ? lines[row][col] - 32 : 0;
                        for (int bit = 0; bit < 6; bit++)
                        {
                            if ((value & (1 << bit)) != 0)
                                g.FillRectangle(Brushes.Black, (col * 2 + bit / 3) * 2, (row * 3 + bit % 3) * 2, 2, 2);
                        }
                    }
                }
            }
            return page;
        }

        /// <summary>
        /// Shrinks a page to one pixel per dot: black where the 2x2 block holds a dark pixel, white
        /// elsewhere.
        /// </summary>
        public static System.Drawing.Image FromRowsAndColumns(System.Drawing.Image page)
        {
            Color[,] pixels = new Bitmap(page).GetData();
            Color[,] dots = new Color[page.Width / 2, page.Height / 2];
            for (int x = 0; x <= dots.GetUpperBound(0); x++)
            {
                for (int y = 0; y <= dots.GetUpperBound(1); y++)
                {
                    bool raised = false;
                    for (int i = 0; i < 4; i++)
                        raised |= pixels[x * 2 + i % 2, y * 2 + i / 2].GetBrightness() < 0.5f;
                    dots[x, y] = raised ? Color.Black : Color.White;
                }
            }
            Bitmap result = new Bitmap(dots.GetUpperBound(0) + 1, dots.GetUpperBound(1) + 1);
            result.SetData(dots);
            return result;
        }

        /// <summary>
        /// The braille character whose six dots make the value (dot 1 = 0x01 to dot 6 = 0x20).
        /// </summary>
        public static string dots_to_braille(byte value)
        {
            return BrailleAscii[value & 0x3F].ToString();
        }

        /// <summary>
        /// Draws a label as braille dots, 2x2 pixels each, in black on a transparent image, with
        /// dots 0.1 in, cells 0.25 in and lines 0.4 in apart at dpi embosser dots per inch.
        /// </summary>
        public static System.Drawing.Image TextToBigImage(string text, int dpi)
        {
            string[] lines = text.ToLowerInvariant().Replace("\r", "").Split('\n');
            int dotStep = Math.Max(2, (int)Math.Round(0.1 * dpi)) * 2;
            int cellStep = Math.Max(2, (int)Math.Round(0.25 * dpi)) * 2;
            int lineStep = Math.Max(2, (int)Math.Round(0.4 * dpi)) * 2;
            int cellCount = 0;
            foreach (string line in lines)
                cellCount = Math.Max(cellCount, line.Length);
            if (cellCount == 0)
                return new Bitmap(1, 1);

            Bitmap label = new Bitmap(cellCount * cellStep, lines.Length * lineStep);
            using (Graphics g = Graphics.FromImage(label))
            {
                g.Clear(Color.Transparent);
                for (int row = 0; row < lines.Length; row++)
                {
                    for (int col = 0; col < lines[row].Length; col++)
                    {
                        int value = Math.Max(0, BrailleAscii.IndexOf(lines[row][col]));
                        for (int bit = 0; bit < 6; bit++)
                        {
                            if ((value & (1 << bit)) != 0)
                                g.FillRectangle(Brushes.Black, col * cellStep + (bit / 3) * dotStep, row * lineStep + (bit % 3) * dotStep, 2, 2);
                        }
                    }
                }
            }
            return label;
        }
    }
}
