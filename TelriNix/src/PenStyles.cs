/*
 * Window of line styles. Picking one raises sendStyle with the chosen DashStyle itself as the
 * sender; closing raises closeStyles.
 */
using System;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TelriNix
{
    public class PenStyles : Form
    {
        /// <summary>
        /// The sender is the chosen DashStyle, boxed, not the form, so handlers cast sender to
        /// DashStyle.
        /// </summary>
        public event EventHandler sendStyle;
        public event FormClosingEventHandler closeStyles;

        public PenStyles()
        {
            DashStyle[] styles = { DashStyle.Solid, DashStyle.Dash, DashStyle.Dot, DashStyle.DashDot, DashStyle.DashDotDot };
            this.SuspendLayout();
            for (int i = 0; i < styles.Length; i++)
            {
                Button button = new Button();
                button.Name = styles[i].ToString();
                button.Text = styles[i].ToString();
                // Tag carries the DashStyle to style_Click; Name and Text are only its string
                // form.
                button.Tag = styles[i];
                // Buttons are 23 px high and 29 px apart, so the fifth sits at y = 128 and ends at
                // 151.
                button.Location = new System.Drawing.Point(12, 12 + i * 29);
                button.Size = new System.Drawing.Size(100, 23);
                button.TabIndex = i;
                button.Click += new EventHandler(this.style_Click);
                this.Controls.Add(button);
            }
            // Height grows with the style count: 24 + 5 × 29 = 169.
            this.ClientSize = new System.Drawing.Size(124, 24 + styles.Length * 29);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "PenStyles";
            this.Text = "Pen Style";
            this.FormClosing += new FormClosingEventHandler(this.PenStyles_FormClosing);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Close raises FormClosing, so closeStyles fires on this path as well.
        /// </summary>
        public void close_Penstyles()
        {
            Close();
        }

        private void style_Click(object sender, EventArgs e)
        {
            sendStyle?.Invoke(((Button)sender).Tag, e);
        }

        private void PenStyles_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The same FormClosingEventArgs is passed on, so a handler setting Cancel keeps the
            // window open.
            closeStyles?.Invoke(this, e);
        }
    }
}
