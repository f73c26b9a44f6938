/*
 * Dialog for the embosser's dot intensity, in tenths; button1 confirms.
 */
using System.Windows.Forms;

namespace TelriNix
{
    public class DotIntensityForm : Form
    {
        /// <summary>
        /// Ranges 0 to 10 in steps of 0.1, starting at 2.0.
        /// </summary>
        public NumericUpDown DotIntensityUpDown1;
        /// <summary>
        /// As AcceptButton, Enter clicks it; it has no DialogResult or Click handler here.
        /// </summary>
        public Button button1;
        private Label intensityLabel;

        public DotIntensityForm()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.DotIntensityUpDown1 = new NumericUpDown();
            this.button1 = new Button();
            this.intensityLabel = new Label();
            ((System.ComponentModel.ISupportInitialize)(this.DotIntensityUpDown1)).BeginInit();
            this.SuspendLayout();
            // 
            // intensityLabel
            // 
            this.intensityLabel.AutoSize = true;
            this.intensityLabel.Location = new System.Drawing.Point(12, 15);
            this.intensityLabel.Name = "intensityLabel";
            this.intensityLabel.Text = "Dot intensity";
            // 
            // DotIntensityUpDown1
            // 
            this.DotIntensityUpDown1.DecimalPlaces = 1;
            this.DotIntensityUpDown1.Increment = 0.1M;
            this.DotIntensityUpDown1.Location = new System.Drawing.Point(100, 12);
            this.DotIntensityUpDown1.Maximum = 10M;
            this.DotIntensityUpDown1.Minimum = 0M;
            this.DotIntensityUpDown1.Name = "DotIntensityUpDown1";
            this.DotIntensityUpDown1.Size = new System.Drawing.Size(60, 20);
            this.DotIntensityUpDown1.TabIndex = 0;
            this.DotIntensityUpDown1.Value = 2.0M;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(100, 42);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(60, 23);
            this.button1.TabIndex = 1;
            this.button1.Text = "OK";
            // 
            // DotIntensityForm
            // 
            this.AcceptButton = this.button1;
            this.ClientSize = new System.Drawing.Size(172, 77);
            this.Controls.Add(this.intensityLabel);
            this.Controls.Add(this.DotIntensityUpDown1);
            this.Controls.Add(this.button1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Dot Intensity";
            ((System.ComponentModel.ISupportInitialize)(this.DotIntensityUpDown1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
