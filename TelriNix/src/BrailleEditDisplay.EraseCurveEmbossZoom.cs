/*
 * Implements the editor's drawing tools, embossing and zoom commands. Each tool arms itself by
 * subscribing mouse handlers on BrailleDisplayPanel and swaps them as the gesture moves on.
 * Previews are drawn after RestoreBackup returns the images to the last PreserveBackup snapshot. A
 * finished edit is painted onto both the panel image and bdp.Image; bdp.Image then becomes
 * SourceImage, and the panel is refreshed either by grid_on or by taking bdp.Image directly.
 * Embossing turns the panel image into dots, packs them into cell characters, wraps them in
 * command strings chosen by model and resolution, and sends one job per copy to the printer picked
 * in a dialog.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TelriNix
{
    public partial class BrailleEditDisplay
    {
        #region Rectangle Erase
        /// <summary>
        /// Finishes a rectangle erase on release. CircleCenter holds the corner where the drag
        /// began, and the release point is the opposite corner.
        /// </summary>
        protected void BrailleDisplayPanel_RectangleEraseMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            PushUndo();
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                // Unsubscribing the move and up handlers ends the rubber-band preview, so later
                // moves no longer redraw the rectangle.
                BrailleDisplayPanel.ImageMouseMove -= BrailleDisplayPanel_RectangleEraseMouseMove;
                BrailleDisplayPanel.ImageMouseUp -= BrailleDisplayPanel_RectangleEraseMouseUp;
                // Returns the image to its pre-drag snapshot, which removes the preview outline
                // before the real fill is painted.
                RestoreBackup();
                Graphics g = Graphics.FromImage(this.BrailleDisplayPanel.Image);
                // Min and Abs make the rectangle valid in any drag direction. For example, a press
                // at (50,10) and a release at (20,40) give x=20, y=10, width=30 and height=30.
                g.FillRectangle(System.Drawing.Brushes.LightGray, Math.Min(CircleCenter.Value.X, e.Location.X), Math.Min(CircleCenter.Value.Y, e.Location.Y), Math.Abs(Math.Max(CircleCenter.Value.X, e.Location.X) - Math.Min(CircleCenter.Value.X, e.Location.X)), Math.Abs(Math.Max(CircleCenter.Value.Y, e.Location.Y) - Math.Min(CircleCenter.Value.Y, e.Location.Y)));
                g.Dispose();
                // The same fill is repeated on bdp.Image, because that image, not the panel's,
                // becomes SourceImage below.
                g = Graphics.FromImage(bdp.Image);
                g.FillRectangle(System.Drawing.Brushes.LightGray, Math.Min(CircleCenter.Value.X, e.Location.X), Math.Min(CircleCenter.Value.Y, e.Location.Y), Math.Abs(Math.Max(CircleCenter.Value.X, e.Location.X) - Math.Min(CircleCenter.Value.X, e.Location.X)), Math.Abs(Math.Max(CircleCenter.Value.Y, e.Location.Y) - Math.Min(CircleCenter.Value.Y, e.Location.Y)));
                g.Dispose();
                bdp.Invalidate();
                BrailleDisplayPanel.Invalidate();
                // Publishes the edited drawing. When the grid is on, grid_on rebuilds the panel
                // image; otherwise the panel shows bdp.Image itself.
                SourceImage = (Bitmap)bdp.Image;
                if (grid_is_on)
                {
                    grid_on();
                }
                else
                {
                    this.BrailleDisplayPanel.Image = bdp.Image;
                }
                BrailleDisplayPanel.BrailleImage();
                Rectangle_Erase();
            }
        }
        #endregion

        #region Polygon Erase
        /// <summary>
        /// Arms the polygon eraser. polypointcount is -1 between polygons, so the next left press
        /// starts a new outline.
        /// </summary>
        protected void ErasePolygonA()
        {
            polypointcount = -1;
            this.BrailleDisplayPanel.ImageMouseDown += BrailleDisplayPanel_ErasePolygonMouseDown;
        }

        protected void BrailleDisplayPanel_ErasePolygonMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                // Snapshots the current image so the move handler can erase its previous preview
                // line each time.
                this.PreserveBackup();
                // With no vertices yet, the press point becomes vertex 0. Otherwise the drag
                // continues from the last stored vertex.
                if (polypointcount == -1)
                {
                    CircleCenter = e.Location;
                    polypoints[++polypointcount] = CircleCenter.Value;
                }
                else
                {
                    CircleCenter = polypoints[polypointcount];
                }
                // Swapping the press handler for move and up handlers means later presses don't
                // restart the polygon. Only releases add vertices until a right click closes it.
                this.BrailleDisplayPanel.ImageMouseDown -= BrailleDisplayPanel_ErasePolygonMouseDown;
                this.BrailleDisplayPanel.ImageMouseMove += BrailleDisplayPanel_ErasePolygonMouseMove;
                this.BrailleDisplayPanel.ImageMouseUp += BrailleDisplayPanel_ErasePolygonMouseUp;
            }
        }

        /// <summary>
        /// Previews the edge from the last vertex to the cursor. Restoring the snapshot first keeps
        /// only one preview line visible at a time.
        /// </summary>
        protected void BrailleDisplayPanel_ErasePolygonMouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            this.RestoreBackup();
            Pen guidePen = new Pen(System.Drawing.Brushes.Black, 2);
            Graphics g = Graphics.FromImage(this.BrailleDisplayPanel.Image);
            g.DrawLine(guidePen, polypoints[polypointcount], new System.Drawing.Point(e.X, e.Y));
            g.Dispose();
            this.BrailleDisplayPanel.Invalidate();
            g = Graphics.FromImage(bdp.Image);
            g.DrawLine(guidePen, polypoints[polypointcount], new System.Drawing.Point(e.X, e.Y));
            g.Dispose();
            guidePen.Dispose();
            bdp.Invalidate();

        }

        protected void BrailleDisplayPanel_ErasePolygonMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // A right release closes the polygon and erases everything inside it.
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                PushUndo();
                // Removes the guide line from the last corner to the pointer before the fill.
                this.RestoreBackup();
                // FillPolygon needs an array holding only the used vertices, so entries 0 to
                // polypointcount are copied into one of exactly that length.
                System.Drawing.Point[] newPoints = new System.Drawing.Point[this.polypointcount + 1];
                for (short i = 0; i < this.polypointcount + 1; i++)
                {
                    newPoints[i] = polypoints[i];
                }
                Graphics g = Graphics.FromImage(this.BrailleDisplayPanel.Image);
                g.FillPolygon(System.Drawing.Brushes.LightGray, newPoints);
                // The outline is drawn in the fill colour with pensize width, so the black preview
                // edges along the border are covered too.
                g.DrawPolygon(new Pen(System.Drawing.Brushes.LightGray, pensize), newPoints);
                g.Dispose();
                g = Graphics.FromImage(bdp.Image);
                g.FillPolygon(System.Drawing.Brushes.LightGray, newPoints);
                g.DrawPolygon(new Pen(System.Drawing.Brushes.LightGray, pensize), newPoints);
                g.Dispose();
                bdp.Invalidate();
                this.BrailleDisplayPanel.Invalidate();
                this.BrailleDisplayPanel.ImageMouseMove -= BrailleDisplayPanel_ErasePolygonMouseMove;
                this.BrailleDisplayPanel.ImageMouseUp -= BrailleDisplayPanel_ErasePolygonMouseUp;
                SourceImage = (Bitmap)bdp.Image;
                if (grid_is_on)
                {
                    grid_on();
                }
                else
                {
                    this.BrailleDisplayPanel.Image = bdp.Image;
                }
                BrailleDisplayPanel.BrailleImage();
                // Resets the vertex counter and re-subscribes the press handler, so the tool is
                // ready for a fresh polygon.
                polypointcount = -1;
                this.ErasePolygonA();
            }
            // A left release commits the previewed edge to each image and stores the release point
            // as a vertex. A new snapshot is taken so later RestoreBackup calls keep the committed
            // edge.
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                Graphics g = Graphics.FromImage(this.BrailleDisplayPanel.Image);
                g.DrawLine(new Pen(System.Drawing.Brushes.Black, 2), polypoints[polypointcount], new System.Drawing.Point(e.X, e.Y));
                g.Dispose();
                PreserveBackup();
                this.BrailleDisplayPanel.Invalidate();
                g = Graphics.FromImage(bdp.Image);
                g.DrawLine(new Pen(System.Drawing.Brushes.Black, 2), polypoints[polypointcount], new System.Drawing.Point(e.X, e.Y));
                g.Dispose();
                polypoints[++polypointcount] = new System.Drawing.Point(e.X, e.Y);
                PreserveBackup();
                bdp.Invalidate();

            }
        }
        #endregion

        #region drawCurve
        /// <summary>
        /// Arms the curve tool. A curve takes three releases: start point, end point, then the
        /// point the curve bends through.
        /// </summary>
        protected void drawCurve()
        {
            this.BrailleDisplayPanel.ImageMouseUp += drawCurve_MouseUp;
        }

        protected void drawCurve_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // backed_up makes sure the snapshot is taken only once per curve. Each later
            // RestoreBackup then returns to the image as it was before the curve began.
            if (!backed_up)
            {
                PreserveBackup();
                backed_up = true;
            }
            RestoreBackup();
            // The first release records the start point and begins the live preview.
            if (!CircleCenter.HasValue)
            {
                CircleCenter = e.Location;
                BrailleDisplayPanel.ImageMouseMove += drawCurve_MouseMove;
                return;
            }
            else if(!CurveEndPoint.HasValue)
            {
                CurveEndPoint = e.Location;
                return;
            }
            // The third release draws a spline through start, release point and end. It uses the
            // current pen width and dash style.
            Pen p = new Pen(System.Drawing.Color.Black, pensize);
            p.DashStyle = penStyle;
            PushUndo();
            Graphics g = Graphics.FromImage(this.BrailleDisplayPanel.Image);
            g.DrawCurve(p, new System.Drawing.Point[] { CircleCenter.Value, e.Location, CurveEndPoint.Value });
            g.Dispose();
            g = Graphics.FromImage(bdp.Image);
            g.DrawCurve(p, new System.Drawing.Point[] { CircleCenter.Value, e.Location, CurveEndPoint.Value });
            g.Dispose();
            // Both handlers are removed before drawCurve re-adds the up handler, so the handler is
            // never subscribed twice.
            BrailleDisplayPanel.ImageMouseMove -= drawCurve_MouseMove;
            BrailleDisplayPanel.ImageMouseUp -= drawCurve_MouseUp;
            this.BrailleDisplayPanel.Invalidate();
            // Clearing both points and backed_up makes the next release start a new curve.
            CircleCenter = null;
            CurveEndPoint = null;
            backed_up = false;
            SourceImage = (Bitmap)bdp.Image;
            if (grid_is_on)
            {
                grid_on();
            }
            else
            {
                this.BrailleDisplayPanel.Image = bdp.Image;
            }
            BrailleDisplayPanel.BrailleImage();
            drawCurve();
        }

        /// <summary>
        /// Draws the preview on fresh copies of both images and swaps the copies in. Before the end
        /// point is set, the preview is a straight line from the start; afterwards it is a curve
        /// through the cursor.
        /// </summary>
        protected void drawCurve_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            RestoreBackup();
            Pen p = new Pen(System.Drawing.Color.Black, pensize);
            p.DashStyle = penStyle;
            Bitmap temp_image = new Bitmap(BrailleDisplayPanel.Image);
            Graphics g = Graphics.FromImage(temp_image);
            if(CurveEndPoint.HasValue)
            {
                g.DrawCurve(p, new System.Drawing.Point[] { CircleCenter.Value, e.Location, CurveEndPoint.Value });
            }
            else
            {
                g.DrawLine(p, CircleCenter.Value, e.Location);
            }
            g.Dispose();
            Bitmap bmp = new Bitmap(bdp.Image);
            g = Graphics.FromImage(bmp);
            if (CurveEndPoint.HasValue)
            {
                g.DrawCurve(p, new System.Drawing.Point[] { CircleCenter.Value, e.Location, CurveEndPoint.Value });
            }
            else
            {
                g.DrawLine(p, CircleCenter.Value, e.Location);
            }
            g.Dispose();
            bdp.Image = bmp;
            BrailleDisplayPanel.Image = temp_image;
        }
        #endregion

        #region ConvertToAscii
        //converts to embosser character set

        protected string ConvertToAscii(bool[,] a_braille_data) 
        {

            // Packs the dot array into one character per braille cell, two dots wide and three
            // tall. The first array index is the column and the second is the row.
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            // Each outer pass covers three dot rows and produces one text line ending in CRLF.
            for (int rowi = 0; rowi <= a_braille_data.GetUpperBound(1); rowi += 3)
            {
                for (int coli = 0; coli <= a_braille_data.GetUpperBound(0); coli += 2)
                {
                    int toconvert = 0;
                    for (int cellrow = rowi; cellrow < rowi + 3; cellrow++)
                    {
                        for (int cellcol = coli; cellcol < coli + 2; cellcol++)
                        {
                            // A cell that runs past the array edge keeps the dots it has; the
                            // positions beyond the edge stay blank.
                            if(cellrow <= a_braille_data.GetUpperBound(1) && cellcol <= a_braille_data.GetUpperBound(0))
                            {
                                if (a_braille_data[cellcol, cellrow])
                                {
                                    // Bits 0 to 2 are the left column from top to bottom and bits
                                    // 3 to 5 the right column. For example, top-left plus
                                    // bottom-right gives 1 + 32 = 33.
                                    toconvert += (int)Math.Pow(2, cellrow - rowi + (cellcol - coli) * 3);
                                }
                            }
                        }
                    }
                    // Adding 32 moves cell values 0 to 63 into characters 32 to 95; the value 33
                    // above becomes 65, 'A'.
                    toconvert += 32;
                    result.Append((char)toconvert);
                }
                result.Append("\r\n");
            }
            return result.ToString();
        }

        /// <summary>
        /// Re-maps each cell character through a fixed 64-entry table, using character minus 32 as
        /// the index. Input is expected to come from ConvertToAscii, whose characters lie in 32 to
        /// 95.
        /// </summary>
        protected string convert12_5Line(string a_line)
        {
            char[] newSet = BrailleDisplay.BrailleAscii.ToCharArray();
            System.Text.StringBuilder newString = new System.Text.StringBuilder();
            for (int i = 0; i < a_line.Length; i++)
            {
                newString.Append(newSet[a_line[i] - 32]);
            }
            return newString.ToString();
        }
        #endregion ConvertToAscii

        /// <summary>
        /// Lists the position of each set dot, scaled by 25 / DPISetting and snapped to a 0.05
        /// grid. X comes from the first array index and Y from the second.
        /// </summary>
        private List<System.Windows.Point> GetNumberPosList(bool[,] brailleData)
        {
            var posList = new List<System.Windows.Point>();
            double deviceDpiRatio = 25 / DPISetting;
            for(int rowIndex = 0; rowIndex <= brailleData.GetUpperBound(0); rowIndex++)
            {
                for(int colIndex = 0; colIndex <= brailleData.GetUpperBound(1); colIndex++)
                {
                    if(brailleData[rowIndex, colIndex])
                    {
                        double col = colIndex * deviceDpiRatio;
                        col = Math.Round(col, 2);
                        double row = rowIndex * deviceDpiRatio;
                        row = Math.Round(row, 2);
                        // Rounding to two places and then to the nearest 0.05 takes, for example,
                        // 10.294 to 10.29 and then to 206 / 20 = 10.3.
                        row = Math.Round(row * 20) / 20;
                        col = Math.Round(col * 20) / 20;
                        System.Windows.Point newPoint = new System.Windows.Point(row, col);
                        // After snapping, neighbouring dots can land on the same position; the
                        // exact-match check keeps only the first.
                        if(!posList.Exists(point => point.X == newPoint.X && point.Y == newPoint.Y))
                        {
                            posList.Add(newPoint);
                        }
                    }
                }
            }
            return posList;
        }

        #region EmbossGraphic
        protected void EmbossGraphic()
        {
            // The demo build refuses to emboss and shows a message instead.
            if (DemoVersion)
            {
                System.Windows.Forms.MessageBox.Show("Files may not be embossed from the demo version.");
                return;
            }

            if (SourceImage != null)
            {
                bool[,] braildata;
                var ditheredBitmap = JalvaVik.Extensions.BitmapEX.GetData(BrailleDisplay.FromRowsAndColumns(BrailleDisplayPanel.Image) as Bitmap);
                braildata = JalvaVik.BrailleTools.ToDots(ditheredBitmap, 128);
                string textview2 = ConvertToAscii(braildata);
                // The text passes through the system default code page and back as ASCII. Every
                // character here lies in 32 to 95, so the text comes back unchanged.
                textview2 = System.Text.Encoding.ASCII.GetString(
                          System.Text.Encoding.Convert(
                             System.Text.Encoding.GetEncoding(0),
                             System.Text.Encoding.GetEncoding(0),
                             System.Text.Encoding.GetEncoding(0).GetBytes(textview2)));

                // RemoveEmptyEntries drops the empty piece after the final CRLF.
                string[] mylines = textview2.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                int newLineSize;

                if ((int)DPISetting == 12)
                {
                    for (int i = 0; i < mylines.Length; i++)
                    {
                        mylines[i] = convert12_5Line(mylines[i]);
                    }
                }

                string message = string.Empty;
                newLineSize = 0;
                // For the silver model at 17, the last 9 lines are left out of the job.
                for (int i = 0; i < mylines.Length - ((DPISetting == 17 && embosserName == "Phoenix (silver)") ? 9 : 0); i++)
                {
                    // Picks the target line width for the resolution. An unlisted DPISetting
                    // leaves it at 0, and then no padding happens.
                    switch ((int)DPISetting)
                    {
                        case 100:
                            newLineSize = 540;
                            break;
                        case 50:
                            newLineSize = 270;
                            break;
                        case 25:
                            newLineSize = 135;
                            break;
                        case 20:
                            newLineSize = 108;
                            break;
                        case 17:
                            newLineSize = 90;
                            break;
                        case 12:
                            newLineSize = 67;
                            break;

                    }
                    // The silver model at resolutions other than 17 and 12, and the gold model at
                    // 17 or 12, get right-aligned lines. For example, at 20 a 100-character line
                    // gets 8 leading spaces to reach 108.
                    if (((int)DPISetting != 17 && (int)DPISetting != 12 && embosserName == "Phoenix (silver)") || ((int)DPISetting == 17 || (int)DPISetting == 12) && embosserName == "Phoenix (gold)")
                    {
                        if (mylines[i].Length < newLineSize)
                        {
                            string newSpace = new string(' ', newLineSize - mylines[i].Length);
                            mylines[i] = newSpace + mylines[i];
                        }
                    }
                    message = message + mylines[i] + "\r\n";
                }

                // The silver model at 17 gets two extra lines that each hold one space.
                if (DPISetting == 17 && embosserName == "Phoenix (silver)")
                {
                    message += " \r\n \r\n";
                }

                string configMessage = string.Empty;

                // The job ends with optional trailers in this order: a form feed for every model
                // but silver, ESC ']' at 12, then always 0x1A.
                if (embosserName != "Phoenix (silver)")
                {
                    message += '\x0C'.ToString();
                }
                if ((int)DPISetting == 12)
                {
                    message += ('\x1B').ToString() + "]";
                }
                message += '\x1A'.ToString();
                char beginFormat = '\x1B';
                char endLine = '\x0A';
                char endFrame = '\x1A';

                // A writable copy of the UI culture with '.' as the decimal separator, so
                // dotintensity always formats with a dot.
                CultureInfo usa = new CultureInfo(System.Threading.Thread.CurrentThread.CurrentUICulture.Name);
                usa.NumberFormat.NumberDecimalSeparator = ".";

                // Builds the model- and resolution-specific command header. Each command starts
                // with ESC. The character 64 + FormSize.Y carries the page length; for example, 11
                // gives 75, 'K'. An unlisted DPISetting leaves the header empty.
                switch ((int)DPISetting)
                {
                    case 12:
                        if (embosserName == "Phoenix (gold)")
                        {
                            configMessage = beginFormat + "K@" + beginFormat + "iB" + beginFormat + "W@" + beginFormat + "T" + (((char)(64 + FormSize.Y)).ToString(usa)) + beginFormat + "Fgg0" + beginFormat + "F2" + dotintensity.ToString(usa) + endLine + endLine + endFrame;
                        }
                        else
                        {
                            configMessage = beginFormat + "K@" + beginFormat + "iA" + beginFormat + "W@" + beginFormat + "T" + (((char)(64 + FormSize.Y)).ToString(usa)) + beginFormat + "1" + beginFormat + "F2" + dotintensity.ToString(usa) + endLine + endLine + endFrame;
                        }
                        break;
                    case 17:
                        if (embosserName == "Phoenix (gold)")
                        {
                            configMessage = beginFormat + "K@" + beginFormat + "iB" + beginFormat + "W@" + beginFormat + "T" + (((char)(64 + FormSize.Y)).ToString(usa)) + beginFormat + "Fgg1" + beginFormat + "F2" + dotintensity.ToString(usa) + endLine + endLine + endFrame;
                        }
                        else
                        {
                            configMessage = beginFormat + "K@" + beginFormat + "iA" + beginFormat + "W@" + beginFormat + "T" + (((char)(64 + FormSize.Y)).ToString(usa)) + beginFormat + "Ftg1" + beginFormat + "F2" + dotintensity.ToString(usa) + endLine + endLine + endFrame;
                        }
                        break;
                    case 20:
                        if (embosserName == "Phoenix (gold)")
                        {
                            configMessage = beginFormat + "K@" + beginFormat + "T" + (((char)(64 + FormSize.Y)).ToString(usa)) + beginFormat + "W@" + beginFormat + "Fgg2" + beginFormat + "F1" + dotintensity.ToString(usa) + endLine + endLine + endFrame;
                        }
                        else
                        {
                            configMessage = beginFormat + "K@" + beginFormat + "T" + (((char)(64 + FormSize.Y)).ToString(usa)) + beginFormat + "W@" + beginFormat + "Fgg2" + beginFormat + "F2" + dotintensity.ToString(usa) + endLine + endLine + endFrame;
                        }
                        break;
                    case 25:
                        if (embosserName == "Phoenix (gold)")
                        {
                            configMessage = beginFormat + "K@" + beginFormat + "T" + (((char)(64 + FormSize.Y)).ToString(usa)) + beginFormat + "W@" + beginFormat + "Fgg3" + beginFormat + "F1" + dotintensity.ToString(usa) + endLine + endLine + endFrame;
                        }
                        else
                        {
                            configMessage = beginFormat + "K@" + beginFormat + "T" + (((char)(64 + FormSize.Y)).ToString(usa)) + beginFormat + "W@" + beginFormat + "Fgg3" + beginFormat + "F2" + dotintensity.ToString(usa) + endLine + endLine + endFrame;
                        }
                        break;
                    case 50:
                        if (embosserName == "Phoenix (gold)")
                        {
                            configMessage = beginFormat + "K@" + beginFormat + "T" + (((char)(64 + FormSize.Y)).ToString(usa)) + beginFormat + "W@" + beginFormat + "Fgg5" + beginFormat + "F1" + dotintensity.ToString(usa) + endLine + endLine + endFrame;
                        }
                        else
                        {
                            configMessage = beginFormat + "K@" + beginFormat + "T" + (((char)(64 + FormSize.Y)).ToString(usa)) + beginFormat + "W@" + beginFormat + "Fgg5" + beginFormat + "F2" + dotintensity.ToString(usa) + endLine + endLine + endFrame;
                        }
                        break;
                    case 100:
                        if (embosserName == "Phoenix (gold)")
                        {
                            configMessage = beginFormat + "K@" + beginFormat + "T" + (((char)(64 + FormSize.Y)).ToString(usa)) + beginFormat + "W@" + beginFormat + "Fgg6" + beginFormat + "F1" + dotintensity.ToString(usa) + endLine + endLine + endFrame;
                        }
                        else
                        {
                            configMessage = beginFormat + "K@" + beginFormat + "T" + (((char)(64 + FormSize.Y)).ToString(usa)) + beginFormat + "W@" + beginFormat + "Fgg6" + beginFormat + "F2" + dotintensity.ToString(usa) + endLine + endLine + endFrame;
                        }
                        break;
                }

                System.Windows.Forms.PrintDialog pd = new System.Windows.Forms.PrintDialog() { AllowPrintToFile = false };
                // Every model but silver gets the header at the front of the job. Silver gets it
                // as a separate job sent first.
                if (embosserName != "Phoenix (silver)")
                {
                    message = configMessage + message;
                }
                // For these three models the character grid is replaced entirely: the job becomes
                // a header followed by one "x:y" dot position per line with two decimals, ending
                // in ';'.
                if (embosserName == "ETC Romeo 60" || embosserName == "ETC Juliet 120" || embosserName == "APH PageBlaster")
                {
                    var posList = GetNumberPosList(braildata);
                    string number = string.Empty;
                    var culture = new CultureInfo(usa.Name);
                    culture.NumberFormat.NumberDecimalDigits = 2;
                    culture.NumberFormat.NumberDecimalSeparator = ".";
                    posList.ForEach(x => number += string.Format(culture, "{0:0.00}:{1:0.00}", Math.Round(x.X, 2), Math.Round(x.Y, 2)) + Environment.NewLine);
                    number += ";";
                    string config = "CH35";
                    // A form width of exactly 8.5 keeps CH35; any other width uses CH45.
                    if (FormSize.X != 8.5)
                    {
                        config = "CH45";
                    }
                    // Width and height are sent multiplied by 25; for example, 8.5 by 11 becomes
                    // WX212.50 and HY275.00.
                    configMessage = beginFormat + "DDP2,LS50,TM0,BI2," + config + ",LP27;" +
                        beginFormat + string.Format(culture, "FOR00.00:00.00,WX{0:0.00},HY{1:0.00};", Math.Round(FormSize.X * 25, 2), Math.Round(FormSize.Y * 25, 2));

                    message = configMessage + number;
                }
                if (pd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Choosing this printer by name cancels the job without sending anything.
                    if (pd.PrinterSettings.PrinterName == "Index Basic-D V4") //not to be printed on index
                    {
                        return;
                    }
                    if (pd.PrinterSettings.PrintToFile == false)
                    {
                        // The silver header is sent once, ahead of all copies.
                        if (embosserName == "Phoenix (silver)")
                        {
                            DalleRix.PrintHandler.SendStringToPrinter(pd.PrinterSettings.PrinterName, configMessage, "Phoenix Emboss Configurations");
                        }
                        // Each copy is sent as its own print job.
                        for (int i = 0; i < pd.PrinterSettings.Copies; i++)
                        {
                            DalleRix.PrintHandler.SendStringToPrinter(pd.PrinterSettings.PrinterName, message, "Enabling Emboss File");
                        }
                    }
                }
            }
        }
        #endregion EmbossGraphic

        #region Show Windows
        private void ShowOutputWindow(Object sender, EventArgs e)
        {
        }

        private void ShowPropertyWindow(Object sender, EventArgs e)
        {
        }

        private void ShowListWindow(Object sender, EventArgs e)
        {
        }
        #endregion

        #region Zoom
        protected void ZoomIn()
        {
            // Only moves the selection; ZoomLevel_SelectionChanged applies the new zoom.
            this.ZoomLevel.SelectedIndex++;
        }

        protected void ZoomOut()
        {
            // Stops at index 0, so zooming out from the first entry keeps it selected.
            this.ZoomLevel.SelectedIndex = (this.ZoomLevel.SelectedIndex != 0) ? --this.ZoomLevel.SelectedIndex : 0;
        }

        protected void ResetZoom()
        {
            this.ZoomLevel.SelectedIndex = 0;
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Keyboard-command wrapper that forwards to the zoom-in button handler with a fresh
        /// RoutedEventArgs. ZOKey, RzoomKey and EmbossKey follow the same pattern.
        /// </summary>
        public void ZIKey(object sender, ExecutedRoutedEventArgs e)
        {
            this.Zoom_Click(sender, new RoutedEventArgs());
        }

        protected void Zoom_Click(object sender, RoutedEventArgs e)
        {
            this.ZoomIn();
        }

        public void ZOKey(object sender, ExecutedRoutedEventArgs e)
        {
            this.Zoom_OutClick(sender, new RoutedEventArgs());
        }

        protected void Zoom_OutClick(object sender, RoutedEventArgs e)
        {
            this.ZoomOut();
        }

        public void RzoomKey(object sender, ExecutedRoutedEventArgs e)
        {
            this.ResetZoom_Click(sender, new RoutedEventArgs());
        }

        protected void ResetZoom_Click(object sender, RoutedEventArgs e)
        {
            this.ResetZoom();
        }



        protected void ZoomLevel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Turns the selected entry's text into a scale; for example, "150%" becomes 1.5.
            this.BrailleDisplayPanel.Zoom = float.Parse(((ComboBoxItem)this.ZoomLevel.SelectedValue).Content.ToString().TrimEnd('%')) / 100;
        }

        protected void Undo_Click(object sender, RoutedEventArgs e)
        {
        }

        public void EmbossKey(object sender, ExecutedRoutedEventArgs e)
        {
            this.EmbossButton_Click(sender, new RoutedEventArgs());
        }

        protected void EmbossButton_Click(object sender, RoutedEventArgs e)
        {
            EmbossGraphic();
        }

        /// <summary>
        /// The toolbar Open and Save buttons forward to the Open_Click and Save_Click handlers.
        /// </summary>
        protected void OpenButton_Click(object sender, RoutedEventArgs e)
        {
            this.Open_Click(sender, e);
        }

        protected void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            this.Save_Click(sender, e);
        }
        #endregion
    }
}
