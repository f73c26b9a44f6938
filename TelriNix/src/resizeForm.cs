/*
 * Windows Forms dialog that picks a paper size and dots-per-inch setting for a named embosser,
 * then stores the outcome in static fields that other code reads. The constructor fills the DPI
 * list by embosser name and the paper list from PaperSizeLibrary. When the form is shown, it
 * selects the entries that match the current static values. Every selection change runs
 * paperSetting, which recomputes paperSize and EmbossableArea. Because these fields are static, a
 * later instance starts from the values the previous one left behind.
 */
using System;
using System.Windows;
using System.Windows.Forms;

using DalleRix;

namespace TelriNix
{
	public class resizeForm : Form
	{
		protected PaperSizeLibrary AvailablePaperSizes;
		private string embosserName;
		public static Point EmbossableArea;
		public static double DPISetting;
		public static Point paperSize;
		private System.Globalization.CultureInfo _cultureInfo;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ComboBox paperSizes;
		private System.Windows.Forms.ComboBox resolution;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Label paper;
		private System.Windows.Forms.Label dpi;

		public resizeForm(string a_name)
		{
			InitializeComponent();
			// Must come before LoadDPISettings, which reads embosserName; a null name would make its
			// Contains calls throw.
			embosserName = a_name;
			// Selection is deferred to Shown, when both lists are filled and the culture field is
			// set.
			this.Shown += new System.EventHandler(resizeForm_Shown);
			LoadDPISettings();

			AvailablePaperSizes = new PaperSizeLibrary();
			LoadPaperSizes();
			_cultureInfo = new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentCulture.Name);
			// Forces "." as the decimal separator so formatted values match list text such as
			// "12.50".
			_cultureInfo.NumberFormat.NumberDecimalSeparator = ".";
		}

		private void resizeForm_Shown(object sender, System.EventArgs e)
		{
			string Size = string.Empty;
			// Whole sizes get ".0" appended, so paperSize (11, 11.5) becomes "11.0 X 11.5".
			// FindStringExact needs an entry with exactly that text, or it returns -1 and nothing
			// is selected.
			if ((int)paperSize.X == (paperSize.X))
			{
				Size = Size + paperSize.X.ToString() + ".0 X ";
			}
			else
			{
				Size = Size + paperSize.X.ToString(this._cultureInfo) + " X ";
			}
			if ((int)paperSize.Y == (paperSize.Y))
			{
				Size = Size + paperSize.Y.ToString() + ".0";
			}
			else
			{
				Size = Size + paperSize.Y.ToString(this._cultureInfo);
			}
			// 12.5 becomes "12.50" and a whole value such as 20 becomes "20.00", the forms used in
			// the resolution list.
			string DPI = DPISetting.ToString(this._cultureInfo);
			if (DPI == "12.5")
			{
				DPI = DPI + "0";
			}
			else
			{
				DPI = DPI + ".00";
			}
			paperSizes.SelectedIndex = paperSizes.FindStringExact(Size);
			// If the stored DPI equals this embosser's recommended value, the "Recommended" entry
			// is chosen instead of the number.
			if (Convert.ToDouble(DPI, _cultureInfo) == GetHighDefinitionDPI(embosserName))
            {
				DPI = "Recommended";
			}
			resolution.SelectedIndex = resolution.FindStringExact(DPI);
			this.paperSetting();
		}

		protected void LoadPaperSizes()
		{
			this.paperSizes.Items.Clear();
			foreach (string paperSize in this.AvailablePaperSizes)
			{
				this.paperSizes.Items.Add(paperSize);
			}
		}
		/// <summary>
		/// Checks run in order and each match clears the list first, so the last matching name
		/// wins. "Phoenix (gold)" keeps the Phoenix entries and adds 17.00 and 12.50 at positions 3
		/// and 4. A name matching no check leaves the list empty.
		/// </summary>
		protected void LoadDPISettings()
		{
			this.resolution.Items.Clear();
			if ((this.embosserName == "Trident" || this.embosserName == "Cyclone"))
			{
                this.resolution.Items.Clear();
                this.resolution.Items.Insert(0, "Recommended");
                this.resolution.Items.Insert(1, "12.50");
                this.resolution.Items.Insert(2, "17.00");
            }
			if (this.embosserName.Contains("Phoenix"))
			{
                this.resolution.Items.Clear();
                this.resolution.Items.Insert(0, "Recommended");
                this.resolution.Items.Insert(1, "20.00");
                this.resolution.Items.Insert(2, "25.00");
            }
			if (this.embosserName.ToString() == "Phoenix (gold)")
			{
				this.resolution.Items.Insert(3, "17.00");
				this.resolution.Items.Insert(4, "12.50");
			}
			if (this.embosserName.Contains("ETC Romeo 60") || this.embosserName.Contains("ETC Juliet 120"))
			{
                this.resolution.Items.Clear();
				this.resolution.Items.Add("Recommended");
				this.resolution.Items.Add("12.50");
				this.resolution.Items.Add("15.00");
				this.resolution.Items.Add("20.00");
				this.resolution.Items.Add("25.00");
			}
			if (this.embosserName.Contains("APH PageBlaster"))
			{
                this.resolution.Items.Clear();
                this.resolution.Items.Insert(0, "Recommended");
                this.resolution.Items.Insert(1, "12.50");
                this.resolution.Items.Insert(2, "15.00");
            }
		}

