/*
 * Window for custom fill patterns: lists the saved fills and lets the user start a new one, save
 * the one drawn, or pick one. The editor subscribes to the public handler fields, and it also
 * invokes customFill_Closing itself when it hides the window. Closing hides the window, since the
 * editor shows the same instance again.
 */
using System;
using System.Windows.Forms;

namespace TelriNix
{
    public class Custom_Fill : Form
    {
        public ListBox fileNames;
        /// <summary>
        /// Plain delegate fields rather than events, so code holding the form can also call them
        /// directly, and assigning with = instead of += drops earlier handlers.
        /// </summary>
        public EventHandler newFill;
        public EventHandler saveDialog;
        public EventHandler name_Selected;
        public EventHandler customFill_Closing;
        private Button newButton;
        private Button saveButton;
        private Button selectButton;

        public Custom_Fill()
        {
            InitializeComponent();
        }

        private void newButton_Click(object sender, EventArgs e)
        {
            // Each button raises its field with the form as sender, and does nothing when no
            // handler is attached.
            newFill?.Invoke(this, e);
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            saveDialog?.Invoke(this, e);
        }

        private void selectButton_Click(object sender, EventArgs e)
        {
            name_Selected?.Invoke(this, e);
        }

        private void Custom_Fill_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancelling stops the form from being disposed, so a later Show on this instance
            // still works.
            e.Cancel = true;
            Hide();
            // Handlers get the closing arguments with Cancel already set and the window already
            // hidden.
            customFill_Closing?.Invoke(this, e);
        }

        private void InitializeComponent()
        {
            this.fileNames = new ListBox();
            this.newButton = new Button();
            this.saveButton = new Button();
            this.selectButton = new Button();
            this.SuspendLayout();
            // 
            // fileNames
            // 
            this.fileNames.Location = new System.Drawing.Point(12, 12);
            this.fileNames.Name = "fileNames";
            this.fileNames.Size = new System.Drawing.Size(180, 160);
            this.fileNames.TabIndex = 0;
            // 
            // newButton
            // 
            this.newButton.Location = new System.Drawing.Point(12, 180);
            this.newButton.Name = "newButton";
            this.newButton.Size = new System.Drawing.Size(56, 23);
            this.newButton.TabIndex = 1;
            this.newButton.Text = "New";
            this.newButton.Click += new EventHandler(this.newButton_Click);
            // 
            // saveButton
            // 
            this.saveButton.Location = new System.Drawing.Point(74, 180);
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new System.Drawing.Size(56, 23);
            this.saveButton.TabIndex = 2;
            this.saveButton.Text = "Save";
            this.saveButton.Click += new EventHandler(this.saveButton_Click);
            // 
            // selectButton
            // 
            this.selectButton.Location = new System.Drawing.Point(136, 180);
            this.selectButton.Name = "selectButton";
            this.selectButton.Size = new System.Drawing.Size(56, 23);
            this.selectButton.TabIndex = 3;
            this.selectButton.Text = "Select";
            this.selectButton.Click += new EventHandler(this.selectButton_Click);
            // 
            // Custom_Fill
            // 
            this.ClientSize = new System.Drawing.Size(204, 215);
            this.Controls.Add(this.fileNames);
            this.Controls.Add(this.newButton);
            this.Controls.Add(this.saveButton);
            this.Controls.Add(this.selectButton);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "Custom_Fill";
            this.Text = "Custom Fill";
            this.FormClosing += new FormClosingEventHandler(this.Custom_Fill_FormClosing);
            this.ResumeLayout(false);
        }
    }
}
