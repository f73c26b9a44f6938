/*
 * Mouse handlers for the editor's drawing tools. Each tool starts from a method that hooks only
 * ImageMouseDown. The mouse-down handler calls PreserveBackup, stores the anchor in CircleCenter,
 * and swaps itself for move and up handlers. Each move calls RestoreBackup and then draws a
 * preview onto both BrailleDisplayPanel.Image and bdp.Image. Mouse-up calls PushUndo, unhooks the
 * handlers, may fill the shape, publishes bdp.Image as SourceImage, refreshes the panel and its
 * braille view, and re-arms the same tool. The anchor and the polygon vertex list are shared
 * fields, so only one tool's handlers should be hooked at a time.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Linq;
using Microsoft.Win32;
using JalvaVik.Extensions;
using size = System.Drawing.Size;
using Point = System.Drawing.Point;

namespace TelriNix
{
	/// <summary>
	/// Interaction logic for BrailleEditDisplay.xaml
	/// </summary>
	public partial class BrailleEditDisplay : Window
	{
		/// <summary>
		/// Ends a line stroke. It unhooks its own move and up handlers and then calls DrawLine,
		/// which re-arms the tool for the next stroke.
		/// </summary>
		protected void BrailleDisplayPanel_DrawLineMouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				// PushUndo runs before SourceImage and the panel image are replaced.
				PushUndo();
				this.BrailleDisplayPanel.ImageMouseMove -= BrailleDisplayPanel_DrawLineMouseMove;
				this.BrailleDisplayPanel.ImageMouseUp -= BrailleDisplayPanel_DrawLineMouseUp;
				SourceImage = (Bitmap)this.bdp.Image;
				// When the grid is off, the panel simply takes bdp's image. Otherwise grid_on() is
				// left to rebuild what the panel shows.
				if (grid_is_on == true)
				{
					grid_on();
				}
				else
				{
					BrailleDisplayPanel.Image = bdp.Image;
				}
				// Regenerates the tactile dot preview from the image that has just been set.
				BrailleDisplayPanel.BrailleImage();
				DrawLine();
			}
		}
		//Circle
		protected void DrawCircle()
		{
			BrailleDisplayPanel.ImageMouseDown +=
				BrailleDisplayPanel_DrawCircleMouseDown;
		}
		protected void BrailleDisplayPanel_DrawCircleMouseDown(object sender,
			MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				// The press point becomes the fixed centre, and the radius later follows the
				// pointer. Right and middle presses are ignored and leave the tool armed.
				PreserveBackup();
				CircleCenter = e.Location;

				this.BrailleDisplayPanel.ImageMouseDown -=
					BrailleDisplayPanel_DrawCircleMouseDown;
				this.BrailleDisplayPanel.ImageMouseMove +=
					BrailleDisplayPanel_DrawCircleMouseMove;
				this.BrailleDisplayPanel.ImageMouseUp +=
					BrailleDisplayPanel_DrawCircleMouseUp;
			}
		}

		/// <summary>
		/// Draws a live outline preview on each mouse move. RestoreBackup, paired with the
		/// PreserveBackup at mouse-down, runs first, and the circle is then redrawn from the stored
		/// centre.
		/// </summary>
		protected void BrailleDisplayPanel_DrawCircleMouseMove(object sender,
			MouseEventArgs e)
		{
			RestoreBackup();
			Graphics g = Graphics.FromImage(BrailleDisplayPanel.Image);
			Graphics g1 = Graphics.FromImage(bdp.Image);
			// The radius is the straight-line distance from centre to pointer. For example, centre
			// (10,10) and pointer (13,14) give radius 5 and a bounding box of (5,5,10,10).
			double radDouble =
				Math.Sqrt(
					Math.Pow(
					(double)(e.Location.X - CircleCenter.Value.X), 2) +
					Math.Pow(
					(double)(e.Location.Y - CircleCenter.Value.Y), 2));
			// The outline uses the configured pen width and dash style.
			Pen p1 = new Pen(System.Drawing.Color.Black, pensize);
			p1.DashStyle = penStyle;
			g.DrawEllipse(p1, (int)(CircleCenter.Value.X - radDouble)
				, (int)(CircleCenter.Value.Y - radDouble),
				(int)(radDouble * 2), (int)(radDouble * 2));
			g.Dispose();
			// The same ellipse goes onto bdp.Image, so both images hold the preview.
			g1.DrawEllipse(p1, (int)(CircleCenter.Value.X - radDouble)
				, (int)(CircleCenter.Value.Y - radDouble),
				(int)(radDouble * 2), (int)(radDouble * 2));
			g1.Dispose();
			p1.Dispose();
			bdp.Invalidate();
			BrailleDisplayPanel.Invalidate();
		}

		protected void BrailleDisplayPanel_DrawCircleMouseUp(object sender,
			MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				// Undo is pushed before the final fill is drawn.
				PushUndo();
				this.BrailleDisplayPanel.ImageMouseMove -=
					BrailleDisplayPanel_DrawCircleMouseMove;
				this.BrailleDisplayPanel.ImageMouseUp -=
					BrailleDisplayPanel_DrawCircleMouseUp;
				// Without fill, no extra drawing happens here. The outline left on both images by
				// the last mouse move becomes the finished circle.
				if (FillSelected == true)
				{
					// After RestoreBackup, the fill and optional outline are drawn on bdp.Image
					// only. The panel then picks them up through the grid or copy step below.
					RestoreBackup();
					double radDouble =
						Math.Sqrt(
						Math.Pow(
						(double)(e.Location.X - CircleCenter.Value.X), 2) +
						Math.Pow(
						(double)(e.Location.Y - CircleCenter.Value.Y), 2));
					Graphics g1 = Graphics.FromImage(bdp.Image);

					radDouble =
						Math.Sqrt(
						Math.Pow(
						(double)(e.Location.X - CircleCenter.Value.X), 2) +
						Math.Pow(
						(double)(e.Location.Y - CircleCenter.Value.Y), 2));
					// Fills with the shared texture brush, using the same centre-and-radius box as
					// the preview.
					g1.FillEllipse(texture, (int)(CircleCenter.Value.X - radDouble)
						, (int)(CircleCenter.Value.Y - radDouble),
						(int)(radDouble * 2), (int)(radDouble * 2));

					if (outline == true)
					{
						Pen p1 = new Pen(System.Drawing.Color.Black, pensize);
						p1.DashStyle = penStyle;
						g1.DrawEllipse(p1, (int)(CircleCenter.Value.X - radDouble)
							, (int)(CircleCenter.Value.Y - radDouble),
							(int)(radDouble * 2), (int)(radDouble * 2));
					}
					g1.Dispose();
					bdp.Invalidate();
				}
				SourceImage = (Bitmap)bdp.Image;
				if (grid_is_on == true)
				{
					grid_on();
				}
				else
				{
					BrailleDisplayPanel.Image = bdp.Image;
				}
				BrailleDisplayPanel.BrailleImage();
				// Re-arms the circle tool, so every new left press starts a new circle.
				DrawCircle();
			}
		}
		//Rectangle
		protected void DrawRectangle()
		{
			BrailleDisplayPanel.ImageMouseDown +=
				BrailleDisplayPanel_DrawRectangleMouseDown;
		}

		protected void BrailleDisplayPanel_DrawRectangleMouseDown(object sender,
			MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				PreserveBackup();
				CircleCenter = e.Location;

				this.BrailleDisplayPanel.ImageMouseDown -=
					BrailleDisplayPanel_DrawRectangleMouseDown;
				this.BrailleDisplayPanel.ImageMouseMove +=
					BrailleDisplayPanel_DrawRectangleMouseMove;
				this.BrailleDisplayPanel.ImageMouseUp +=
					BrailleDisplayPanel_DrawRectangleMouseUp;
			}
		}

		/// <summary>
		/// Previews the rectangle outline after RestoreBackup, on both images. The pen is disposed
		/// by the using block once both draws finish.
		/// </summary>
		protected void BrailleDisplayPanel_DrawRectangleMouseMove(object sender,
			MouseEventArgs e)
		{
			RestoreBackup();
			using (Pen p1 = new Pen(System.Drawing.Color.Black, pensize))
			{
				Graphics g = Graphics.FromImage(BrailleDisplayPanel.Image);
				double radDouble =
					Math.Sqrt(
					Math.Pow(
					(double)(e.Location.X - CircleCenter.Value.X), 2) +
					Math.Pow(
					(double)(e.Location.Y - CircleCenter.Value.Y), 2));
				p1.DashStyle = penStyle;
				// Min and the differences normalise a drag in any direction. For example, anchor
				// (20,5) and pointer (8,15) give x=8, y=5, width 12 and height 10.
				g.DrawRectangle(p1, Math.Min(CircleCenter.Value.X, e.X),
				   Math.Min(CircleCenter.Value.Y, e.Y),
				   Math.Abs(Math.Max(CircleCenter.Value.X, e.X) - Math.Min(CircleCenter.Value.X, e.X)),
				   Math.Abs(Math.Max(CircleCenter.Value.Y, e.Y) - Math.Min(CircleCenter.Value.Y, e.Y)));

				g.Dispose();
				Graphics g1 = Graphics.FromImage(bdp.Image);

				radDouble =
					Math.Sqrt(
					Math.Pow(
					(double)(e.Location.X - CircleCenter.Value.X), 2) +
					Math.Pow(
					(double)(e.Location.Y - CircleCenter.Value.Y), 2));
				g1.DrawRectangle(p1, Math.Min(CircleCenter.Value.X, e.X),
				   Math.Min(CircleCenter.Value.Y, e.Y),
				   Math.Abs(Math.Max(CircleCenter.Value.X, e.X) - Math.Min(CircleCenter.Value.X, e.X)),
				   Math.Abs(Math.Max(CircleCenter.Value.Y, e.Y) - Math.Min(CircleCenter.Value.Y, e.Y)));
				g1.Dispose();
			}
			bdp.Invalidate();
			BrailleDisplayPanel.Invalidate();
		}

		protected void BrailleDisplayPanel_DrawRectangleMouseUp(object sender,
			MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				PushUndo();
				this.BrailleDisplayPanel.ImageMouseMove -=
					BrailleDisplayPanel_DrawRectangleMouseMove;
				this.BrailleDisplayPanel.ImageMouseUp -=
					BrailleDisplayPanel_DrawRectangleMouseUp;
				// Unlike the circle, the filled rectangle is drawn on both the panel image and
				// bdp.Image, each with the texture and an optional outline.
				if (FillSelected == true)
				{
					RestoreBackup();
					using (Pen p1 = new Pen(System.Drawing.Color.Black, pensize))
					{
						Graphics g1 = Graphics.FromImage(BrailleDisplayPanel.Image);
						double radDouble =
							Math.Sqrt(
							Math.Pow(
							(double)(e.Location.X - CircleCenter.Value.X), 2) +
							Math.Pow(
							(double)(e.Location.Y - CircleCenter.Value.Y), 2));
						p1.DashStyle = penStyle;
						// This uses e.Location, which holds the same coordinates as e.X and e.Y in
						// the outline calls.
						g1.FillRectangle(texture, Math.Min(CircleCenter.Value.X, e.Location.X),
						   Math.Min(CircleCenter.Value.Y, e.Location.Y),
						   Math.Abs(Math.Max(CircleCenter.Value.X, e.Location.X) - Math.Min(CircleCenter.Value.X, e.Location.X)),
						   Math.Abs(Math.Max(CircleCenter.Value.Y, e.Location.Y) - Math.Min(CircleCenter.Value.Y, e.Location.Y)));
						if (outline == true)
						{
							g1.DrawRectangle(p1, Math.Min(CircleCenter.Value.X, e.X),
							   Math.Min(CircleCenter.Value.Y, e.Y),
							   Math.Abs(Math.Max(CircleCenter.Value.X, e.X) - Math.Min(CircleCenter.Value.X, e.X)),
							   Math.Abs(Math.Max(CircleCenter.Value.Y, e.Y) - Math.Min(CircleCenter.Value.Y, e.Y)));
						}
						g1.Dispose();
						Graphics g2 = Graphics.FromImage(bdp.Image);
						radDouble =
							Math.Sqrt(
							Math.Pow(
							(double)(e.Location.X - CircleCenter.Value.X), 2) +
							Math.Pow(
							(double)(e.Location.Y - CircleCenter.Value.Y), 2));
						g2.FillRectangle(texture, Math.Min(CircleCenter.Value.X, e.Location.X),
						   Math.Min(CircleCenter.Value.Y, e.Location.Y),
						   Math.Abs(Math.Max(CircleCenter.Value.X, e.Location.X) - Math.Min(CircleCenter.Value.X, e.Location.X)),
						   Math.Abs(Math.Max(CircleCenter.Value.Y, e.Location.Y) - Math.Min(CircleCenter.Value.Y, e.Location.Y)));
						if (outline == true)
						{
							g2.DrawRectangle(p1, Math.Min(CircleCenter.Value.X, e.X),
							   Math.Min(CircleCenter.Value.Y, e.Y),
							   Math.Abs(Math.Max(CircleCenter.Value.X, e.X) - Math.Min(CircleCenter.Value.X, e.X)),
							   Math.Abs(Math.Max(CircleCenter.Value.Y, e.Y) - Math.Min(CircleCenter.Value.Y, e.Y)));
						}
						g2.Dispose();
					}
					bdp.Invalidate();
					BrailleDisplayPanel.Invalidate();
				}
				// The finished picture is taken from bdp.Image, so bdp is the copy whose content
				// becomes SourceImage.
				SourceImage = (Bitmap)bdp.Image;
				if (grid_is_on == true)
				{
					grid_on();
				}
				else
				{
					BrailleDisplayPanel.Image = bdp.Image;
				}
				BrailleDisplayPanel.BrailleImage();
				DrawRectangle();
			}
		}
		//Ellipse
		protected void DrawEllipse()
		{
			BrailleDisplayPanel.ImageMouseDown +=
				BrailleDisplayPanel_DrawEllipseMouseDown;
		}

		protected void BrailleDisplayPanel_DrawEllipseMouseDown(object sender,
			MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				PreserveBackup();
				CircleCenter = e.Location;

				this.BrailleDisplayPanel.ImageMouseDown -=
					BrailleDisplayPanel_DrawEllipseMouseDown;
				this.BrailleDisplayPanel.ImageMouseMove +=
					BrailleDisplayPanel_DrawEllipseMouseMove;
				this.BrailleDisplayPanel.ImageMouseUp +=
					BrailleDisplayPanel_DrawEllipseMouseUp;
			}
		}

		/// <summary>
		/// Each move redraws the ellipse inscribed in the normalised drag box, on both images,
		/// after RestoreBackup.
		/// </summary>
		protected void BrailleDisplayPanel_DrawEllipseMouseMove(object sender,
			MouseEventArgs e)
		{
			RestoreBackup();
			Pen p = new Pen(System.Drawing.Color.Black, pensize);
			p.DashStyle = penStyle;
			Graphics g = Graphics.FromImage(BrailleDisplayPanel.Image);
			g.DrawEllipse(p, Math.Min(CircleCenter.Value.X, e.X),
				   Math.Min(CircleCenter.Value.Y, e.Y),
				   Math.Abs(Math.Max(CircleCenter.Value.X, e.X) - Math.Min(CircleCenter.Value.X, e.X)),
				   Math.Abs(Math.Max(CircleCenter.Value.Y, e.Y) - Math.Min(CircleCenter.Value.Y, e.Y)));

			g.Dispose();
			Graphics g1 = Graphics.FromImage(bdp.Image);
			g1.DrawEllipse(p, Math.Min(CircleCenter.Value.X, e.X),
				   Math.Min(CircleCenter.Value.Y, e.Y),
				   Math.Abs(Math.Max(CircleCenter.Value.X, e.X) - Math.Min(CircleCenter.Value.X, e.X)),
				   Math.Abs(Math.Max(CircleCenter.Value.Y, e.Y) - Math.Min(CircleCenter.Value.Y, e.Y)));
			g1.Dispose();

			bdp.Invalidate();
			BrailleDisplayPanel.Invalidate();
		}

		protected void BrailleDisplayPanel_DrawEllipseMouseUp(object sender,
			MouseEventArgs e)
		{
			// The pen is built before the button test, so its style applies to both the fill
			// outline and the plain path.
			Pen p = new Pen(System.Drawing.Color.Black, pensize);
			p.DashStyle = penStyle;
			if (e.Button == MouseButtons.Left)
			{
				PushUndo();
				this.BrailleDisplayPanel.ImageMouseMove -= BrailleDisplayPanel_DrawEllipseMouseMove;
				this.BrailleDisplayPanel.ImageMouseUp -= BrailleDisplayPanel_DrawEllipseMouseUp;
				// Fill and the optional outline are drawn on both images, over the state restored
				// by RestoreBackup.
				if (FillSelected == true)
				{
					RestoreBackup();
					Graphics g = Graphics.FromImage(BrailleDisplayPanel.Image);
					g.FillEllipse(texture, Math.Min(CircleCenter.Value.X, e.Location.X),
					   Math.Min(CircleCenter.Value.Y, e.Location.Y),
					   Math.Abs(Math.Max(CircleCenter.Value.X, e.Location.X) - Math.Min(CircleCenter.Value.X, e.Location.X)),
					   Math.Abs(Math.Max(CircleCenter.Value.Y, e.Location.Y) - Math.Min(CircleCenter.Value.Y, e.Location.Y)));
					if (outline == true)
					{
						g.DrawEllipse(p, Math.Min(CircleCenter.Value.X, e.X),
						   Math.Min(CircleCenter.Value.Y, e.Y),
						   Math.Abs(Math.Max(CircleCenter.Value.X, e.X) - Math.Min(CircleCenter.Value.X, e.X)),
						   Math.Abs(Math.Max(CircleCenter.Value.Y, e.Y) - Math.Min(CircleCenter.Value.Y, e.Y)));
					}
					g.Dispose();
					Graphics g1 = Graphics.FromImage(bdp.Image);
					g1.FillEllipse(texture, Math.Min(CircleCenter.Value.X, e.Location.X),
					   Math.Min(CircleCenter.Value.Y, e.Location.Y),
					   Math.Abs(Math.Max(CircleCenter.Value.X, e.Location.X) - Math.Min(CircleCenter.Value.X, e.Location.X)),
					   Math.Abs(Math.Max(CircleCenter.Value.Y, e.Location.Y) - Math.Min(CircleCenter.Value.Y, e.Location.Y)));
					if (outline == true)
					{
						g1.DrawEllipse(p, Math.Min(CircleCenter.Value.X, e.X),
						   Math.Min(CircleCenter.Value.Y, e.Y),
						   Math.Abs(Math.Max(CircleCenter.Value.X, e.X) - Math.Min(CircleCenter.Value.X, e.X)),
						   Math.Abs(Math.Max(CircleCenter.Value.Y, e.Y) - Math.Min(CircleCenter.Value.Y, e.Y)));
					}
					g1.Dispose();
					bdp.Invalidate();
					BrailleDisplayPanel.Invalidate();
				}
				SourceImage = (Bitmap)bdp.Image;
				if (grid_is_on == true)
				{
					grid_on();
				}
				else
				{
					BrailleDisplayPanel.Image = bdp.Image;
				}
				BrailleDisplayPanel.BrailleImage();
				// Re-arms the ellipse tool for the next drag.
				DrawEllipse();
			}
		}
		//Polygon
		protected void DrawPolygon()
		{
			polypointcount = -1;
			BrailleDisplayPanel.ImageMouseDown +=
				BrailleDisplayPanel_DrawPolygonMouseDown;
		}

		protected void BrailleDisplayPanel_DrawPolygonMouseDown(object sender,
			MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				PreserveBackup();
				// Only the first press stores a vertex, at index 0. Later presses anchor on the
				// last stored vertex.
				if (polypointcount == -1)
				{
					CircleCenter = e.Location;
					polypoints[++polypointcount] = CircleCenter.Value;
				}
				else
				{
					CircleCenter = polypoints[polypointcount];
				}
				this.BrailleDisplayPanel.ImageMouseDown -=
					BrailleDisplayPanel_DrawPolygonMouseDown;
				this.BrailleDisplayPanel.ImageMouseMove +=
					BrailleDisplayPanel_DrawPolygonMouseMove;
				this.BrailleDisplayPanel.ImageMouseUp +=
					BrailleDisplayPanel_DrawPolygonMouseUp;
			}
		}

		/// <summary>
		/// Draws a rubber-band segment from the last stored vertex to the pointer. RestoreBackup
		/// first clears the previous segment back to the last preserved state.
		/// </summary>
		protected void BrailleDisplayPanel_DrawPolygonMouseMove(object sender,
			MouseEventArgs e)
		{
			Pen p1 = new Pen(System.Drawing.Color.Black, pensize);
			p1.DashStyle = penStyle;
			RestoreBackup();
			Graphics g = Graphics.FromImage(BrailleDisplayPanel.Image);
			g.DrawLine(p1, polypoints[polypointcount], new Point(e.X, e.Y));
			g.Dispose();
			Graphics g1 = Graphics.FromImage(bdp.Image);
			g1.DrawLine(p1, polypoints[polypointcount], new Point(e.X, e.Y));
			g1.Dispose();
			p1.Dispose();
			bdp.Invalidate();
			BrailleDisplayPanel.Invalidate();
		}

		protected void BrailleDisplayPanel_DrawPolygonMouseUp(object sender,
			MouseEventArgs e)
		{
			// PushUndo runs on every mouse-up in polygon mode, including each left click that adds
			// a vertex, not only on the closing click.
			PushUndo();
			// A right-button release closes the polygon from the vertices stored so far.
			if ((e.Button == MouseButtons.Right))
			{
				Pen p1 = new Pen(System.Drawing.Color.Black, pensize);
				p1.DashStyle = penStyle;
				RestoreBackup();
				// Copies indices 0 through polypointcount. For example, a count of 3 yields four
				// points, and DrawPolygon joins the last one back to the first.
				Point[] point = new Point[polypointcount + 1];
				for (short i = 0; i < polypointcount + 1; ++i)
				{
					point[i] = polypoints[i];
				}
				Graphics g = Graphics.FromImage(BrailleDisplayPanel.Image);
				g.DrawPolygon(p1, point);
				g.Dispose();
				Graphics g2 = Graphics.FromImage(bdp.Image);
				g2.DrawPolygon(p1, point);
				g2.Dispose();
				g = Graphics.FromImage(BrailleDisplayPanel.Image);
				// Fill and the optional outline go on top of the closed outline already drawn on
				// both images.
				if (FillSelected == true)
				{
					g.FillPolygon(texture, point);
					if (outline == true)
					{
						g.DrawPolygon(p1, point);
					}
				}
				g.Dispose();
				g2 = Graphics.FromImage(bdp.Image);
				if (FillSelected == true)
				{
					g2.FillPolygon(texture, point);
					if (outline == true)
					{
						g2.DrawPolygon(p1, point);
					}
				}
				g2.Dispose();
				bdp.Invalidate();
				BrailleDisplayPanel.Invalidate();
				// Unhooks the move and up handlers before re-arming, so the next polygon starts
				// from a fresh mouse-down.
				this.BrailleDisplayPanel.ImageMouseMove -=
					BrailleDisplayPanel_DrawPolygonMouseMove;
				this.BrailleDisplayPanel.ImageMouseUp -=
					BrailleDisplayPanel_DrawPolygonMouseUp;
				SourceImage = (Bitmap)bdp.Image;
				if (grid_is_on == true)
				{
					grid_on();
				}
				else
				{
					BrailleDisplayPanel.Image = bdp.Image;
				}
				BrailleDisplayPanel.BrailleImage();
				// Resetting to -1 makes the next press start a new vertex list.
				polypointcount = -1;
				DrawPolygon();
			}
			// A left release commits a segment ending at the pointer and records the point as a
			// vertex. Mouse-down stays unhooked, so further vertices come only from these mouse-up
			// events until a right-click closes the shape.
			if (e.Button == MouseButtons.Left)
			{
				Pen p1 = new Pen(System.Drawing.Color.Black, pensize);
				p1.DashStyle = penStyle;
				Graphics g = Graphics.FromImage(BrailleDisplayPanel.Image);
				g.DrawLine(p1, polypoints[polypointcount], new Point(e.X, e.Y));
				g.Dispose();
				BrailleDisplayPanel.Invalidate();

				Graphics g1 = Graphics.FromImage(bdp.Image);
				g1.DrawLine(p1, polypoints[polypointcount], new Point(e.X, e.Y));
				g1.Dispose();
				polypoints[++polypointcount] = new Point(e.X, e.Y);
				bdp.Invalidate();
				// Calling PreserveBackup keeps the committed segments, so the next RestoreBackup
				// in the move handler does not wipe them.
				PreserveBackup();
			}
		}
		//Dot
		protected void DrawDot()
		{
			BrailleDisplayPanel.ImageMouseDown +=
				BrailleDisplayPanel_DrawDotMouseDown;
		}

		protected void BrailleDisplayPanel_DrawDotMouseDown(object sender,
			MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				PreserveBackup();
				CircleCenter = e.Location;

				this.BrailleDisplayPanel.ImageMouseDown -=
					BrailleDisplayPanel_DrawDotMouseDown;
				this.BrailleDisplayPanel.ImageMouseUp +=
					BrailleDisplayPanel_DrawDotMouseUp;
			}
		}

		/// <summary>
		/// Toggles one dot. If the pixel under the pointer on the panel image is opaque pure black,
		/// a light-gray dot is drawn; otherwise a black one is.
		/// </summary>
		protected void BrailleDisplayPanel_DrawDotMouseUp(object sender,
			MouseEventArgs e)
		{
			PushUndo();
			bool erasing = false;
			Graphics g = Graphics.FromImage(BrailleDisplayPanel.Image);
			// GetData yields a colour grid that is indexed here by x first, then y.
			System.Drawing.Color[,] colorBitmap =
				((Bitmap)BrailleDisplayPanel.Image).GetData();
			if (colorBitmap[e.X, e.Y].A == 255 &&
				colorBitmap[e.X, e.Y].R == 0 && colorBitmap[e.X, e.Y].G
				== 0 && colorBitmap[e.X, e.Y].B == 0)
			{
				// Odd coordinates are moved down to the dot's even pixel, for example x=7 becomes 6
				// and x=6 stays 6. A 1×1 rectangle drawn with a 1-pixel pen then covers a 2×2
				// block starting there.
				g.DrawRectangle(new Pen(Brushes.LightGray, 1), (e.X / 2) * 2,
					(e.Y / 2) * 2, 1, 1);
				erasing = true;
			}
			else
			{
				g.DrawRectangle(new Pen(Brushes.Black, 1), (e.X / 2) * 2,
					(e.Y / 2) * 2, 1, 1);
				erasing = false;
			}

			g.Dispose();
			Graphics g1 = Graphics.FromImage(bdp.Image);
			// The colour for bdp comes from the test on the panel image, so both images receive
			// the same dot colour.
			if (erasing == true)
			{
				g1.DrawRectangle(new Pen(Brushes.LightGray, 1), (e.X / 2) * 2,
					(e.Y / 2) * 2, 1, 1);
			}
			else
			{
				g1.DrawRectangle(new Pen(Brushes.Black, 1), (e.X / 2) * 2,
					(e.Y / 2) * 2, 1, 1);
			}
			g1.Dispose();
			BrailleDisplayPanel.Invalidate();
			bdp.Invalidate();
			this.BrailleDisplayPanel.ImageMouseUp -=
				BrailleDisplayPanel_DrawDotMouseUp;
			// Here SourceImage is taken from the panel's image rather than from bdp.Image.
			SourceImage = (Bitmap)BrailleDisplayPanel.Image;
			if (grid_is_on == true)
			{
				grid_on();
			}
			else
			{
				BrailleDisplayPanel.Image = bdp.Image;
			}
			BrailleDisplayPanel.BrailleImage();
			DrawDot();
		}

		/// <summary>
		/// Arms the rectangle-erase tool, which uses the same anchor field and handler swap as the
		/// drawing tools.
		/// </summary>
		protected void Rectangle_Erase()
		{
			BrailleDisplayPanel.ImageMouseDown +=
				BrailleDisplayPanel_RectangleEraseMouseDown;
		}

		protected void BrailleDisplayPanel_RectangleEraseMouseDown(object
			sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				PreserveBackup();
				CircleCenter = e.Location;

				this.BrailleDisplayPanel.ImageMouseDown -=
					BrailleDisplayPanel_RectangleEraseMouseDown;
				this.BrailleDisplayPanel.ImageMouseMove +=
					BrailleDisplayPanel_RectangleEraseMouseMove;
				this.BrailleDisplayPanel.ImageMouseUp +=
					BrailleDisplayPanel_RectangleEraseMouseUp;
			}
		}

		/// <summary>
		/// Previews the erase area as a fixed 2-pixel black outline on both images. It does not use
		/// pensize or penStyle.
		/// </summary>
		protected void BrailleDisplayPanel_RectangleEraseMouseMove(object
			sender, MouseEventArgs e)
		{
			RestoreBackup();
			Graphics g = Graphics.FromImage(BrailleDisplayPanel.Image);
			// The box is normalised like the rectangle tool's, so the drag can go in any
			// direction.
			Pen erasePen = new Pen(Brushes.Black, 2);
			g.DrawRectangle(erasePen, Math.Min(CircleCenter.Value.X, e.X),
				   Math.Min(CircleCenter.Value.Y, e.Y),
				   Math.Abs(Math.Max(CircleCenter.Value.X, e.X) - Math.Min(CircleCenter.Value.X, e.X)),
				   Math.Abs(Math.Max(CircleCenter.Value.Y, e.Y) - Math.Min(CircleCenter.Value.Y, e.Y)));
			g.Dispose();
			Graphics g1 = Graphics.FromImage(bdp.Image);
			g1.DrawRectangle(erasePen, Math.Min(CircleCenter.Value.X, e.X),
				   Math.Min(CircleCenter.Value.Y, e.Y),
				   Math.Abs(Math.Max(CircleCenter.Value.X, e.X) - Math.Min(CircleCenter.Value.X, e.X)),
				   Math.Abs(Math.Max(CircleCenter.Value.Y, e.Y) - Math.Min(CircleCenter.Value.Y, e.Y)));
			g1.Dispose();
			erasePen.Dispose();
			bdp.Invalidate();
			BrailleDisplayPanel.Invalidate();
		}
	}
}
