/*
 * Converts printer data that begins with ESC 0x04 into text pages, splitting it into pages at each
 * ESC 0x04 0x00 0x00 0x01 marker. Each page's run-length coded raster is decoded into a
 * width-by-height byte grid, trimmed to the columns holding non-zero cells, and re-encoded as
 * lines of characters that each carry a 2-by-3 block of dots. The COM-visible entry point passes
 * straight to the private worker, which returns one string per page. Other input comes back as one
 * unchanged string. A page wider than 12 inches stops the work with a message box and an "Error"
 * entry.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Text;

namespace Convertors
{
    public class Convert
    {
        /// <summary>
        /// The phoenixType argument selects output options: 1 centres each line with spaces, and 2
        /// adds a form feed before the closing 0x1A.
        /// </summary>
        [ComVisible(true)]
        public static List<string> doConversion(string stringToConvert, int phoenixType)
        {
            return thisConversion(stringToConvert, phoenixType);
        }

        /// <summary>
        /// Builds a new list on each call, adding pages in input order.
        /// </summary>
        private static List<string> thisConversion(string stringToConvert, int phoenixType)
        {
            List<string> convertedStrings = new List<string>();

            // Leading NUL characters are dropped first so that a stream padded with NULs still
            // passes the ESC 0x04 test below.
            stringToConvert = stringToConvert.TrimStart('\0');

            if (stringToConvert.StartsWith("\x1B\x04", StringComparison.Ordinal))
            {
                List<string> chunk = new List<string>();
                int idx;
                // Each pass moves past one ESC 0x04 and takes the text up to the next full marker
                // as a chunk. The string is not cut past that chunk, so the next pass finds the
                // same marker and cuts after it; a chunk cut this way starts with the 0x00 0x00
                // 0x01 that followed its ESC 0x04.
                while (stringToConvert != "")
                {
                    idx = stringToConvert.IndexOf("\x1B\x04\x00\x00\x01", StringComparison.Ordinal);
                    if (idx == -1)
                    {
                        idx = stringToConvert.IndexOf("\x1B\x04", StringComparison.Ordinal);

                        if (idx == -1)
                            break;
                    }
                    stringToConvert = stringToConvert.Substring(idx + 2);
                    idx = stringToConvert.IndexOf("\x1B\x04\x00\x00\x01", StringComparison.Ordinal);

                    if (idx == -1)
                        break;
                    chunk.Add(stringToConvert.Substring(0, idx));
                }

                // Whatever is left after the last marker, or after a break, becomes the final
                // page, so the list holds at least one chunk.
                chunk.Add(stringToConvert);

                for (int c = 0; c < chunk.Count; c++)
                {

                    string pageData;
                    // Pages normally drop the three marker bytes left after ESC 0x04; a lone chunk
                    // that still starts with ESC 0x04 0x00 drops five characters instead.
                    if (chunk.Count == 1 && chunk[0].StartsWith("\x1b\x04\x00", StringComparison.Ordinal))
                        pageData = chunk[0].Remove(0, 5);
                    else
                        pageData = chunk[c].Remove(0, 3);

                    // Code page 1252 gives one byte per character, so character offsets and byte
                    // offsets match.
                    var bytes = Encoding.GetEncoding("Windows-1252").GetBytes(pageData);

                    int resolution = 20;
                    // Width and height are 16-bit little-endian values from the first four bytes;
                    // at 20 dots per inch a width of 240 is the most allowed, while 241 gives
                    // 12.05 inches and the error below.
                    ushort x = (ushort)(bytes[0] + (bytes[1] << 8));
                    ushort y = (ushort)(bytes[2] + (bytes[3] << 8));

                    byte[,] raster = new byte[x, y];

                    // Any page over 12 inches ends the job: "Error" follows the pages already
                    // converted.
                    if ((float)x / resolution > 12)
                    {
                        // The message box is modal, so conversion waits until it is closed.
                        System.Windows.Forms.MessageBox.Show("Cannot convert this prn.\nThe form size is too large\nPaper width must be less than or equal to 12 inches\n" +
                            "width = " + ((float)x / resolution).ToString());
                        convertedStrings.Add("Error");
                        return convertedStrings;
                    }

                    // Pixel data starts 11 bytes into the page, so a page needs at least 11 bytes.
                    int imageSize = bytes.Length - 11;

                    byte[] image = new byte[imageSize];

                    Array.Copy(bytes, 11, image, 0, imageSize);

                    int index = 0;
                    int row = 0;

                    // The data is decoded once; rows it does not reach stay blank.
                    if (row < y)
                    {
                        for (int i = 0; i < image.Length; i++)
                        {
                            if (row >= y)
                                break;

                            // 0xC0 n moves the write position down n rows without changing the
                            // column; any byte at a command position other than 0x80 or 0xC0 is
                            // passed over.
                            if (image[i] == 0xC0)
                            {
                                row += image[i + 1];
                                i += 1;
                            }
                            else if (image[i] == 0x80)
                            {
                                // 0x80 n a b writes the pair a, b n times, wrapping to the next
                                // row at the width; for example 80 03 AA BB fills six cells AA BB
                                // AA BB AA BB.
                                for (int j = 0; j < image[i + 1]; j++)
                                {
                                    if (index >= x)
                                    {
                                        index = 0;
                                        row++;
                                    }
                                    raster[index++, row] = image[i + 2];
                                    if (index >= x)
                                    {
                                        index = 0;
                                        row++;
                                    }
                                    raster[index++, row] = image[i + 3];
                                }
                                i += 4;

                                // A 0x00 after a repeat starts a literal run that lasts until the
                                // next 0x80 or 0xC0 byte, or the end of the data.
                                if (i < image.Length && image[i] == 0x00)
                                {
                                    // The 0x00 and the byte after it are both passed over before
                                    // literal bytes are copied.
                                    i += 2;
                                    while (i < image.Length && image[i] != 0x80 && image[i] != 0xC0)
                                    {
                                        if (index >= x)
                                        {
                                            index = 0;
                                            row++;
                                        }
                                        raster[index++, row] = image[i];
                                        i += 1;
                                    }
                                }
                                // Steps back one so the loop's own increment lands on the next
                                // command byte instead of skipping it.
                                i--;
                            }
                            // Wraps after every command so a row ending exactly at the width sends
                            // the next write to column 0 of the next row.
                            if (index >= x)
                            {
                                index = 0;
                                row++;
                            }
                        }
                    }

                    // xStart becomes the smallest first non-zero column over all rows and xEnd the
                    // largest last one. Since xStart begins at the middle, it never moves right of
                    // x/2; a page of zeros leaves xStart at x/2 and xEnd at 0, so each line gets
                    // no cells.
                    int xStart = x / 2;
                    int xEnd = 0;
                    bool xStartFound = false;
                    bool xEndFound = false;
                    for (int i = 0; i < y; i++)
                    {
                        xStartFound = false;
                        xEndFound = false;
                        for (int j = 0; j < x; j++)
                        {
                            byte startValue = raster[j, i];
                            byte endValue = raster[x - 1 - j, i];

                            if (startValue != 0)
                            {
                                if (!xStartFound)
                                {
                                    if (j < xStart)
                                        xStart = j;
                                    xStartFound = true;
                                }
                            }

                            if (endValue != 0)
                            {
                                if (!xEndFound)
                                {
                                    if (x - 1 - j > xEnd)
                                        xEnd = x - 1 - j;
                                    xEndFound = true;
                                }
                            }
                        }
                    }

                    // Caps the printed span at 216 columns, xStart through xStart + 215.
                    if (xEnd - xStart >= 216)
                        xEnd = xStart + 215;

                    // Keeps xEnd at least two below the width so the j + 1 column read while
                    // packing stays inside the raster.
                    if (xEnd >= raster.GetLength(0) - 1)
                        xEnd = raster.GetLength(0) - 2;

                    // Each text line takes three rows, and rows from y - 4 on are never read; with
                    // y = 100, lines start at rows 0, 3, ..., 93, giving 32 lines.
                    int length = y - 4;
                    StringBuilder sb = new StringBuilder();
                    char escapeChar = (char)27;
                    // The header ends with a character made from the page height in whole inches
                    // plus 64; y = 100 gives 5, so 'E'.
                    sb.Append(escapeChar + "Fgg2" + escapeChar + "T" + (char)(y / resolution + 64));

                    int tabSpace = 0;
                    if ((xEnd - xStart < 215) && phoenixType == 1)
                    {
                        // Centres the picture in the 216-dot width, where a space is a cell two
                        // dots wide; for example 116 dots wide gives 25 cells of padding, and 21
                        // spaces are written per line.
                        tabSpace = (216 - (xEnd - xStart)) / 4;
                    }

                    for (int i = 0; i < length; i += 3)
                    {
                        if (tabSpace != 0 && phoenixType == 1)
                        {
                            // Only tabSpace - 4 spaces are written, so a padding of four cells or
                            // fewer writes none.
                            for (int j = 0; j < tabSpace - 4; j++)
                            {
                                sb.Append(' ');
                            }
                        }

                        // Each character covers columns j and j + 1, so the span is read two
                        // columns at a time.
                        for (int j = xStart; j <= xEnd; j += 2)
                        {
                            // pack two 3-dot tall columns into a byte
                            // Raster values of 0 or 1 count as blank; only values above 1 raise a
                            // dot. Adding 32 keeps every cell at or above the space character.
                            byte value = (byte)(
                                (raster[j, i] > 1 ? 1 : 0) +
                                ((raster[j, i + 1] > 1 ? 1 : 0) << 1) +
                                ((raster[j, i + 2] > 1 ? 1 : 0) << 2) +
                                ((raster[j + 1, i] > 1 ? 1 : 0) << 3) +
                                ((raster[j + 1, i + 1] > 1 ? 1 : 0) << 4) +
                                ((raster[j + 1, i + 2] > 1 ? 1 : 0) << 5) + 32);

                            // The value runs from 32 to 95, since the six bits add at most 63.
                            sb.Append((char)value);
                        }
                        sb.Append(Environment.NewLine);
                    }

                    // Type 2 puts a form feed before the 0x1A that ends every page.
                    if (phoenixType == 2)
                        sb.Append("\x0c\x1a");
                    else
                        sb.Append("\x1a");
                    convertedStrings.Add(sb.ToString());
                }
            }
            else
            {
                // Input not starting with ESC 0x04 is returned as a single string, with only its
                // leading NULs removed.
                convertedStrings.Add(stringToConvert);
            }

            return convertedStrings;
        }
    }
}
