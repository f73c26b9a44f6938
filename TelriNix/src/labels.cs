/*
 * Dialog for a label's text. LabelBox holds the label; in six-key entry the chord keys go to
 * SixKeyEntry, which the editor listens to, so Enter must reach it: the dialog has no AcceptButton
 * and closes with OK_Button. While six-key entry runs, clicks must not take the focus from
 * SixKeyEntry, and the mouse pointer can be hidden.
 */
using System;
using System.Windows.Forms;

namespace TelriNix
{
    public class labels : Form
    {
        public TextBox LabelBox;
        public TextBox SixKeyEntry;
        public Button OK_Button;
        private Label sixKeyLabel;
        private bool mouseClicksDisabled;
        private bool cursorHidden;

        public labels()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Keeps the focus on SixKeyEntry, wherever the dialog is clicked.
        /// </summary>
        public void DisableMouseClicks()
        {
            mouseClicksDisabled = true;
        }

        public void EnableMouseClicks()
        {
            mouseClicksDisabled = false;
        }

        public void HideCursor()
        {
            if (!cursorHidden)
            {
                cursorHidden = true;
                Cursor.Hide();
            }
        }

        public void ShowCursor()
        {
            if (cursorHidden)
            {
                cursorHidden = false;
                Cursor.Show();
            }
        }

        private void LabelBox_Enter(object sender, EventArgs e)
        {
            // Posted, since focus must not be moved from inside an Enter event.
            if (mouseClicksDisabled)
                BeginInvoke(new Action(() => SixKeyEntry.Select()));
        }

        private void labels_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Neither the hidden pointer nor six-key entry's focus rule outlives the dialog.
            ShowCursor();
            EnableMouseClicks();
        }

        private void InitializeComponent()
        {
            this.LabelBox = new TextBox();
            this.SixKeyEntry = new TextBox();
            this.OK_Button = new Button();
            this.sixKeyLabel = new Label();
            this.SuspendLayout();
            // 
            // LabelBox
            // 
            this.LabelBox.AcceptsReturn = true;
            this.LabelBox.Location = new System.Drawing.Point(12, 12);
            this.LabelBox.Multiline = true;
            this.LabelBox.Name = "LabelBox";
            this.LabelBox.ScrollBars = ScrollBars.Vertical;
            this.LabelBox.Size = new System.Drawing.Size(300, 100);
            this.LabelBox.TabIndex = 0;
            this.LabelBox.Enter += new EventHandler(this.LabelBox_Enter);
            // 
            // sixKeyLabel
            // 
            this.sixKeyLabel.AutoSize = true;
            this.sixKeyLabel.Location = new System.Drawing.Point(12, 124);
            this.sixKeyLabel.Name = "sixKeyLabel";
            this.sixKeyLabel.Text = "Six-key entry (f d s j k l):";
            // 
            // SixKeyEntry
            // 
            this.SixKeyEntry.Location = new System.Drawing.Point(160, 121);
            this.SixKeyEntry.Name = "SixKeyEntry";
            this.SixKeyEntry.Size = new System.Drawing.Size(152, 20);
            this.SixKeyEntry.TabIndex = 1;
            // 
            // OK_Button
            // 
            this.OK_Button.DialogResult = DialogResult.OK;
            this.OK_Button.Location = new System.Drawing.Point(237, 152);
            this.OK_Button.Name = "OK_Button";
            this.OK_Button.Size = new System.Drawing.Size(75, 23);
            this.OK_Button.TabIndex = 2;
            this.OK_Button.Text = "OK";
            // 
            // labels
            // 
            this.ClientSize = new System.Drawing.Size(324, 187);
            this.Controls.Add(this.LabelBox);
            this.Controls.Add(this.sixKeyLabel);
            this.Controls.Add(this.SixKeyEntry);
            this.Controls.Add(this.OK_Button);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "labels";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Text Entry Label";
            this.FormClosed += new FormClosedEventHandler(this.labels_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
