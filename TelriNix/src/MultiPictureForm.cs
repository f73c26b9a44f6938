/*
 * Batch emboss picker: the user adds .eet files, ticks the ones to emboss and sets their copies.
 * The Emboss button sets multiselected and closes the form; the editor then embosses the ticked
 * entries of lister. Closing hides the form, since the editor shows the same instance again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace multipicdisplay
{
    public class MultiPictureForm : Form
    {
        /// <summary>
        /// One file to emboss: directory (ending in a separator), name and extension (with its
        /// dot) join back to the path.
        /// </summary>
        public struct FulleFileName
        {
            public string directory;
            public string filename;
            public string extension;
            public bool checkedbox;
            public int copies;
            /// <summary>
            /// formsize, dpi, highdef and dots are never set by this form, so entries it adds keep
            /// their defaults of zero and false.
            /// </summary>
            public System.Windows.Point formsize;
            public double dpi;
            public bool highdef;
            public decimal dots;
        }

        /// <summary>
        /// Entry i must match row i of files, since the Emboss button copies row i back into entry
        /// i by index.
        /// </summary>
        public List<FulleFileName> lister = new List<FulleFileName>();
        public bool multiselected;
        private DataGridView files;
        private Button addButton;
        private Button embossButton;

        public MultiPictureForm()
        {
            InitializeComponent();
        }

        internal void AddFiles(string[] paths)
        {
            foreach (string path in paths)
            {
                FulleFileName entry = new FulleFileName();
                // GetDirectoryName drops the last separator, so it is added back: C:\pics\a.eet
                // gives C:\pics\, a and .eet.
                entry.directory = Path.GetDirectoryName(path) + Path.DirectorySeparatorChar;
                entry.filename = Path.GetFileNameWithoutExtension(path);
                entry.extension = Path.GetExtension(path);
                // New entries start ticked with one copy, the same values the row gets; a path
                // already listed is added again as a second entry.
                entry.checkedbox = true;
                entry.copies = 1;
                lister.Add(entry);
                files.Rows.Add(path, true, 1);
            }
        }

        private void addButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Braille Graphics File (*.eet)|*.eet";
            dialog.Multiselect = true;
            if (dialog.ShowDialog() == DialogResult.OK)
                AddFiles(dialog.FileNames);
        }

        private void embossButton_Click(object sender, EventArgs e)
        {
            // Commits a cell still being edited, or a box just ticked could still read its old
            // value.
            files.EndEdit();
            for (int i = 0; i < lister.Count; i++)
            {
                FulleFileName entry = lister[i];
                // Convert turns an empty cell (null) into false here and into 0 for the copies.
                entry.checkedbox = Convert.ToBoolean(files.Rows[i].Cells[1].Value);
                entry.copies = Convert.ToInt32(files.Rows[i].Cells[2].Value);
                // The entry is a struct copy, so it has to be stored back for the change to stay
                // in lister.
                lister[i] = entry;
            }
            multiselected = true;
            Close();
        }

        private void MultiPictureForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Close reaches here too; cancelling keeps this instance and lister for the next
            // showing, and Hide fires VisibleChanged, which returns at once since Visible is
            // false.
            e.Cancel = true;
            Hide();
        }

        private void MultiPictureForm_VisibleChanged(object sender, EventArgs e)
        {
            // The editor empties lister after each batch, so the rows are rebuilt from it.
            if (!Visible)
                return;
            // Cleared first so each showing does not append a second set of rows.
            files.Rows.Clear();
            foreach (FulleFileName entry in lister)
                files.Rows.Add(entry.directory + entry.filename + entry.extension, entry.checkedbox, entry.copies);
        }

        private void InitializeComponent()
        {
            this.files = new DataGridView();
            this.addButton = new Button();
            this.embossButton = new Button();
            ((System.ComponentModel.ISupportInitialize)(this.files)).BeginInit();
            this.SuspendLayout();
            // 
            // files
            // 
            this.files.AllowUserToAddRows = false;
            this.files.Columns.Add(new DataGridViewTextBoxColumn() { HeaderText = "File", ReadOnly = true, Width = 300 });
            this.files.Columns.Add(new DataGridViewCheckBoxColumn() { HeaderText = "Emboss", Width = 60 });
            this.files.Columns.Add(new DataGridViewTextBoxColumn() { HeaderText = "Copies", Width = 60, ValueType = typeof(int) });
            this.files.Location = new System.Drawing.Point(12, 12);
            this.files.Name = "files";
            this.files.RowHeadersVisible = false;
            this.files.Size = new System.Drawing.Size(440, 220);
            this.files.TabIndex = 0;
            // 
            // addButton
            // 
            this.addButton.Location = new System.Drawing.Point(12, 240);
            this.addButton.Name = "addButton";
            this.addButton.Size = new System.Drawing.Size(90, 23);
            this.addButton.TabIndex = 1;
            this.addButton.Text = "Add files...";
            this.addButton.Click += new EventHandler(this.addButton_Click);
            // 
            // embossButton
            // 
            this.embossButton.Location = new System.Drawing.Point(362, 240);
            this.embossButton.Name = "embossButton";
            this.embossButton.Size = new System.Drawing.Size(90, 23);
            this.embossButton.TabIndex = 2;
            this.embossButton.Text = "Emboss";
            this.embossButton.Click += new EventHandler(this.embossButton_Click);
            // 
            // MultiPictureForm
            // 
            this.ClientSize = new System.Drawing.Size(464, 275);
            this.Controls.Add(this.files);
            this.Controls.Add(this.addButton);
            this.Controls.Add(this.embossButton);
            this.Name = "MultiPictureForm";
            this.Text = "Emboss Several Graphics";
            this.FormClosing += new FormClosingEventHandler(this.MultiPictureForm_FormClosing);
            this.VisibleChanged += new EventHandler(this.MultiPictureForm_VisibleChanged);
            ((System.ComponentModel.ISupportInitialize)(this.files)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
