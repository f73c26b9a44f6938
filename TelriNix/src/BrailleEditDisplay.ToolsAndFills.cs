/*
 * Handles switching tools in the Braille drawing window, where only one tool can be active at a
 * time. Every tool button or keyboard command first calls Release_Tools, which detaches all image
 * mouse handlers and clears every tool highlight, and then checks and highlights the chosen tool
 * before calling its setup method. Pen width and outline mode share the pensize field: the width
 * menu items set it to 2, 4, 6 or 8, and outline-off sets it to 1. Fill patterns are chosen from
 * the menu or from a floating Windows Forms palette built on first use, and they share the state
 * held in FillSelected, lasttoolchecked and texture.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using TelriNix.Properties;
using System.Drawing.Drawing2D;
using System.Windows.Automation.Peers;
using MouseEventHandler = TelriNix.BrailleDisplay.MouseEventHandler;

namespace TelriNix
{
    /// <summary>
    /// Interaction logic for BrailleEditDisplay.xaml
    /// </summary>
    public partial class BrailleEditDisplay : Window
    {
		/// <summary>
		/// Detaches every drawing, erasing, label and selection handler from BrailleDisplayPanel
		/// and resets every tool's check state and red highlight. Removing a delegate that is not
		/// attached does nothing, so this can run no matter which tool, if any, was active.
		/// </summary>
		private void Release_Tools()
		{
			// Clears any stored circle centre, so a half-finished circle does not carry over into
			// the next tool.
			CircleCenter = null;
			BrailleDisplayPanel.ImageMouseDown -= new MouseEventHandler(BrailleDisplayPanel_DrawLineMouseDown);
			BrailleDisplayPanel.ImageMouseMove -= new MouseEventHandler(BrailleDisplayPanel_DrawLineMouseMove);
			BrailleDisplayPanel.ImageMouseUp -= new MouseEventHandler(BrailleDisplayPanel_DrawLineMouseUp);
			LineButton.IsChecked = false;
            DrawLineButton1.Background = new SolidColorBrush(System.Windows.Media.Colors.White);
			BrailleDisplayPanel.ImageMouseDown -= new MouseEventHandler(BrailleDisplayPanel_DrawCircleMouseDown);
			BrailleDisplayPanel.ImageMouseMove -= new MouseEventHandler(BrailleDisplayPanel_DrawCircleMouseMove);
			BrailleDisplayPanel.ImageMouseUp -= new MouseEventHandler(BrailleDisplayPanel_DrawCircleMouseUp);
			CircleButton.IsChecked = false;
            CircleButton1.Background = new SolidColorBrush(System.Windows.Media.Colors.White);
			BrailleDisplayPanel.ImageMouseDown -= new MouseEventHandler(BrailleDisplayPanel_DrawRectangleMouseDown);
			BrailleDisplayPanel.ImageMouseMove -= new MouseEventHandler(BrailleDisplayPanel_DrawRectangleMouseMove);
			BrailleDisplayPanel.ImageMouseUp -= new MouseEventHandler(BrailleDisplayPanel_DrawRectangleMouseUp);
			RectangleButton.IsChecked = false;
            RectangleButton1.Background = new SolidColorBrush(System.Windows.Media.Colors.White);
			BrailleDisplayPanel.ImageMouseDown -= new MouseEventHandler(BrailleDisplayPanel_DrawEllipseMouseDown);
			BrailleDisplayPanel.ImageMouseMove -= new MouseEventHandler(BrailleDisplayPanel_DrawEllipseMouseMove);
			BrailleDisplayPanel.ImageMouseUp -= new MouseEventHandler(BrailleDisplayPanel_DrawEllipseMouseUp);
			EllipseButton.IsChecked = false;
            EllipseButton1.Background = new SolidColorBrush(System.Windows.Media.Colors.White);
			BrailleDisplayPanel.ImageMouseDown -= new MouseEventHandler(BrailleDisplayPanel_DrawPolygonMouseDown);
			BrailleDisplayPanel.ImageMouseMove -= new MouseEventHandler(BrailleDisplayPanel_DrawPolygonMouseMove);
			BrailleDisplayPanel.ImageMouseUp -= new MouseEventHandler(BrailleDisplayPanel_DrawPolygonMouseUp);
			PolygonButton.IsChecked = false;
            PolygonButton1.Background = new SolidColorBrush(System.Windows.Media.Colors.White);
			BrailleDisplayPanel.ImageMouseMove -= new MouseEventHandler(drawCurve_MouseMove);
			BrailleDisplayPanel.ImageMouseUp -= new MouseEventHandler(drawCurve_MouseUp);
			CurveButton.IsChecked = false;
            CurveButton1.Background = new SolidColorBrush(System.Windows.Media.Colors.White);
			BrailleDisplayPanel.ImageMouseDown -= new MouseEventHandler(BrailleDisplayPanel_DrawDotMouseDown);
			BrailleDisplayPanel.ImageMouseUp -= new MouseEventHandler(BrailleDisplayPanel_DrawDotMouseUp);
			DotButton.IsChecked = false;
            DotButton1.Background = new SolidColorBrush(System.Windows.Media.Colors.White);
			BrailleDisplayPanel.ImageMouseDown -= new MouseEventHandler(BrailleDisplayPanel_RectangleEraseMouseDown);
			BrailleDisplayPanel.ImageMouseMove -= new MouseEventHandler(BrailleDisplayPanel_RectangleEraseMouseMove);
			BrailleDisplayPanel.ImageMouseUp -= new MouseEventHandler(BrailleDisplayPanel_RectangleEraseMouseUp);
			EraseButton.IsChecked = false;
            EraseButton1.Background = new SolidColorBrush(System.Windows.Media.Colors.White);
			BrailleDisplayPanel.ImageMouseDown -= new MouseEventHandler(BrailleDisplayPanel_ErasePolygonMouseDown);
			BrailleDisplayPanel.ImageMouseMove -= new MouseEventHandler(BrailleDisplayPanel_ErasePolygonMouseMove);
			BrailleDisplayPanel.ImageMouseUp -= new MouseEventHandler(BrailleDisplayPanel_ErasePolygonMouseUp);
			PolygonErase.IsChecked = false;
            ErasePolygon.Background = new SolidColorBrush(System.Windows.Media.Colors.White);
			// PasteLabel is attached to both mouse down and mouse up, so it is detached from both
			// here.
			BrailleDisplayPanel.ImageMouseDown -= new MouseEventHandler(PasteLabel);
			BrailleDisplayPanel.ImageMouseUp -= new MouseEventHandler(PasteLabel);
			BrailleDisplayPanel.ImageMouseMove -= new MouseEventHandler(PasteMove);
			Add_Label.IsChecked = false;
            AddText1.Background = new SolidColorBrush(System.Windows.Media.Colors.White);
			// Select_Start is also detached from both down and up, but no button state is reset
			// for it in this method.
			BrailleDisplayPanel.ImageMouseDown -= new MouseEventHandler(Select_Start);
			BrailleDisplayPanel.ImageMouseUp -= new MouseEventHandler(Select_Start);
			// Marks the document as changed on every tool release, including a release that only
			// switches tools.
			filechanged = true;
		}

		/// <summary>
		/// ExecutedRoutedEventArgs derives from RoutedEventArgs, so the command args are passed
		/// straight through to the click handler.
		/// </summary>
		public void DrawLineKey(object sender, ExecutedRoutedEventArgs e)
		{
            DrawLineButton_Click(sender, e);
		}
		/// <summary>
		/// The order matters: Release_Tools must run before DrawLine, or it would detach the
		/// handlers the new tool has just attached.
		/// </summary>
		protected void DrawLineButton_Click(object sender, RoutedEventArgs e)
		{
			Release_Tools();
			LineButton.IsChecked = true;
            DrawLineButton1.Background = new SolidColorBrush(System.Windows.Media.Colors.Red);
			DrawLine();
		}
		/// <summary>
		/// The other key handlers build an empty RoutedEventArgs instead of passing e on, because
		/// the click handlers never read the args.
		/// </summary>
		public void CircleKey(object sender, ExecutedRoutedEventArgs e)
		{
			CircleButton_Click(sender, new RoutedEventArgs());
		}
		/// <summary>
		/// Same pattern as the line tool: release everything, mark this button checked and red,
		/// then start the circle tool.
		/// </summary>
		protected void CircleButton_Click(object sender, RoutedEventArgs e)
		{
			Release_Tools();
			CircleButton.IsChecked = true;
            CircleButton1.Background = new SolidColorBrush(System.Windows.Media.Colors.Red);
			DrawCircle();
		}

		/// <summary>
		/// Keyboard route into the rectangle tool, going through the same click path as the button.
		/// </summary>
		public void RectangleKey(object sender, ExecutedRoutedEventArgs e)
		{
			RectangleButton_Click(sender, new RoutedEventArgs());
		}
		/// <summary>
		/// Release, then check and highlight, then call DrawRectangle to start drawing.
		/// </summary>
		protected void RectangleButton_Click(object sender, RoutedEventArgs e)
		{
			Release_Tools();
			RectangleButton.IsChecked = true;
            RectangleButton1.Background = new SolidColorBrush(System.Windows.Media.Colors.Red);
			DrawRectangle();
		}
		public void EllipseKey(object sender, ExecutedRoutedEventArgs e)
		{
			EllipseButton_Click(sender, new RoutedEventArgs());
		}
		/// <summary>
		/// Ellipse tool activation, following the same release, highlight and setup order.
		/// </summary>
		protected void EllipseButton_Click(object sender, RoutedEventArgs e)
		{
			Release_Tools();
			EllipseButton.IsChecked = true;
            EllipseButton1.Background = new SolidColorBrush(System.Windows.Media.Colors.Red);
			DrawEllipse();
		}
		public void PolygonKey(object sender, ExecutedRoutedEventArgs e)
		{
			PolygonButton_Click(sender, new RoutedEventArgs());
		}
		/// <summary>
		/// Polygon tool activation, following the same release, highlight and setup order.
		/// </summary>
		protected void PolygonButton_Click(object sender, RoutedEventArgs e)
		{
			Release_Tools();
			PolygonButton.IsChecked = true;
            PolygonButton1.Background = new SolidColorBrush(System.Windows.Media.Colors.Red);
			DrawPolygon();
		}
		public void CurveKey(object sender, ExecutedRoutedEventArgs e)
		{
			CurveButton_Click(sender, new RoutedEventArgs());
		}
		/// <summary>
		/// Curve tool activation; its setup method is drawCurve, matching the drawCurve_ handlers
		/// released above.
		/// </summary>
		protected void CurveButton_Click(object sender, RoutedEventArgs e)
		{
			Release_Tools();
			CurveButton.IsChecked = true;
            CurveButton1.Background = new SolidColorBrush(System.Windows.Media.Colors.Red);
			drawCurve();
		}
		public void DotKey(object sender, ExecutedRoutedEventArgs e)
		{
			DotButton_Click(sender, new RoutedEventArgs());
		}
		/// <summary>
		/// Dot tool activation, following the same release, highlight and setup order.
		/// </summary>
		protected void DotButton_Click(object sender, RoutedEventArgs e)
		{
			Release_Tools();
			DotButton.IsChecked = true;
            DotButton1.Background = new SolidColorBrush(System.Windows.Media.Colors.Red);
			DrawDot();
		}
		/// <summary>
		/// Keyboard route into the rectangle eraser, which is driven by the EraseButton pair.
		/// </summary>
		public void ReraseKey(object sender, ExecutedRoutedEventArgs e)
		{
			Erase_Click(sender, new RoutedEventArgs());
		}
		/// <summary>
		/// Activates rectangle erasing through Rectangle_Erase after all other tools are released.
		/// </summary>
		protected void Erase_Click(object sender, RoutedEventArgs e)
		{
			Release_Tools();
			EraseButton.IsChecked = true;
            EraseButton1.Background = new SolidColorBrush(System.Windows.Media.Colors.Red);
			Rectangle_Erase();
		}
		/// <summary>
		/// Keyboard route into the polygon eraser.
		/// </summary>
		public void PeraseKey(object sender, ExecutedRoutedEventArgs e)
		{
			ErasePolygon_Click(sender, new RoutedEventArgs());
		}
		/// <summary>
		/// The polygon eraser uses PolygonErase as its checked item and ErasePolygon as its
		/// highlighted button, a reversed naming compared with the other tools.
		/// </summary>
		protected void ErasePolygon_Click(object sender, RoutedEventArgs e)
		{
			Release_Tools();
			PolygonErase.IsChecked = true;
            ErasePolygon.Background = new SolidColorBrush(System.Windows.Media.Colors.Red);
			ErasePolygonA();
		}
		/// <summary>
		/// Opens the pen width submenu from the keyboard instead of choosing a width directly.
		/// </summary>
		public void WidthCommand(object sender, ExecutedRoutedEventArgs e)
		{
			PenWidthButton1_Click(sender, new RoutedEventArgs());
		}
		/// <summary>
		/// Focus comes first, and opening the submenu then leaves the width choices ready for
		/// keyboard use.
		/// </summary>
		protected void PenWidthButton1_Click(object sender, RoutedEventArgs e)
		{
			Penwidths.Focus();
			Penwidths.IsSubmenuOpen = true;
		}
		/// <summary>
		/// Builds a throwaway MenuItem whose Name matches a real width item, because
		/// PenWidthButton_Click picks the width only from the sender's Name.
		/// </summary>
		public void WoneKey(object sender, ExecutedRoutedEventArgs e)
		{
			System.Windows.Controls.MenuItem w = new System.Windows.Controls.MenuItem();
			w.Name = "Widthone";
			PenWidthButton_Click(w, new RoutedEventArgs());
		}

		/// <summary>
		/// Same name trick, selecting the second width (pensize 4).
		/// </summary>
		public void WtwoKey(object sender, ExecutedRoutedEventArgs e)
		{
			System.Windows.Controls.MenuItem w = new System.Windows.Controls.MenuItem();
			w.Name = "Widthtwo";
			PenWidthButton_Click(w, new RoutedEventArgs());
		}
		/// <summary>
		/// Same name trick, selecting the third width (pensize 6).
		/// </summary>
		public void WthreeKey(object sender, ExecutedRoutedEventArgs e)
		{
			System.Windows.Controls.MenuItem w = new System.Windows.Controls.MenuItem();
			w.Name = "Widththree";
			PenWidthButton_Click(w, new RoutedEventArgs());
		}
        /// <summary>
        /// Same name trick, selecting the fourth width (pensize 8); note the capital F in
        /// "WidthFour", which must match the comparison below.
        /// </summary>
        public void WfourKey(object sender, ExecutedRoutedEventArgs e)
        {
            System.Windows.Controls.MenuItem w = new System.Windows.Controls.MenuItem();
            w.Name = "WidthFour";
            PenWidthButton_Click(w, new RoutedEventArgs());
        }
		/// <summary>
		/// Maps the sender's Name to a width: Widthone gives 2, Widthtwo 4, Widththree 6 and
		/// WidthFour 8, and the other three items are unchecked. The sender must be a MenuItem or
		/// the cast throws.
		/// </summary>
		protected void PenWidthButton_Click(object sender, RoutedEventArgs e)
		{
			// Resetting to 0 first lets the final check detect a name that matched none of the
			// four items.
			pensize = 0f;
			System.Windows.Controls.MenuItem m = (System.Windows.Controls.MenuItem)sender;
			if (m.Name == "Widthone") { pensize = 2f; Widthtwo.IsChecked = false; Widththree.IsChecked = false; WidthFour.IsChecked = false; }
			if (m.Name == "Widthtwo") { pensize = 4f; Widthone.IsChecked = false; Widththree.IsChecked = false; WidthFour.IsChecked = false; }
			if (m.Name == "Widththree") { pensize = 6f; Widthone.IsChecked = false; Widthtwo.IsChecked = false; WidthFour.IsChecked = false; }
			if (m.Name == "WidthFour") { pensize = 8f; Widthone.IsChecked = false; Widthtwo.IsChecked = false; Widththree.IsChecked = false; }
			// Fallback for an unknown name: for example, a sender named "Other" leaves pensize at
			// 0, so it becomes 2 and Widthone is checked.
			if (pensize == 0f) { pensize = 2f; Widthone.IsChecked = true; Widthtwo.IsChecked = false; Widththree.IsChecked = false; WidthFour.IsChecked = false; }
		}

		public void OutlineKey(object sender, ExecutedRoutedEventArgs e)
		{
			Outline_Click(sender, new RoutedEventArgs());
		}
		/// <summary>
		/// Toggles outline mode. Turning it on rebuilds pensize from whichever width item is
		/// checked, and turning it off forces pensize to 1.
		/// </summary>
		protected void Outline_Click(object sender, RoutedEventArgs e)
		{
			outline = !outline;
			if (outline)
			{
				// Unless a custom fill is chosen, outline mode switches pattern filling off and
				// clears the Fill button highlight; texture itself is left as it was.
				if (!CustomFill.IsChecked)
				{
					FillSelected = false;
					FillButton1.Background = new SolidColorBrush(System.Windows.Media.Colors.White);
				}
				// Widths are tested in order, so if several items were somehow checked the last
				// match wins; for example, Widthtwo and WidthFour both checked gives 8.
				pensize = 0f;
				Outline.IsChecked = true;
				if (Widthone.IsChecked) pensize = 2f; 
				if (Widthtwo.IsChecked) pensize = 4f; 
				if (Widththree.IsChecked) pensize = 6f;
                if (WidthFour.IsChecked) pensize = 8f;
                // With no width item checked, outline falls back to width 2, the same default
                // PenWidthButton_Click uses.
                if (pensize == 0f)
                {
                    pensize = 2f;
                }
			}
			else
			{
				Outline.IsChecked = false;
				// Outline off always uses width 1, whatever width item is checked.
				pensize = 1f;
			}
		}
		public void FillKey(object sender, ExecutedRoutedEventArgs e)
		{
			Fill_Click(sender, new RoutedEventArgs());
		}

		/// <summary>
		/// Shows the floating fill palette. On first use it builds the form and its nine pattern
		/// boxes plus a close button, and on every call it attaches pb_click to each of them.
		/// </summary>
		protected void Fill_Click(object sender, RoutedEventArgs e)
		{
			// If the palette is already built and open but not focused, it is only brought
			// forward, and no handlers are attached again.
			if ((FillsWindow_Configured) && (!FillsWindow.Focused) && (FillsWindow_Open)) { FillsWindow.Focus(); return; }
			// One-time setup guarded by FillsWindow_Configured; later calls skip straight to
			// attaching handlers and showing the form.
			if (!FillsWindow_Configured)
			{
				FillButton1.ToolTip = "Fills On";
				FillsWindow.Name = "Fills";
				FillsWindow.Text = "Fills";
				// Each pattern box is 50 by 50, laid out on a 3 by 3 grid with a 70-pixel step
				// from (6,5), so the columns sit at left 6, 76 and 146 and the rows at top 5, 75
				// and 145.
				int boxWidth = 50;
				int boxHeight = 50;
				FillsWindow.Width = 211;
				FillsWindow.Height = 302;
				FillsWindow.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
				FillsWindow.ControlBox = false;
				FillsWindow.BackColor = System.Drawing.Color.Cornsilk;
				FillsWindow.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
				// The form is placed at EditDisplay's top-left corner, with the WPF double
				// coordinates truncated to int.
				FillsWindow.Top = (int)EditDisplay.Top;
				FillsWindow.Left = (int)EditDisplay.Left;
				pbWave.Name = "pbw";
				pbWave.Height = boxHeight;
				pbWave.Width = boxWidth;
				pbWave.Top = 5;
				pbWave.Left = 6;
				// Each resource image is scaled to a 36 by 36 thumbnail inside the 50-pixel box.
				pbWave.Image = new System.Drawing.Bitmap(Properties.Resources.waves, 36, 36);
				pbHWave.Name = "pbh";
				pbHWave.Height = pbWave.Height;
				pbHWave.Width = pbWave.Width;
				pbHWave.Top = pbWave.Top;
				pbHWave.Left = pbWave.Left + 70;
				pbHWave.Image = new System.Drawing.Bitmap(Properties.Resources.verticalwave, 36, 36);
				pbldd.Name = "pbl";
				pbldd.Height = pbWave.Height;
				pbldd.Width = pbWave.Width;
				pbldd.Top = pbWave.Top;
				pbldd.Left = pbHWave.Left + 70;
				pbldd.Image = new System.Drawing.Bitmap(Properties.Resources.leftdown, 36, 36);
				pbrdd.Name = "pbr";
				pbrdd.Height = pbWave.Height;
				pbrdd.Width = pbWave.Width;
				// The second row starts 70 below the first row and returns to the first column's
				// left edge of 6.
				pbrdd.Top = pbldd.Top + 70;
				pbrdd.Left = pbWave.Left;
				pbrdd.Image = new System.Drawing.Bitmap(Properties.Resources.rightdown, 36, 36);
				pbSC.Name = "pbs";
				pbSC.Height = pbWave.Height;
				pbSC.Width = pbWave.Width;
				pbSC.Top = pbrdd.Top;
				pbSC.Left = pbrdd.Left + 70;
				pbSC.Image = new System.Drawing.Bitmap(Properties.Resources.smallcircle, 36, 36);
				pbMC.Name = "pbm";
				pbMC.Height = pbWave.Height;
				pbMC.Width = pbWave.Width;
				pbMC.Top = pbrdd.Top;
				pbMC.Left = pbSC.Left + 70;
				pbMC.Image = new System.Drawing.Bitmap(Properties.Resources.biggercircle, 36, 36);
				pbBC.Name = "pbb";
				pbBC.Height = pbWave.Height;
				pbBC.Width = pbWave.Width;
				// The third row sits 70 below the second row, at top 145.
				pbBC.Top = pbrdd.Top + 70;
				pbBC.Left = pbWave.Left;
				pbBC.Image = new System.Drawing.Bitmap(Properties.Resources.bigcircle, 36, 36);
				pbCW.Name = "pbc";
				pbCW.Height = pbWave.Height;
				pbCW.Width = pbWave.Width;
				pbCW.Top = pbBC.Top;
				pbCW.Left = pbBC.Left + 70;
				pbCW.Image = new System.Drawing.Bitmap(Properties.Resources.curvewave, 36, 36);
				pbVCW.Name = "pbv";
				pbVCW.Height = pbWave.Height;
				pbVCW.Width = pbWave.Width;
				pbVCW.Top = pbBC.Top;
				pbVCW.Left = pbCW.Left + 70;
				pbVCW.Image = new System.Drawing.Bitmap(Properties.Resources.vertcurvewave, 36, 36);
				buttonClose.Name = "butcls";
				// The close button is 25 high and 80 wide, at top 215 and left 61, so it sits
				// roughly centred under the middle column, which starts at 76.
				buttonClose.Height = pbWave.Height / 2;
				buttonClose.Width = pbWave.Width + 30;
				buttonClose.Top = pbBC.Top + 70;
				buttonClose.Left = pbCW.Left - 15;
				buttonClose.BackColor = System.Drawing.Color.DarkGoldenrod;
				buttonClose.Text = "CLOSE";

				FillsWindow.Focus();
				FillsWindow.Controls.Add(pbHWave);
				FillsWindow.Controls.Add(pbWave);
				FillsWindow.Controls.Add(pbldd);
				FillsWindow.Controls.Add(pbrdd);
				FillsWindow.Controls.Add(pbSC);
				FillsWindow.Controls.Add(pbMC);
				FillsWindow.Controls.Add(pbBC);
				FillsWindow.Controls.Add(pbCW);
				FillsWindow.Controls.Add(pbVCW);
				FillsWindow.Controls.Add(buttonClose);

				// Set only after every control has been added, so a later call does not run this
				// layout again.
				FillsWindow_Configured = true;
			}
			// Handlers are attached on every opening, and pb_click detaches all of them after one
			// click, so each opening accepts a single choice.
			pbWave.Click += new EventHandler(pb_click);
			pbHWave.Click += new EventHandler(pb_click);
			pbldd.Click += new EventHandler(pb_click);
			pbrdd.Click += new EventHandler(pb_click);
			pbSC.Click += new EventHandler(pb_click);
			pbMC.Click += new EventHandler(pb_click);
			pbBC.Click += new EventHandler(pb_click);
			pbCW.Click += new EventHandler(pb_click);
			pbVCW.Click += new EventHandler(pb_click);
			buttonClose.Click += new EventHandler(pb_click);

            // Must be set before Show so the open check at the top of this method sees the palette
            // as open.
            FillsWindow_Open = true;
			FillsWindow.Show();
		}
		/// <summary>
		/// Handles a click on any palette control. It hides the palette, runs the matching pattern
		/// setter by the control's Name, and then detaches all palette handlers.
		/// </summary>
		private void pb_click(object sender, System.EventArgs e)
		{
			// The palette closes on any click, including a click on a pattern, so choosing a fill
			// is a single step.
			FillsWindow.Hide();
			FillsWindow_Open = false;
			System.Windows.Forms.Button btn = (System.Windows.Forms.Button)sender;
            // The close button only hides the palette; every other Name goes to the same toggle
            // setters the menu uses, so a palette click can turn a pattern off as well as on.
            if (btn.Name != "butcls")
            {
                switch (btn.Name)
                {
                    case "pbw":
                        SetHorizontalWave();
                        break;
                    case "pbh":
                        SetVerticalWave();
                        break;
                    case "pbl":
                        LeftDown();
                        break;
                    case "pbr":
                        RightDown();
                        break;
                    case "pbs":
                        SmallCircle();
                        break;
                    case "pbm":
                        MedCircle();
                        break;
                    case "pbb":
                        BigCircle();
                        break;
                    case "pbc":
                        Curvewave();
                        break;
                    case "pbv":
                        VCurvewave();
                        break;
                }
            }
			// Detaching here pairs with the attach in Fill_Click, so reopening the palette does
			// not pile up duplicate handlers.
			pbWave.Click -= new EventHandler(pb_click);
			pbHWave.Click -= new EventHandler(pb_click);
			pbldd.Click -= new EventHandler(pb_click);
			pbrdd.Click -= new EventHandler(pb_click);
			pbSC.Click -= new EventHandler(pb_click);
			pbMC.Click -= new EventHandler(pb_click);
			pbBC.Click -= new EventHandler(pb_click);
			pbCW.Click -= new EventHandler(pb_click);
			pbVCW.Click -= new EventHandler(pb_click);
			buttonClose.Click -= new EventHandler(pb_click);
		}
		/// <summary>
		/// Unchecks all nine pattern menu items and resets all palette highlights to white;
		/// FillSelected, lasttoolchecked and texture are left unchanged.
		/// </summary>
		protected void UnCheckFills()
		{
			Horizwave.IsChecked = false;
			pbWave.BackColor = System.Drawing.Color.White;
			Vertwave.IsChecked = false;
			pbHWave.BackColor = System.Drawing.Color.White;
			LDDiag.IsChecked = false;
			pbldd.BackColor = System.Drawing.Color.White;
			RDDiag.IsChecked = false;
			pbrdd.BackColor = System.Drawing.Color.White;
			Smallcirc.IsChecked = false;
			pbSC.BackColor = System.Drawing.Color.White;
			Medcirc.IsChecked = false;
			pbMC.BackColor = System.Drawing.Color.White;
			Bigcirc.IsChecked = false;
			pbBC.BackColor = System.Drawing.Color.White;
			Curvew.IsChecked = false;
			pbCW.BackColor = System.Drawing.Color.White;
			Vcurvew.IsChecked = false;
            pbVCW.BackColor = System.Drawing.Color.White;
		}
        /// <summary>
        /// Packs the nine pattern check states into a 9-bit number and tests it against a mask that
        /// leaves out the caller's own bit.
        /// </summary>
        protected bool OtherIsChecked(string x) // This is to see if any other Fills are checked, so you can find out if you need to turn the Fill button on or it skips it for the next one to save time.
        {
            // Each shift moves the earlier states up, so Horizwave ends at bit 8 (0x100) and
            // Vcurvew at bit 0 (0x1).
            int a = 0;
            a = a + Convert.ToInt32(Horizwave.IsChecked);
            a = (a << 1) + Convert.ToInt32(Vertwave.IsChecked);
            a = (a << 1) + Convert.ToInt32(LDDiag.IsChecked);
            a = (a << 1) + Convert.ToInt32(RDDiag.IsChecked);
            a = (a << 1) + Convert.ToInt32(Smallcirc.IsChecked);
            a = (a << 1) + Convert.ToInt32(Medcirc.IsChecked);
            a = (a << 1) + Convert.ToInt32(Bigcirc.IsChecked);
            a = (a << 1) + Convert.ToInt32(Curvew.IsChecked);
            a = (a << 1) + Convert.ToInt32(Vcurvew.IsChecked);
            // Example: with Horizwave and Medcirc checked, a = 0x100 + 0x8 = 0x108, and "hor"
            // gives 0x108 & 0xFF = 8, so it returns true.
            switch (x)
            {
                case "hor":
                    if ((a & (0xFF)) > 0) { return true; } //011111111
                    break;
                case "ver":
                    if ((a & (0x17F)) > 0) { return true; } // 101111111  this is used to check others, so in order to turn it off ignore the bit that you are checking on
                    break;
                case "ldd":
                    if ((a & (0x1BF)) > 0) { return true; } //110111111  
                    break;
                case "rdd":
                    if ((a & (0x1DF)) > 0) { return true; } //111011111
                    break;
                case "smc":
                    if ((a & (0x1EF)) > 0) { return true; } //111101111
                    break;
                case "mec":
                    if ((a & (0x1F7)) > 0) { return true; } //111110111
                    break;
                case "bic":
                    if ((a & (0x1FB)) > 0) { return true; } //111111011
                    break;
                case "cuw":
                    if ((a & (0x1FD)) > 0) { return true; } //111111101
                    break;
                case "vcu":
                    if ((a & (0x1FE)) > 0) { return true; } //111111110
                    break;
            }
            // An unrecognised key matches no case and always returns false.
            return false;
        }

		/// <summary>
		/// Keyboard route into the horizontal wave toggle.
		/// </summary>
		public void HwaveKey(object sender, ExecutedRoutedEventArgs e)
		{
			SetHorizontalWave_Click(sender, new RoutedEventArgs());
		}
		/// <summary>
		/// The menu click and the palette's "pbw" box both end in SetHorizontalWave.
		/// </summary>
		protected void SetHorizontalWave_Click(object sender, RoutedEventArgs e)
		{
			SetHorizontalWave();
		}
		/// <summary>
		/// Toggles the horizontal wave fill. Choosing it unchecks all other patterns and builds a
		/// tiled texture from the waves resource, and choosing it again turns fills off.
		/// </summary>
		private void SetHorizontalWave()
		{
			// && binds tighter than ||. The fill is turned off if this pattern was the last one
			// chosen, or if fills are on while no other pattern is checked; otherwise the else
			// branch selects this pattern.
			if ((!OtherIsChecked("hor")) && (FillSelected) || (lasttoolchecked == "hor")) //its the one that was selected before so turn it off
			{
				FillButton1.Background = new SolidColorBrush(System.Windows.Media.Colors.White);
				pbWave.BackColor = System.Drawing.Color.White;
				Horizwave.IsChecked = false;
				FillSelected = false;
				// Clearing lasttoolchecked means the next choice of any pattern takes the
				// selecting branch.
				lasttoolchecked = "";
				FillButton1.ToolTip = "Fills Off";
			}
			else
			{
				lasttoolchecked = "hor";
				// lasttoolchecked is set before UnCheckFills, which does not touch it, so the
				// value survives for the next toggle test.
				UnCheckFills();
				Horizwave.IsChecked = true;
				FillSelected = true;
                FillButton1.Background = new SolidColorBrush(System.Windows.Media.Colors.Red);
				pbWave.BackColor = System.Drawing.Color.Red;
				// The pattern bitmap is used at full resource size for the brush, unlike the 36 by
				// 36 palette thumbnails.
				texture = new TextureBrush(Properties.Resources.waves);
				// Tile mode repeats the bitmap across the whole filled area.
				texture.WrapMode = WrapMode.Tile;
				FillButton1.ToolTip = "Fill On";
			}
		}
		public void VwaveKey(object sender, ExecutedRoutedEventArgs e)
		{
			SetVerticalWave_Click(sender, new RoutedEventArgs());
		}
		protected void SetVerticalWave_Click(object sender, RoutedEventArgs e)
		{
			SetVerticalWave();
		}
		/// <summary>
		/// Same toggle as SetHorizontalWave, keyed "ver", using the verticalwave resource and the
		/// pbHWave box.
		/// </summary>
		private void SetVerticalWave()
		{
			if ((!OtherIsChecked("ver")) && (FillSelected) || (lasttoolchecked == "ver")) //its the one that was selected before so turn it off
			{
				FillButton1.Background = new SolidColorBrush(System.Windows.Media.Colors.White);
				pbHWave.BackColor = System.Drawing.Color.White;
				Vertwave.IsChecked = false;
				FillSelected = false;
				lasttoolchecked = "";
				FillButton1.ToolTip = "Fills Off";
			}
			else
			{
				lasttoolchecked = "ver";
				UnCheckFills();
				Vertwave.IsChecked = true;
				FillSelected = true;
                FillButton1.Background = new SolidColorBrush(System.Windows.Media.Colors.Red);
				pbHWave.BackColor = System.Drawing.Color.Red;
				texture = new TextureBrush(Properties.Resources.verticalwave);
				texture.WrapMode = WrapMode.Tile;
				FillButton1.ToolTip = "Fill On";
			}
		}
		public void LeftdownKey(object sender, ExecutedRoutedEventArgs e)
		{
			LeftDown_Click(sender, new RoutedEventArgs());
		}
		protected void LeftDown_Click(object sender, RoutedEventArgs e)
		{
			LeftDown();
		}
		/// <summary>
		/// Same toggle, keyed "ldd", using the leftdown resource and the pbldd box.
		/// </summary>
		private void LeftDown()
		{
			if ((!OtherIsChecked("ldd")) && (FillSelected) || (lasttoolchecked == "ldd")) //it's the one that was selected before so turn it off
			{
				FillButton1.Background = new SolidColorBrush(System.Windows.Media.Colors.White);
				pbldd.BackColor = System.Drawing.Color.White;
				LDDiag.IsChecked = false;
				FillSelected = false;
				lasttoolchecked = "";
				FillButton1.ToolTip = "Fills Off";
			}
			else
			{
				lasttoolchecked = "ldd";
				UnCheckFills();
				LDDiag.IsChecked = true;
				FillSelected = true;
                FillButton1.Background = new SolidColorBrush(System.Windows.Media.Colors.Red);
				pbldd.BackColor = System.Drawing.Color.Red;
				texture = new TextureBrush(Properties.Resources.leftdown);
				texture.WrapMode = WrapMode.Tile;
				FillButton1.ToolTip = "Fill On";
			}
		}
		/// <summary>
		/// Keyboard route into the right-down diagonal fill.
		/// </summary>
		public void RightdownKey(object sender, ExecutedRoutedEventArgs e)
		{
			RightDown_Click(sender, new RoutedEventArgs());
		}
		/// <summary>
		/// Forwards to RightDown, which the palette's "pbr" box also calls.
		/// </summary>
		protected void RightDown_Click(object sender, RoutedEventArgs e)
		{
			RightDown();
		}
	}
}
