/*
 * Runs the editor's toolbar and menu commands. Fill-pattern toggles choose a tiled texture brush,
 * and text or six-key braille entry goes through a modal label dialog whose result is rendered to
 * a bitmap and dragged onto the page. Open and save round-trip an encrypted settings-plus-dots
 * text format, and new or resized pages start a blank canvas. Each ExecutedRoutedEventArgs handler
 * forwards to the matching click handler. Drawing always updates both bdp.Image and
 * BrailleDisplayPanel.Image, and PreserveBackup, RestoreBackup and PushUndo bracket every change
 * so previews can be erased and edits undone.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using JalvaVik;
using JalvaVik.Extensions;
using EvvoLor;
using PixelFormats = System.Windows.Media.PixelFormats;
using SolidColorBrush = System.Windows.Media.SolidColorBrush;
using Visibility = System.Windows.Visibility;

namespace TelriNix
{
	/// <summary>
	/// Interaction logic for BrailleEditDisplay.xaml
	/// </summary>
	public partial class BrailleEditDisplay : System.Windows.Window
	{
		#region Public Methods
		#region Drawing and Color Tools
		
		/// <summary>
		/// Toggles the right-down diagonal fill pattern; the other pattern methods below follow the
		/// same scheme with their own tag, checkbox, swatch and resource.
		/// </summary>
		private void RightDown()
		{
			// Turns fills off when OtherIsChecked reports false for this tag while a fill is on,
			// or when this tag was the last one chosen, so a second press of the same pattern
			// switches fills off.
			if ((OtherIsChecked("rdd") == false && FillSelected == true) || lasttoolchecked == "rdd")
			{
				FillButton1.Background = new SolidColorBrush(System.Windows.Media.Colors.White);
				RDDiag.IsChecked = false;
				pbrdd.BackColor = Color.White;
				FillSelected = false;
				lasttoolchecked = "";
				FillButton1.ToolTip = "Fills Off";
			}
			else
			{
				// Records the tag first so the next press of this same tool takes the switch-off
				// branch; UnCheckFills then clears the other pattern checkboxes before this one is
				// checked.
				lasttoolchecked = "rdd";
				UnCheckFills();
				RDDiag.IsChecked = true;
				FillSelected = true;
				FillButton1.Background = new SolidColorBrush(System.Windows.Media.Colors.Red);
				pbrdd.BackColor = Color.Red;
				// Tile wrap repeats the small resource bitmap across whatever area is filled later
				// with texture.
				texture = new TextureBrush(Properties.Resources.rightdown);
				texture.WrapMode = System.Drawing.Drawing2D.WrapMode.Tile;
				FillButton1.ToolTip = "Fill On";
			}
		}

		/// <summary>
		/// Builds fresh RoutedEventArgs because the click handler's signature needs them; the
		/// command args themselves are not passed on.
		/// </summary>
		public void ScircleKey(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			SmallCircle_Click(sender, new System.Windows.RoutedEventArgs());
		}
		
		protected void SmallCircle_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			SmallCircle();
		}
		
		/// <summary>
		/// Same toggle as RightDown under the tag "smc", using the smallcircle resource.
		/// </summary>
		private void SmallCircle()
		{
			if ((OtherIsChecked("smc") == false && FillSelected == true) || lasttoolchecked == "smc")
			{
				FillButton1.Background = new SolidColorBrush(System.Windows.Media.Colors.White);
				pbSC.BackColor = Color.White;
				Smallcirc.IsChecked = false;
				FillSelected = false;
				lasttoolchecked = "";
				FillButton1.ToolTip = "Fills Off";
			}
			else
			{
				lasttoolchecked = "smc";
				UnCheckFills();
				Smallcirc.IsChecked = true;
				FillSelected = true;
				FillButton1.Background = new SolidColorBrush(System.Windows.Media.Colors.Red);
				pbSC.BackColor = Color.Red;
				texture = new TextureBrush(Properties.Resources.smallcircle);
				texture.WrapMode = System.Drawing.Drawing2D.WrapMode.Tile;
				FillButton1.ToolTip = "Fill On";
			}
		}

		public void McircleKey(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			MedCircle_Click(sender, new System.Windows.RoutedEventArgs());
		}
		
		protected void MedCircle_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			MedCircle();
		}
		
		/// <summary>
		/// Same toggle under the tag "mec"; the swatch pbMC shows the state and the biggercircle
		/// resource is the tile.
		/// </summary>
		private void MedCircle()
		{
			if ((OtherIsChecked("mec") == false && FillSelected == true) || lasttoolchecked == "mec")
			{
				FillButton1.Background = new SolidColorBrush(System.Windows.Media.Colors.White);
				pbMC.BackColor = Color.White;
				Medcirc.IsChecked = false;
				FillSelected = false;
				lasttoolchecked = "";
				FillButton1.ToolTip = "Fills Off";
			}
			else
			{
				lasttoolchecked = "mec";
				UnCheckFills();
				Medcirc.IsChecked = true;
				FillSelected = true;
				FillButton1.Background = new SolidColorBrush(System.Windows.Media.Colors.Red);
				pbMC.BackColor = Color.Red;
				texture = new TextureBrush(Properties.Resources.biggercircle);
				texture.WrapMode = System.Drawing.Drawing2D.WrapMode.Tile;
				FillButton1.ToolTip = "Fill On";
			}
		}

		public void LcircleKey(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			BigCircle_Click(sender, new System.Windows.RoutedEventArgs());
		}
		
		protected void BigCircle_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			BigCircle();
		}
		
		/// <summary>
		/// Same toggle under the tag "bic" with the bigcircle resource.
		/// </summary>
		private void BigCircle()
		{
			if ((OtherIsChecked("bic") == false && FillSelected == true) || lasttoolchecked == "bic")
			{
				FillButton1.Background = new SolidColorBrush(System.Windows.Media.Colors.White);
				pbBC.BackColor = Color.White;
				Bigcirc.IsChecked = false;
				FillSelected = false;
				lasttoolchecked = "";
				FillButton1.ToolTip = "Fills Off";
			}
			else
			{
				lasttoolchecked = "bic";
				UnCheckFills();
				Bigcirc.IsChecked = true;
				FillSelected = true;
				FillButton1.Background = new SolidColorBrush(System.Windows.Media.Colors.Red);
				pbBC.BackColor = Color.Red;
				texture = new TextureBrush(Properties.Resources.bigcircle);
				texture.WrapMode = System.Drawing.Drawing2D.WrapMode.Tile;
				FillButton1.ToolTip = "Fill On";
			}
		}
		
		public void CwaveKey(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			Curvewave_Click(sender, new System.Windows.RoutedEventArgs());
		}
		
		protected void Curvewave_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			Curvewave();
		}
		
		/// <summary>
		/// Same toggle under the tag "cuw" with the curvewave resource.
		/// </summary>
		private void Curvewave()
		{
			if ((OtherIsChecked("cuw") == false && FillSelected == true) || lasttoolchecked == "cuw")
			{
				FillButton1.Background = new SolidColorBrush(System.Windows.Media.Colors.White);
				pbCW.BackColor = Color.White;
				Curvew.IsChecked = false;
				FillSelected = false;
				lasttoolchecked = "";
				FillButton1.ToolTip = "Fills Off";
			}
			else
			{
				lasttoolchecked = "cuw";
				UnCheckFills();
				Curvew.IsChecked = true;
				FillSelected = true;
				FillButton1.Background = new SolidColorBrush(System.Windows.Media.Colors.Red);
				pbCW.BackColor = Color.Red;
				texture = new TextureBrush(Properties.Resources.curvewave);
				texture.WrapMode = System.Drawing.Drawing2D.WrapMode.Tile;
				FillButton1.ToolTip = "Fill On";
			}
		}
		
		public void VCwaveKey(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			VCurvewave_Click(sender, new System.Windows.RoutedEventArgs());
		}
		
		protected void VCurvewave_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			VCurvewave();
		}
		
		/// <summary>
		/// Same toggle under the tag "vcu" with the vertcurvewave resource.
		/// </summary>
		private void VCurvewave()
		{
			if ((OtherIsChecked("vcu") == false && FillSelected == true) || lasttoolchecked == "vcu")
			{
				FillButton1.Background = new SolidColorBrush(System.Windows.Media.Colors.White);
				pbVCW.BackColor = Color.White;
				Vcurvew.IsChecked = false;
				FillSelected = false;
				FillButton1.ToolTip = "Fills Off";
				lasttoolchecked = "";
			}
			else
			{
				lasttoolchecked = "vcu";
				UnCheckFills();
				Vcurvew.IsChecked = true;
				FillSelected = true;
				FillButton1.Background = new SolidColorBrush(System.Windows.Media.Colors.Red);
				pbVCW.BackColor = Color.Red;
				texture = new TextureBrush(Properties.Resources.vertcurvewave);
				texture.WrapMode = System.Drawing.Drawing2D.WrapMode.Tile;
				FillButton1.ToolTip = "Fill On";
			}
		}
		
		public static void Draw_A_line()
		{
			
		}
		#endregion
		#region Text Entry
		public void TextKey(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			TextEntry_click(sender, new System.Windows.RoutedEventArgs());
		}
		
		/// <summary>
		/// Switches label entry to typed text: the label box gets a plain 10-point font and the
		/// six-key key handlers are detached so keystrokes reach the box normally.
		/// </summary>
		public void TextEntry_click(object sender, System.Windows.RoutedEventArgs e)
		{
			if (SixKeyEntry.IsChecked == true)
				SixKeyEntry.IsChecked = false;
			Textentry.IsChecked = true;
			SixKeyEntrySelected = false;
			GetLabel.LabelBox.Font = new Font("Arial", 10f, System.Drawing.FontStyle.Regular);
			// Removing handlers that were never attached does nothing, so this is harmless when
			// six-key mode was not active.
			GetLabel.SixKeyEntry.KeyPress -= SixkeyKeypress;
			GetLabel.SixKeyEntry.KeyDown -= SixkeyKeydown;
			GetLabel.SixKeyEntry.KeyUp -= SixkeyKeyup;
			GetLabel.LabelBox.Select();
		}
		
		public void SixkeyKey(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			SixKeyEntry_click(sender, new System.Windows.RoutedEventArgs());
		}
		
		/// <summary>
		/// Switches label entry to six-key braille: the label box shows a 14-point braille font and
		/// the SixKeyEntry control's key events are routed to the chord handlers below.
		/// </summary>
		public void SixKeyEntry_click(object sender, System.Windows.RoutedEventArgs e)
		{
			if (Textentry.IsChecked == true)
				Textentry.IsChecked = false;
			SixKeyEntry.IsChecked = true;
			SixKeyEntrySelected = true;
			GetLabel.LabelBox.Font = new Font("ETC", 14f, System.Drawing.FontStyle.Regular);
			GetLabel.SixKeyEntry.Select();
			// Detaching first keeps a second selection of six-key mode from running each handler
			// twice.
			GetLabel.SixKeyEntry.KeyPress -= SixkeyKeypress;
			GetLabel.SixKeyEntry.KeyDown -= SixkeyKeydown;
			GetLabel.SixKeyEntry.KeyUp -= SixkeyKeyup;
			GetLabel.SixKeyEntry.KeyPress += SixkeyKeypress;
			GetLabel.SixKeyEntry.KeyDown += SixkeyKeydown;
			GetLabel.SixKeyEntry.KeyUp += SixkeyKeyup;
		}
		
		public void LabelKey(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			// Passes the command args themselves, so marking them handled in AddLabel_Click also
			// marks the command handled.
			System.Windows.RoutedEventArgs rr = e;
			// Clearing the guard first makes a keyboard request always open the dialog rather than
			// being swallowed as a repeat.
			Click_Occured = false;
			this.AddLabel_Click(sender, rr);	
		}
		
		public void AddLabel1_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			Click_Occured = false;
			AddLabel_Click(sender, e);
		}
		
		/// <summary>
		/// Click_Occured alternates on each direct call: a call made while it is set only clears it
		/// and returns. The shortcut and AddLabel1_Click reset it beforehand, so their calls always
		/// proceed.
		/// </summary>
		public void AddLabel_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			e.Handled = true;
			if (Click_Occured)
			{
				Click_Occured = false;
				return;
			}
			else
			{
				Click_Occured = true;
			}
			Release_Tools();
			Add_Label.IsChecked = true;
			AddText1.Background = new SolidColorBrush(System.Windows.Media.Colors.Red);
			// AddLabel never reads its mouse arguments; a zeroed left-button event only satisfies
			// the signature.
			AddLabel(this, new System.Windows.Forms.MouseEventArgs(MouseButtons.Left, 0, 0, 0, 0));
		}
		
		/// <summary>
		/// Shows the label dialog configured for the current entry mode. On OK it renders the text
		/// to CorrectCopyImage at DPISetting and arms PasteLabel for the next press and release on
		/// the panel.
		/// </summary>
		protected void AddLabel(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			GetLabel.OK_Button.DialogResult = System.Windows.Forms.DialogResult.OK;
			if (SixKeyEntrySelected == true)
			{
				GetLabel.DisableMouseClicks();
				GetLabel.HideCursor();
				GetLabel.LabelBox.TabStop = false;
				GetLabel.SixKeyEntry.TabStop = true;
				GetLabel.SixKeyEntry.TabIndex = 0;
				GetLabel.SixKeyEntry.Focus();
				GetLabel.LabelBox.Font = new System.Drawing.Font("ETC", 14, System.Drawing.FontStyle.Regular);
				GetLabel.Text = "Sixkey Entry Label";
			}
			else
			{
				GetLabel.SixKeyEntry.TabStop = false;
				GetLabel.LabelBox.TabStop = true;
				GetLabel.LabelBox.TabIndex = 0;
				GetLabel.LabelBox.Focus();
				GetLabel.LabelBox.Font = new System.Drawing.Font("Arial", 10, System.Drawing.FontStyle.Regular);
				GetLabel.Text = "Text Entry Label";
			}
			// Modal, so nothing below runs until the dialog is closed.
			GetLabel.ShowDialog();
			if (SixKeyEntrySelected == true)
			{
				GetLabel.SixKeyEntry.Select();
			}
			else
			{
				GetLabel.LabelBox.Select();
			}
			if (GetLabel.DialogResult == System.Windows.Forms.DialogResult.OK)
			{
				// Pushes the page state before the label is placed, so an undo returns to the page
				// without it.
				PushUndo();
				CorrectCopyImage = (Bitmap)BrailleDisplay.TextToBigImage(GetLabel.LabelBox.Text, (int)DPISetting);
				// Clears the box so the next label starts empty.
				GetLabel.LabelBox.Text = string.Empty;
				SelectImage = CorrectCopyImage;
				// Snapshots the page without the label; PasteLabel and PasteMove restore this
				// snapshot before each redraw so the preview never leaves trails.
				PreserveBackup();
				GetLabel.EnableMouseClicks();
				GetLabel.ShowCursor();

				// The same handler serves both events: the first call starts the drag and the
				// second commits it, with CircleCenter telling the two apart.
				BrailleDisplayPanel.ImageMouseDown += PasteLabel;
				BrailleDisplayPanel.ImageMouseUp += PasteLabel;
			}
		}
		/// <summary>
		/// Converts the keys collected by SixkeyKeypress into one braille cell when a key is
		/// released. All keys of a chord are collected while held, and the first release turns the
		/// whole set into a cell and empties the buffer, so the later releases find nothing to
		/// convert.
		/// </summary>
		protected void SixkeyKeyup(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (sixkey == null)
			{
				return;
			}
			string tmpSix = sixkey;
			e.Handled = true;
			e.SuppressKeyPress = true;
			
			// Backspace empties the chord buffer and deletes the last character of the label,
			// guarded so an empty label is left alone.
			if (e.KeyCode == Keys.Back)
			{
				sixkey = string.Empty;
				if (GetLabel.LabelBox.Text != string.Empty)
				{
					string tmpStr = GetLabel.LabelBox.Text;
					GetLabel.LabelBox.Text = string.Empty;
					tmpStr = tmpStr.Remove(tmpStr.Length - 1, 1);
					GetLabel.LabelBox.Text = tmpStr;
				}
			}
			tmpSix = tmpSix.ToLower();
			// A space or Enter with no dot keys still counts, giving value 0 and so an empty cell.
			if (tmpSix.Contains("f") || tmpSix.Contains("d") || tmpSix.Contains("s") || tmpSix.Contains("j") || tmpSix.Contains("k") || tmpSix.Contains("l") || tmpSix.Contains(" ") || tmpSix.Contains('\r'))
			{
				// Each of f, d, s, j, k and l sets one bit, 0x01 up to 0x20. For example a chord
				// of f and j gives 0x01 | 0x08 = 0x09, and f, d and k give 0x13.
				byte value = 0;
				if (tmpSix.Contains("f")) value |= 0x01;
				if (tmpSix.Contains("d")) value |= 0x02;
				if (tmpSix.Contains("s")) value |= 0x04;
				if (tmpSix.Contains("j")) value |= 0x08;
				if (tmpSix.Contains("k")) value |= 0x10;
				if (tmpSix.Contains("l")) value |= 0x20;
				sixkey = BrailleDisplay.dots_to_braille(value);
				GetLabel.LabelBox.Text += sixkey;
				// Enter in the chord also starts a new label line after the cell.
				if (tmpSix.Contains('\r'))
				{
					GetLabel.LabelBox.Text += "\r\n";
				}
			}
			sixkey = string.Empty;
		}

		protected void SixkeyKeydown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			e.Handled = true;
		}

		/// <summary>
		/// Collects each pressed character, with Enter kept as "\r", into sixkey, and marks it
		/// handled so the label box never receives the raw letters.
		/// </summary>
		protected void SixkeyKeypress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if (e.KeyChar == '\r')
			{
				e.Handled = true;
				sixkey = sixkey + "\r";
				return;
			}
			sixkey = sixkey + e.KeyChar;
			e.Handled = true;
		}
		
		/// <summary>
		/// On the first call (mouse down, CircleCenter still null) it starts a drag preview and
		/// stops listening for further presses. On the second call (mouse up) it commits the label
		/// in place and detaches the drag handlers.
		/// </summary>
		protected void PasteLabel(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (CircleCenter.HasValue == false)
			{
				CircleCenter = e.Location;
				BrailleDisplayPanel.ImageMouseMove += PasteMove;
				BrailleDisplayPanel.ImageMouseDown -= PasteLabel;
				RestoreBackup();
				Graphics gr = Graphics.FromImage(BrailleDisplayPanel.Image);
				// (X / 2) << 1 snaps the point to an even pixel: x = 7 gives 3, then 6; x = 8
				// stays 8. The label is drawn on both the shown image and bdp.Image so the two
				// stay alike.
				gr.DrawImage(CorrectCopyImage, new Point((e.Location.X / 2) << 1, (e.Location.Y / 2) << 1));
				gr.Dispose();
				Graphics grr = Graphics.FromImage(bdp.Image);
				grr.DrawImage(CorrectCopyImage, new Point((e.Location.X / 2) << 1, (e.Location.Y / 2) << 1));
				grr.Dispose();
				bdp.Invalidate();
				BrailleDisplayPanel.Invalidate();
			}
			else
			{				
				// The label is already drawn by the last move, so the snapshot taken here now
				// includes it and later previews restore from the committed page.
				PreserveBackup();
				// With the grid on, grid_on rebuilds the displayed image; otherwise the panel
				// simply shows bdp.Image.
				if (grid_is_on == true) { grid_on(); }
				else { BrailleDisplayPanel.Image = bdp.Image; }
				PushUndo();

				BrailleDisplayPanel.ImageMouseUp -= PasteLabel;
				BrailleDisplayPanel.ImageMouseMove -= PasteMove;
				// Resetting CircleCenter makes the next PasteLabel call start a new drag.
				CircleCenter = null;
			}
		}
		
		/// <summary>
		/// Redraws the label at the cursor on each move by first restoring the pre-label snapshot,
		/// then drawing at the same even-snapped point used by PasteLabel.
		/// </summary>
		protected void PasteMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			RestoreBackup();
			Graphics gr = Graphics.FromImage(BrailleDisplayPanel.Image);
			gr.DrawImage(CorrectCopyImage, new Point((e.Location.X / 2) << 1, (e.Location.Y / 2) << 1));
			gr.Dispose();
			Graphics grr = Graphics.FromImage(bdp.Image);
			grr.DrawImage(CorrectCopyImage, new Point((e.Location.X / 2) << 1, (e.Location.Y / 2) << 1));
			grr.Dispose();
			bdp.Invalidate();
			BrailleDisplayPanel.Invalidate();
		}
		#endregion
		#region Template Type 1
		#region File
		
		public void OpenKey(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			Open_Click(sender, new System.Windows.RoutedEventArgs());
		}
		
		/// <summary>
		/// Opens an .eet graphic, or for the listed embosser names also a .prn file. An .eet file
		/// is decrypted, its optional settings header is applied and the remaining lines are drawn;
		/// a .prn file is converted into pages listed in the Page selector.
		/// </summary>
		public void Open_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			Page.Visibility = Visibility.Hidden;
			OpenFileDialog fd = new OpenFileDialog();

			// Only the listed embosser names may choose .prn or any file; every other printer sees
			// only the .eet filter.
			if (embosserName.Contains("Phoenix") ||
				embosserName.Equals("ETC Romeo 60", StringComparison.InvariantCultureIgnoreCase) ||
				embosserName.Equals("ETC Juliet 120", StringComparison.InvariantCultureIgnoreCase) ||
				embosserName.Equals("APH PageBlaster", StringComparison.InvariantCultureIgnoreCase))
			{
				fd.Filter = "All Files (*.*)|*.*|Braille Graphics File (*.eet)|*.eet|PRN tactile graphic(*.prn)|*.prn";
			}
			else
				fd.Filter = "Braille Graphics File (*.eet)|*.eet";
			string checkstr = string.Empty,
				texttest = string.Empty;
			if (fd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				StreamReader tr = new StreamReader(fd.FileName);
				string fname = fd.SafeFileName.ToLower();
				// The type is chosen by a substring of the lower-cased name, so any name
				// containing ".eet" takes this branch.
				if (fname.Contains(".eet"))
				{
					checkstr = Cryptography.DecryptString(tr.ReadToEnd());
					Title = "Braille Edit Display " + fd.SafeFileName;
				}
				else if (fname.Contains(".prn"))
				{
					// The page list is disabled while it is rebuilt and re-enabled once every
					// converted page has an entry.
					Page.IsEnabled = false;
					Page.Items.Clear();
					if (!embosserName.Contains("Phoenix") &&
						!embosserName.Equals("ETC Romeo 60", StringComparison.InvariantCultureIgnoreCase) && 
						!embosserName.Equals("ETC Juliet 120", StringComparison.InvariantCultureIgnoreCase) &&
						!embosserName.Equals("APH PageBlaster", StringComparison.InvariantCultureIgnoreCase))
					{
						MessageBox.Show("You must have a Phoenix embosser in order to emboss prn files.");
						tr.Close();
						return;
					}
					tr.Close();
					// prn input always switches to DPI 20 and high-definition mode.
					DPISetting = 20;
					HighDefinitionGraphicsMode = true;
					byte[] fileBytes = File.ReadAllBytes(fd.FileName);
					// Reads the raw bytes with a single-byte code page so each byte maps to
					// exactly one character before conversion.
					string tmpstr = Encoding.GetEncoding(1252).GetString(fileBytes);
					// The converter's second argument is 1 for the one exact embosser name tested
					// and 2 for every other accepted name.
					prnPages = Convertors.Convert.doConversion(tmpstr, embosserName == "Phoenix (silver)" ? 1 : 2);
					// A page wider than 12 inches: the converter has shown why, and nothing is opened.
					if (prnPages.Contains("Error"))
						return;
					// Drops 8 characters from the start and 2 from the end of the first page; a
					// 30-character page keeps characters 8 to 27. This branch then returns without
					// drawing the page.
					checkstr = prnPages[0].Substring(8, prnPages[0].Length - 10);
					for (int af = 0; af < prnPages.Count; af++)
					{
						Page.Items.Add((af + 1).ToString());
					}
					Page.IsEnabled = true;
					Page.SelectedIndex = 0;
					if (prnPages.Count > 1)
						Page.Visibility = Visibility.Visible;
					return;
				}
				else
				{
					tr.Close();
					System.Windows.MessageBox.Show("You must select either an eet or prn file.");
					return;
				}
				tr.Close();
				// Forcing "." as the decimal separator makes numbers written by Save_Click parse
				// the same under any UI culture.
				CultureInfo ui = new CultureInfo(Thread.CurrentThread.CurrentUICulture.Name);
				ui.NumberFormat.NumberDecimalSeparator = ".";
				
				string[] lines1 = checkstr.Split('\n');
				// The header has the form settings,dpi,width,height,highdef,intensity. For example
				// "settings,10,8.5,11,False,1.0" sets DPISetting 10, FormSize (8.5, 11), high
				// definition off and intensity 1.0.
				if (lines1[0].Contains("settings"))
				{
					string[] setup = lines1[0].Split(',');
					if (setup.Length != 0)
					{
						double dpi = Convert.ToDouble(setup[1], ui);
						// Above 17, a printer whose name lacks the required word is refused and
						// the file is not loaded, so the page keeps its DPI.
						if (embosserName.Contains("Phoenix") == false && dpi > 17)
						{
							MessageBox.Show("You cannot emboss High resolutions on a " + embosserName);
							return;
						}
						DPISetting = dpi;
					}
					if (setup.Length > 2)
						FormSize = System.Windows.Point.Parse(setup[2] + "," + setup[3]);
					if (setup.Length > 4)
					{
						HighDefinitionGraphicsMode = Convert.ToBoolean(setup[4]);
					}
					if (setup.Length > 5)
					{
						dotintensity = Convert.ToDecimal(setup[5], ui);
					}
					string dots = "[DOTS]";
					int OffsetEnd = 0;
					// When the last line carries the [DOTS] section, the last two lines are left
					// out of the drawn text, including the serialized dot array.
					if (lines1.Last().Contains(dots)) OffsetEnd = 2;
					for (int i = 1; i < lines1.Count() - OffsetEnd; i++)
					{
						// Empty lines are skipped, so blank lines in the file never become blank
						// braille rows.
						if (lines1[i] != string.Empty)
						{
							texttest = texttest + lines1[i] + "\n";
						}
					}
				}
				else
				{
					// Files with no header are drawn as they are.
					texttest = checkstr;
				}
				bdp.Image = BrailleDisplay.InputToImage(texttest);
				BrailleDisplayPanel.Image = BrailleDisplay.InputToImage(texttest);
				// Loading replaces the undo history, so the opened page is its only entry and undo
				// cannot go back past it.
				UndoStack.Clear();
				PreserveBackup();
				PushUndo();
			}
		}

		public void Import_Click(object sender, System.Windows.RoutedEventArgs e)
		{
		}

		public void NewKey(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			New_Click(sender, new System.Windows.RoutedEventArgs());
		}
		
		/// <summary>
		/// Starts a blank page at the current embossable size: clears the page list and undo
		/// history, then makes the empty bitmap the first undo entry and the working image.
		/// </summary>
		public void New_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			Page.Visibility = Visibility.Hidden;
			Page.Items.Clear();
			UndoStack.Clear();
			// The WriteableBitmap is sized in pixels from EmbossableArea at 96 dpi in 32-bit BGRA;
			// CreateSource turns it into the Bitmap-compatible SourceImage.
			SourceImage = CreateSource(new WriteableBitmap((int)EmbossableArea.X, (int)EmbossableArea.Y, 96d, 96d, PixelFormats.Bgra32, BitmapPalettes.BlackAndWhite));
			PushUndo();
			bdp.Image = new Bitmap(SourceImage);
			UpdateInterface();

			if (grid_is_on == true) { grid_on(); }
			else { BrailleDisplayPanel.Image = bdp.Image; }
		}
		
		public void NewResizeKey(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			NewResize_Click(sender, new System.Windows.RoutedEventArgs());
		}
		
		/// <summary>
		/// Hands the current size settings to the resize dialog through static fields set before it
		/// is built, and on OK copies the chosen values back and starts a blank page at the new
		/// size.
		/// </summary>
		public void NewResize_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			Page.Visibility = Visibility.Hidden;
			Page.Items.Clear();
			resizeForm.DPISetting = DPISetting;
			resizeForm.EmbossableArea = EmbossableArea;
			resizeForm.paperSize = FormSize;
			// f_resize is a new dialog each time, so the static fields set above are what carry
			// the old settings into it.
			f_resize = new resizeForm(embosserName);
			f_resize.ShowDialog();
			if (f_resize.DialogResult == System.Windows.Forms.DialogResult.OK)
			{
				DPISetting = resizeForm.DPISetting;
				EmbossableArea = new System.Windows.Point(resizeForm.EmbossableArea.X, resizeForm.EmbossableArea.Y);
				FormSize = new System.Windows.Point(resizeForm.paperSize.X, resizeForm.paperSize.Y);
				UndoStack.Clear();
				SourceImage = CreateSource(new WriteableBitmap((int)EmbossableArea.X, (int)EmbossableArea.Y, 96d, 96d, PixelFormats.Bgra32, BitmapPalettes.BlackAndWhite));
				PushUndo();
				bdp.Image = new Bitmap(SourceImage);
				UpdateInterface();

				if (grid_is_on == true) { grid_on(); }
				else { BrailleDisplayPanel.Image = bdp.Image; }
			}
		}

		protected void resize_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
		}
		
		public void SaveKey(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			Save_Click(sender, new System.Windows.RoutedEventArgs());
		}
		
		/// <summary>
		/// Writes the page as the encrypted .eet text that Open_Click reads back: a settings line,
		/// the ASCII braille rows, and a [DOTS] section holding the Base64 of the binary-serialized
		/// dot array.
		/// </summary>
		public void Save_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			CultureInfo ui = new CultureInfo(Thread.CurrentThread.CurrentUICulture.Name);
			ui.NumberFormat.NumberDecimalSeparator = ".";
			bool[,] raisedDots=null;
			SaveFileDialog fd = new SaveFileDialog();
			fd.Filter = "Braille Graphics File (*.eet)|*.eet";
			fd.AddExtension = true;
			if (BrailleDisplayPanel.Image != null)
			{
				if (fd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					if (fd.FileName.Contains(".prn"))
					{
						System.Windows.MessageBox.Show("Cannot save a file as a prn file");
						return;
					}
					else
					{
						// Appends ".eet" only when the name lacks it anywhere, so "page.eet" is
						// kept as it is and "page" becomes "page.eet".
						if (!fd.FileName.Contains(".eet") &&
							!(fd.FileName.IndexOf(".eet") == fd.FileName.Count() - 4))
							fd.FileName = fd.FileName + ".eet";
					}
					StreamWriter tr = new StreamWriter(fd.FileName);
					raisedDots = ((Bitmap)BrailleDisplay.FromRowsAndColumns(BrailleDisplayPanel.Image)).GetData().ToDots(128);
					string EETstr = ConvertToAscii(raisedDots);
					string setupstr = "settings,";
					// DPI, page size and dot intensity use the "." culture so Open_Click can parse
					// them back with the same rule.
					setupstr = setupstr + DPISetting.ToString(ui) + ",";
					setupstr = setupstr + FormSize.X.ToString(ui) + "," + FormSize.Y.ToString(ui) + "," + HighDefinitionGraphicsMode.ToString() + "," + dotintensity.ToString(ui) + "\r\n";
					string dots = "\r\n[DOTS]";
					string userdots = null;
					IFormatter formatter = new BinaryFormatter();
					using (MemoryStream memstream = new MemoryStream())
					{
						formatter.Serialize(memstream, raisedDots);
						userdots = System.Convert.ToBase64String(memstream.ToArray());
					}
					string writestr = setupstr + EETstr;
					if (userdots != null)
						writestr = writestr + dots + userdots;
					// Everything, header included, is encrypted as one string, matching the single
					// DecryptString call on open.
					tr.Write(Cryptography.EncryptString(writestr));
					tr.Close();
					filechanged = false;
				}
			}
			else
			{
				System.Windows.MessageBox.Show("No Braille graphic available to be saved");
			}
		}
		#endregion
		#region Emboss Type 1
		/// <summary>
		/// Offers to save unsaved changes, then shows multiPictureForm and attaches
		/// multiPictureForm_FormClosing to its closing event.
		/// </summary>
		public void MGEmboss_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			if (filechanged == true)
			{
				MessageBoxButtons buttons = MessageBoxButtons.YesNo;
				if (MessageBox.Show("Save File First?", "Save?", buttons, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == System.Windows.Forms.DialogResult.Yes)
				{
					// Save_Click clears the changed flag once the file is written.
					Save_Click(sender, new System.Windows.RoutedEventArgs());
				}
			}
			multiPictureForm.Show();
			multiPictureForm.FormClosing += multiPictureForm_FormClosing;
		}
		#endregion
		#region Exit Type 1
		public void ExitKey(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			Exit_Click(sender, new System.Windows.RoutedEventArgs());
		}
		
		public void Exit_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			ExitClicked();
		}

		/// <summary>
		/// Detaches the panel's mouse handlers, runs the window's closing logic directly with new,
		/// uncancelled args, and then closes.
		/// </summary>
		private void ExitClicked()
		{
			BrailleDisplayPanel.MouseEnter -= BrailleDisplayPanel_MouseEnter;
			BrailleDisplayPanel.MouseWheel -= BrailleDisplayPanel_MouseWheel;
			object sender = new object();
			System.ComponentModel.CancelEventArgs e = new System.ComponentModel.CancelEventArgs();
			EditDisplay_Closing(sender, e);
			Close();
		}
		#endregion
		#region Button Selection
		/// <summary>
		/// Cancels any polygon or drag in progress, snapshots the page and arms Select_Start for
		/// both the press and the release, using the same one-handler-for-both pattern as label
		/// pasting.
		/// </summary>
		protected void SelectButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			polypointcount = 0;
			CircleCenter = null;
			PreserveBackup();
			Release_Tools();
			BrailleDisplayPanel.ImageMouseDown += Select_Start;
			BrailleDisplayPanel.ImageMouseUp += Select_Start;
		}
		#endregion
		#endregion
		#endregion
	}
}