		private void paperSizes_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.paperSetting();
		}

		/// <summary>
		/// Case-insensitive name lookup, tested against the field embosserName: 12.5 for the Index, ETC
		/// and APH models, 17 for Cyclone and Trident, and 20 for anything else.
		/// </summary>
		private double GetHighDefinitionDPI(string name)
        {
            return embosserName.Equals("Index Basic-D V4", StringComparison.InvariantCultureIgnoreCase) ||
                   embosserName.Equals("ETC Romeo 60", StringComparison.InvariantCultureIgnoreCase) ||
                   embosserName.Equals("ETC Juliet 120", StringComparison.InvariantCultureIgnoreCase) ||
                   embosserName.Equals("APH PageBlaster", StringComparison.InvariantCultureIgnoreCase) ? 12.5 :
                   embosserName.Equals("Cyclone", StringComparison.InvariantCultureIgnoreCase) ||
                   embosserName.Equals("Trident", StringComparison.InvariantCultureIgnoreCase) ? 17 : 20;
        }

		private void resolution_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Builds a local culture with "." so "12.50" parses as 12.5 whatever the UI culture
            // is.
            System.Globalization.CultureInfo _cultureInfo = new System.Globalization.CultureInfo(System.Threading.Thread.CurrentThread.CurrentUICulture.Name);
            _cultureInfo.NumberFormat.NumberDecimalSeparator = ".";

            // This name mapping must stay in step with GetHighDefinitionDPI, or "Recommended" will
            // not be reselected on Shown.
            if(((string) resolution.SelectedItem).Contains("Recommended"))
            {
                if (embosserName.Equals("Index Basic-D V4", StringComparison.InvariantCultureIgnoreCase) ||
                    embosserName.Equals("ETC Romeo 60", StringComparison.InvariantCultureIgnoreCase) ||
                    embosserName.Equals("ETC Juliet 120", StringComparison.InvariantCultureIgnoreCase) ||
                    embosserName.Equals("APH PageBlaster", StringComparison.InvariantCultureIgnoreCase))
                {
                    DPISetting = 12.5;
                }
                else if (embosserName.Equals("Cyclone", StringComparison.InvariantCultureIgnoreCase) ||
                        embosserName.Equals("Trident", StringComparison.InvariantCultureIgnoreCase))
                {
                    DPISetting = 17;
                }
                else
                {
                    DPISetting = 20;
                }
            }
            else
            {
                DPISetting = Convert.ToDouble(resolution.SelectedItem, _cultureInfo);
            }


            this.paperSetting();
		}

		/// <summary>
		/// Parses "W X H" in inches, written with '.' under any culture, trims 0.7 from the width and
		/// 0.2 from the height, and scales by DPISetting. The width is rounded down to a multiple of
		/// 2 and the height to a multiple of 3. Example: 8.5 X 11 at 12.5 DPI gives 7.8×12.5 = 97.5, then 96 wide, and 10.8×12.5 =
		/// 135 high.
		/// </summary>
		private void paperSetting()
		{
			try
			{
				string[] size = this.paperSizes.SelectedItem.ToString().Split(new string[] {" X "}, StringSplitOptions.None);
				paperSize = new Point(Convert.ToDouble(size[0], System.Globalization.CultureInfo.InvariantCulture), Convert.ToDouble(size[1], System.Globalization.CultureInfo.InvariantCulture));
				double width = (Convert.ToDouble(size[0], System.Globalization.CultureInfo.InvariantCulture) - 0.7) * DPISetting;
				double height = (Convert.ToDouble(size[1], System.Globalization.CultureInfo.InvariantCulture) - 0.2) * DPISetting;
				width = width - width % 2;
				height = height - height % 3;
				EmbossableArea = new Point(width, height);
			}
			catch
			{
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout; it also wires both combo boxes' SelectedIndexChanged handlers.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(resizeForm));
			this.paperSizes = new System.Windows.Forms.ComboBox();
			this.resolution = new System.Windows.Forms.ComboBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.paper = new System.Windows.Forms.Label();
			this.dpi = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// paperSizes
			// 
			this.paperSizes.FormattingEnabled = true;
			this.paperSizes.Location = new System.Drawing.Point(102, 16);
			this.paperSizes.Name = "paperSizes";
			this.paperSizes.Size = new System.Drawing.Size(121, 21);
			this.paperSizes.TabIndex = 0;
			this.paperSizes.SelectedIndexChanged += new System.EventHandler(this.paperSizes_SelectedIndexChanged);
			// 
			// resolution
			// 
			this.resolution.FormattingEnabled = true;
			this.resolution.Location = new System.Drawing.Point(102, 44);
			this.resolution.Name = "resolution";
			this.resolution.Size = new System.Drawing.Size(121, 21);
			this.resolution.TabIndex = 1;
			this.resolution.SelectedIndexChanged += new System.EventHandler(this.resolution_SelectedIndexChanged);
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(102, 72);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(38, 23);
			this.okButton.TabIndex = 2;
			this.okButton.Text = "OK";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(146, 72);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 3;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// paper
			// 
			this.paper.AutoSize = true;
			this.paper.Location = new System.Drawing.Point(28, 19);
			this.paper.Name = "paper";
			this.paper.Size = new System.Drawing.Size(58, 13);
			this.paper.TabIndex = 4;
			this.paper.Text = "Paper Size";
			// 
			// dpi
			// 
			this.dpi.AutoSize = true;
			this.dpi.Location = new System.Drawing.Point(25, 44);
			this.dpi.Name = "dpi";
			this.dpi.Size = new System.Drawing.Size(61, 13);
			this.dpi.TabIndex = 5;
			this.dpi.Text = "DPI Setting";
			// 
			// resizeForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(264, 122);
			this.Controls.Add(this.dpi);
			this.Controls.Add(this.paper);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.resolution);
			this.Controls.Add(this.paperSizes);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "resizeForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Resize New Page";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
    }
}
