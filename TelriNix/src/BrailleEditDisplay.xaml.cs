/*
 * Keeps a braille graphic as a System.Drawing bitmap that is padded by margins onto a light-gray
 * page, shows it in BrailleDisplayPanel, and lets the user drag lines and toggle a grid overlay on
 * it. Two images are kept in step: bdp.Image holds the drawing without the grid, while
 * BrailleDisplayPanel.Image holds what is shown, with the grid drawn in when it is on. SourceImage
 * and backimage are snapshots that a line drag restores on every mouse move. A separate batch path
 * reads the files checked in the multi-picture form, rebuilds each file's text from its settings
 * line, prefixes embosser control codes and sends it to the chosen printer once per copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Drawing.Drawing2D;
using System.Drawing;
using JalvaVik.Extensions;

namespace TelriNix
{
    /// <summary>
    /// Window for editing a braille graphic.
    /// </summary>
    public partial class BrailleEditDisplay : System.Windows.Window
    {
        /// <summary>
        /// Page size that CreateSource doubles on each axis to get the pixel size of the page
        /// bitmap.
        /// </summary>
        protected System.Windows.Point EmbossableArea
        {
            get;
            set;
        }

        /// <summary>
        /// Page offset of the graphic; CreateSource multiplies each axis by DPISetting and by 2 to
        /// get a pixel offset, so a DPI of 25 and a margin of 0.5 give 25 pixels.
        /// </summary>
        protected System.Windows.Point Margins
        {
            get;
            set;
        }

        /// <summary>
        /// Emboss overwrites this for each file, defaulting to (11.5, 11); X sets how many lines
        /// fill a page, and Y is sent inside the control codes as the character 64 + Y.
        /// </summary>
        protected System.Windows.Point FormSize
        {
            get;
            set;
        }

        /// <summary>
        /// Emboss overwrites this for each file from the settings line; it chooses between the long
        /// control prefix that carries dot intensity and the short one.
        /// </summary>
        protected bool HighDefinitionGraphicsMode
        {
            get;
            set;
        }

        /// <summary>
        /// Emboss overwrites this for each file, defaulting to 25; its integer part picks the line
        /// width and the form-feed rule, and CreateSource treats 17 as 16.66.
        /// </summary>
        protected double DPISetting
        {
            get;
            set;
        }

        /// <summary>
        /// Page bitmap built by CreateSource; PreserveBackup replaces it with a clone of the
        /// grid-free bdp.Image, so RestoreBackup can return to the state from before a drag.
        /// </summary>
        protected System.Drawing.Bitmap SourceImage
        {
            get;
            set;
        }

        /// <summary>
        /// Clone of the shown image, including the grid when it is on; RestoreBackup uses it only
        /// while grid_is_on is set.
        /// </summary>
        protected System.Drawing.Bitmap backimage
        {
            get;
            set;
        }

        protected System.Drawing.Bitmap SourceImageCopy
        {
            get;
            set;
        }

        protected System.Drawing.Bitmap DPIAdjustedImage
        {
            get;
            set;
        }

        protected System.Drawing.Bitmap DPIAdjustedImageCopy
        {
            get;
            set;
        }

        protected DalleRix.Embosser SelectedEmbosser
        {
            get;
            set;
        }

        protected DalleRix.InstalledUnit SelectedUnit
        {
            get;
            set;
        }

        /// <summary>
        /// Start of the line being dragged, set on left mouse down and used as one end of every
        /// preview segment.
        /// </summary>
        protected System.Drawing.Point OriginPoint
        {
            get;
            set;
        }

        /// <summary>
        /// Holds at most MAX_STACK_DEPTH images, like the other four stacks created in the
        /// constructor.
        /// </summary>
        protected CyreRia.BoundedStack<System.Drawing.Image> UndoStack
        {
            get;
            set;
        }

        protected CyreRia.BoundedStack<System.Drawing.Image> RedoStack
        {
            get;
            set;
        }

        protected CyreRia.BoundedStack<System.Drawing.Image> adjUndoStack
        {
            get;
            set;
        }

        protected CyreRia.BoundedStack<System.Drawing.Image> adjRedoStack
        {
            get;
            set;
        }

        /// <summary>
        /// Width of the pen used for the line preview in BrailleDisplayPanel_DrawLineMouseMove.
        /// </summary>
        protected float pensize = 2f;

        protected System.Drawing.TextureBrush texture;

        /// <summary>
        /// Dash style of the line pen; the constructor sets it to Solid.
        /// </summary>
        protected System.Drawing.Drawing2D.DashStyle penStyle;

        /// <summary>
        /// Copied from the selected embosser's Name; Emboss compares it with three model names to
        /// decide whether to send a coordinate list instead of text.
        /// </summary>
        protected string embosserName;

        #region Window Properties
        protected System.Collections.Generic.List<string> prnPages = new System.Collections.Generic.List<string>();
        bool Click_Occured = true;
        /// <summary>
        /// Makes Grid_size_Changed swallow the first selection change of Grid_Size, so only later
        /// changes rebuild the grid.
        /// </summary>
        bool first_time_through = true;
        /// <summary>
        /// Multi-picture form whose lister and multiselected flag multiPictureForm_FormClosing reads
        /// to start a batch.
        /// </summary>
        public multipicdisplay.MultiPictureForm multiPictureForm = new multipicdisplay.MultiPictureForm();
        /// <summary>
        /// Files chosen for batch embossing; multiPictureForm_FormClosing fills it and Emboss walks
        /// it.
        /// </summary>
        List<FulleFileName> lister = new List<FulleFileName>();
        #endregion

        #region Declarations
        /// <summary>
        /// Capacity of each undo and redo stack.
        /// </summary>
        private const int MAX_STACK_DEPTH = 20;
        protected bool DemoVersion;
        protected bool fillActive;
        /// <summary>
        /// True while the shown image has the grid drawn in; RestoreBackup reads it to pick which
        /// snapshot to show.
        /// </summary>
        bool grid_is_on = false;

        protected bool clipboard_select;

        bool FillSelected = false;
        /// <summary>
        /// Holds only the transparent grid-line image that grid_on draws over the drawing.
        /// </summary>
        BrailleDisplay grid = new BrailleDisplay();
        /// <summary>
        /// Holds the drawing without the grid; grid_on copies from it and grid_off shows it
        /// directly.
        /// </summary>
        BrailleDisplay bdp = new BrailleDisplay();
        protected Nullable<System.Drawing.Point> CurveEndPoint = null;
        private List<String> prnList = new List<string>();
        bool outline = true;
        protected bool backed_up = false;
        System.Drawing.Point[] polypoints = new System.Drawing.Point[1024];
        short polypointcount = -1;
        private System.Drawing.Pen DrawingPen = new System.Drawing.Pen(System.Drawing.Brushes.Black, 2);

        #region Fills Window
        private System.Windows.Forms.Form FillsWindow = new System.Windows.Forms.Form();
        private System.Windows.Forms.Button pbWave = new System.Windows.Forms.Button();
        private System.Windows.Forms.Button pbHWave = new System.Windows.Forms.Button();
        private System.Windows.Forms.Button pbldd = new System.Windows.Forms.Button();
        private System.Windows.Forms.Button pbrdd = new System.Windows.Forms.Button();
        private System.Windows.Forms.Button pbSC = new System.Windows.Forms.Button();
        private System.Windows.Forms.Button pbMC = new System.Windows.Forms.Button();
        private System.Windows.Forms.Button pbBC = new System.Windows.Forms.Button();
        private System.Windows.Forms.Button pbCW = new System.Windows.Forms.Button();
        private System.Windows.Forms.Button pbVCW = new System.Windows.Forms.Button();
        private System.Windows.Forms.Button buttonClose = new System.Windows.Forms.Button();
        private static bool FillsWindow_Configured = false;
        private static bool FillsWindow_Open = false;
        #endregion

        private labels GetLabel = new labels();
        private Custom_Fill customForm = new Custom_Fill();

        private string lasttoolchecked;
        private System.Drawing.Bitmap CorrectCopyImage;
        private string sixkey;
        private resizeForm f_resize;
        private System.Drawing.Bitmap SelectImage;
        private System.Drawing.Bitmap adjSelectImage;
        private bool cutoperation;
        private bool filechanged;
        private System.Windows.Point tempEmbossableArea;
        private float tempZoom;
        private bool newactive;
        private PenStyles pstyle;
        private bool closedclick;
        #endregion

        /// <summary>
        /// Stores the page settings, builds the page bitmap, creates the stacks and controls, then
        /// shows the page with the grid image ready and the pen set to solid.
        /// </summary>
        public BrailleEditDisplay(System.Windows.Media.Imaging.WriteableBitmap a_source_image, System.Windows.Point a_embossable_dimensions, System.Windows.Point a_margins, double a_dpi_setting, System.Windows.Point a_form_size, bool a_high_definition_mode, DalleRix.Embosser a_selected_embosser, DalleRix.InstalledUnit a_selected_unit)
        {
            embosserName = a_selected_embosser.Name;
            this.EmbossableArea = a_embossable_dimensions;
            this.Margins = a_margins;
            int dpi_int_part = (int)a_dpi_setting;
            // Tenths above 20: 20.1 gives 1, and any value below 20 gives a negative number; only
            // the check at the end of the constructor reads it.
            int dpi_fract_part = (int)((a_dpi_setting - 20d )*10d);
            this.DPISetting = a_dpi_setting;
            this.HighDefinitionGraphicsMode = a_high_definition_mode;
            this.FormSize = a_form_size;
            this.SelectedEmbosser = a_selected_embosser;
            this.SelectedUnit = a_selected_unit;

            // CreateSource reads EmbossableArea, Margins and DPISetting, so those must be assigned
            // above before this call.
            this.SourceImage = CreateSource(a_source_image);

            // Data-binding errors, and only errors, are written to the console.
            System.Diagnostics.PresentationTraceSources.DataBindingSource.Listeners.Add(new System.Diagnostics.ConsoleTraceListener());
            System.Diagnostics.PresentationTraceSources.DataBindingSource.Switch.Level = System.Diagnostics.SourceLevels.Error;


            this.UndoStack = new CyreRia.BoundedStack<System.Drawing.Image>(MAX_STACK_DEPTH);
            this.RedoStack = new CyreRia.BoundedStack<System.Drawing.Image>(MAX_STACK_DEPTH);
            this.adjUndoStack = new CyreRia.BoundedStack<System.Drawing.Image>(MAX_STACK_DEPTH);
            this.adjRedoStack = new CyreRia.BoundedStack<System.Drawing.Image>(MAX_STACK_DEPTH);
            this.fillUndoStack = new CyreRia.BoundedStack<System.Drawing.Image>(MAX_STACK_DEPTH);

            // The named controls used below, such as BrailleDisplayPanel and Grid_Size, exist only
            // after this call.
            this.InitializeComponent();

            // The window takes half the primary screen width and opens at the top of its right
            // half.
            this.Width = System.Windows.SystemParameters.PrimaryScreenWidth / 2;
            this.Top = 0;  //  For default location
            this.Left = this.Width;  //  For default location
            // Fills BrailleDisplayPanel and bdp from SourceImage, so the steps below work on the
            // page.
            this.UpdateInterface();

            // Sizes the overlay from SourceImage and reads the current Grid_Size item, so it must
            // follow InitializeComponent and CreateSource.
            create_grid();

            Widthone.IsChecked = true;
            Textentry.IsChecked = true;

            // Focusing the panel when the mouse enters lets its wheel events reach the zoom
            // handler without a click.
            BrailleDisplayPanel.MouseEnter += this.BrailleDisplayPanel_MouseEnter;
            BrailleDisplayPanel.MouseWheel += this.BrailleDisplayPanel_MouseWheel;

            penStyle = System.Drawing.Drawing2D.DashStyle.Solid;
            this.PushUndo();
            // When the DPI setting has integer part 20 and tenths 1 or 2, the window calls
            // Open_Click at once with the string sender "prnFiles".
            if (dpi_int_part == 20)
            {
                if (dpi_fract_part == 1 || dpi_fract_part == 2)
                {
                    object sender = "prnFiles";
                    this.Open_Click(sender, new System.Windows.RoutedEventArgs());
                }
            }
        }



        /// <summary>
        /// Only when multiPictureForm.multiselected is set does this collect the checked entries
        /// into lister, clear the flag, cancel the close so the form is hidden instead, and run the
        /// batch; in every case multiPictureForm.lister is cleared afterwards.
        /// </summary>
        private void multiPictureForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            lister.Clear();
            FulleFileName fFileName = new FulleFileName();
            if (multiPictureForm.multiselected == true)
            {
                foreach (multipicdisplay.MultiPictureForm.FulleFileName set in multiPictureForm.lister)
                {
                    if (set.checkedbox == true)
                    {
                        fFileName.directory = set.directory;
                        fFileName.filename = set.filename;
                        fFileName.extension = set.extension;
                        fFileName.checkedbox = set.checkedbox;
                        fFileName.copies = set.copies;
                        fFileName.formsize = set.formsize;
                        fFileName.dpi = set.dpi;
                        fFileName.highdef = set.highdef;
                        fFileName.dots = set.dots;
                        lister.Add(fFileName);
                    }
                }
                multiPictureForm.multiselected = false;
                // Cancelling the close keeps the form object alive so it can be shown again.
                e.Cancel = true;
                multiPictureForm.Hide();
                // Runs while lister holds the checked files; the print dialog it opens is modal,
                // so this handler waits for the whole batch.
                Emboss();
            }
            if (multiPictureForm.Visible == true)
            {
                multiPictureForm.Hide();
            }
            multiPictureForm.lister.Clear();
            lister.Reverse();
        }

        /// <summary>
        /// For each listed file: read the text, split off the dot data after [DOTS], apply the
        /// settings line, right-align every line, add a form feed for a short page, append
        /// character 26 and prefix control codes; for three models the text is replaced by a
        /// coordinate list instead.
        /// </summary>
        private void Emboss()
        {
            System.Windows.Forms.DialogResult DR;
            // A copy of the UI culture with '.' as decimal separator, so "2.5" in a settings line
            // parses as 2.5 even where the culture uses ','.
            System.Globalization.CultureInfo MyCulture = new System.Globalization.CultureInfo(System.Threading.Thread.CurrentThread.CurrentUICulture.Name);
            MyCulture.NumberFormat.NumberDecimalSeparator = ".";
            System.Windows.Forms.PrintDialog printDialog = new System.Windows.Forms.PrintDialog();
            DR = printDialog.ShowDialog();
            // Cancel ends the batch before any file is read.
            if (DR == System.Windows.Forms.DialogResult.Cancel)
                return;
            if (DR == System.Windows.Forms.DialogResult.OK)
            {
                foreach (var MyFile in lister)
                {
                    string content = string.Empty;
                    string fileText = string.Empty;
                    string dotData = string.Empty;
                    const string myTag = "[DOTS]";
                    // The path is directory, name and extension joined with nothing in between, so
                    // the directory must end with a separator and the extension must carry its
                    // dot.
                    System.IO.StreamReader myReader = new System.IO.StreamReader(MyFile.directory + MyFile.filename + MyFile.extension);
                    content = EvvoLor.Cryptography.DecryptString(myReader.ReadToEnd());
                    // Text after the tag becomes dotData and text before it stays in content:
                    // "abc[DOTS]xyz" gives myLocation 3, then 9, dotData "xyz" and content "abc".
                    int myLocation = content.IndexOf(myTag);
                    if (myLocation != -1)
                    {
                        myLocation += myTag.Length;
                        dotData = content.Substring(myLocation);
                        content = content.Remove(myLocation - myTag.Length);
                    }
                    myReader.Close();
                    string[] ParseSettingsArray = content.Split('\n');
                    // Defaults are reset for every file, so settings from one file never carry
                    // over to the next when a settings line is absent or short.
                    DPISetting = 25d;
                    FormSize = new System.Windows.Point(11.5d, 11);
                    HighDefinitionGraphicsMode = true;
                    dotintensity = 2.0M;
                    // The settings line is comma-separated: field 1 is the DPI, fields 2 and 3 the
                    // form size, field 4 the high-definition flag and field 5 the dot intensity,
                    // each read only if the line has that many fields.
                    if (ParseSettingsArray[0].Contains("settings"))
                    {
                        string[] SettingsArray = ParseSettingsArray[0].Split(',');
                        if (SettingsArray.Count() >= 2)
                            DPISetting = System.Convert.ToDouble(SettingsArray[1], MyCulture);
                        if (SettingsArray.Count() >= 4)
                            FormSize = System.Windows.Point.Parse(SettingsArray[2] + "," + SettingsArray[3]);
                        if (SettingsArray.Count() >= 5)
                            HighDefinitionGraphicsMode = System.Convert.ToBoolean(SettingsArray[4]);
                        if (SettingsArray.Count() >= 6)
                            dotintensity = System.Convert.ToDecimal(SettingsArray[5], MyCulture);

                        // Splitting on '\n' leaves any '\r' on each line, so a CRLF line "ab\r" is
                        // rejoined as "ab\r\n", which the split on "\r\n" below separates again;
                        // empty lines are dropped here.
                        for (int b = 1; b < ParseSettingsArray.Count(); b++)
                        {
                            if (ParseSettingsArray[b] != string.Empty)
                                fileText = fileText + ParseSettingsArray[b] + '\n';
                        }
                    }
                    else
                        fileText = content;
                    Encoding ascii = Encoding.ASCII;
                    // GetEncoding(0) is the system ANSI code page; decoding the bytes as ASCII
                    // turns every byte above 127 into '?'.
                    fileText = ascii.GetString(Encoding.Convert(Encoding.GetEncoding(0), Encoding.GetEncoding(0), Encoding.GetEncoding(0).GetBytes(fileText)));
                    string[] fileLines = fileText.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                    fileText = string.Empty;
                    int width = 0;
                    for (int l = 0; l < fileLines.Length; l++)
                    {
                        // Line width in characters for each DPI integer part; any other value
                        // leaves width at 0, so lines are not padded.
                        switch ((int)DPISetting)
                        {
                            case 100:
                                width = 540;
                                break;
                            case 50:
                                width = 270;
                                break;
                            case 25:
                                width = 135;
                                break;
                            case 20:
                                width = 108;
                                break;
                            case 17:
                                width = 90;
                                break;
                        }
                        // Shorter lines are padded with leading spaces so they end at the right
                        // edge: at DPI 25 a 100-character line gets 35 spaces.
                        if (fileLines[l].Length < width)
                        {
                            string spaces = new string(' ', width - fileLines[l].Length);
                            fileLines[l] = spaces + fileLines[l];
                        }
                        fileText += fileLines[l] + '\r' + '\n';
                    }
                    // A form feed (character 12) is added when the file has fewer lines than the
                    // page holds, which is FormSize.X divided by the line pitch: 11.5 / 0.12 gives
                    // 95 lines, so a 90-line file gets one.
                    if (DPISetting == 25d)
                    {
                        if (fileLines.Count() < (int)(FormSize.X / 0.12))
                            fileText += Convert.ToChar(12).ToString();
                    }
                    if (DPISetting == 20d)
                    {
                        if (fileLines.Count() < (int)(FormSize.X / 0.15))
                            fileText += Convert.ToChar(12).ToString();
                    }
                    if (DPISetting <= 17d) //16.66 is not equal to 17, so compare with <=
                    {
                        if (fileLines.Count() < (int)(FormSize.X / 0.18))
                            fileText += Convert.ToChar(12).ToString();
                    }

                    string DotsConfig = string.Empty;

                    // ESC is character 27 and NL character 10; EOT holds character 26, which is
                    // also appended to the end of the text.
                    char ESC = Convert.ToChar(27);
                    char NL = Convert.ToChar(10);
                    char EOT = Convert.ToChar(26);
                    fileText += EOT.ToString();
                    // In high-definition mode, DPI 20, 25, 50 and 100 get a long prefix that
                    // differs only in the digit after "Fgg" and carries the dot intensity; any
                    // other DPI, and non-high-definition mode, get the short prefix.
                    if (HighDefinitionGraphicsMode)
                    {
                        switch ((int)DPISetting)
                        {
                            case 20:
                                // Form height goes in as one character, 64 plus the integer
                                // height, so a height of 11 sends 'K'; dot intensity is written
                                // with '.' as decimal separator.
                                DotsConfig = ESC.ToString() + "K@" + ESC.ToString() + "T" + Convert.ToChar(64 + (int)FormSize.Y).ToString(MyCulture) + ESC.ToString()
                                    + "W@" + ESC.ToString() + "Fgg2" + ESC.ToString() + "F1" + dotintensity.ToString(MyCulture) + NL.ToString() + NL.ToString() + EOT.ToString();
                                break;
                            case 25:
                                DotsConfig = ESC.ToString() + "K@" + ESC.ToString() + "T" + Convert.ToChar(64 + (int)FormSize.Y).ToString(MyCulture) + ESC.ToString()
                                    + "W@" + ESC.ToString() + "Fgg3" + ESC.ToString() + "F1" + dotintensity.ToString(MyCulture) + NL.ToString() + NL.ToString() + EOT.ToString();
                                break;
                            case 50:
                                DotsConfig = ESC.ToString() + "K@" + ESC.ToString() + "T" + Convert.ToChar(64 + (int)FormSize.Y).ToString(MyCulture) + ESC.ToString()
                                    + "W@" + ESC.ToString() + "Fgg5" + ESC.ToString() + "F1" + dotintensity.ToString(MyCulture) + NL.ToString() + NL.ToString() + EOT.ToString();
                                break;
                            case 100:
                                DotsConfig = ESC.ToString() + "K@" + ESC.ToString() + "T" + Convert.ToChar(64 + (int)FormSize.Y).ToString(MyCulture) + ESC.ToString()
                                    + "W@" + ESC.ToString() + "Fgg6" + ESC.ToString() + "F1" + dotintensity.ToString(MyCulture) + NL.ToString() + NL.ToString() + EOT.ToString();
                                break;
                            default:
                                DotsConfig = ESC.ToString() + 'T' + Convert.ToChar(64 + (int)FormSize.Y).ToString() + ESC.ToString() + "Ftg1" + EOT.ToString();
                                break;
                        }
                    }
                    else
                        DotsConfig = ESC.ToString() + 'T' + Convert.ToChar(64 + (int)FormSize.Y).ToString() + ESC.ToString() + "Ftg1" + EOT.ToString();
                    // The chosen control prefix is placed in front of the page text.
                    fileText = DotsConfig + fileText;
                    // For these three embosser names the page text is discarded and replaced by a
                    // header plus a list of dot positions.
                    if (embosserName == "ETC Romeo 60" || embosserName == "ETC Juliet 120" || embosserName == "APH PageBlaster")
                    {
                        bool[,] raisedDots = null;
                        if (!string.IsNullOrEmpty(dotData))
                        {
                            // The dot data is Base64; when it is absent or not the expected array,
                            // raisedDots stays null before it is passed on.
                            raisedDots = ReadRaisedDots(System.Convert.FromBase64String(dotData));
                        }
                        System.Collections.Generic.List<System.Windows.Point> lineSet = GetNumberPosList(raisedDots);
                        string numbers = string.Empty;
                        System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo(System.Threading.Thread.CurrentThread.CurrentUICulture.Name);
                        culture.NumberFormat.NumberDecimalDigits = 2;
                        culture.NumberFormat.NumberDecimalSeparator = ".";
                        // Each position becomes "X:Y" with two decimals and '.', one per line, and
                        // the list ends with ';': (1.234, 5) gives "1.23:5.00".
                        lineSet.ForEach(x => numbers += String.Format(culture, "{0:0.00}:{1:0.00}", Math.Round(x.X, 2), Math.Round(x.Y, 2)) + Environment.NewLine);
                        numbers += ";";
                        string MouseSpeed = "CH35"; // Mouse speed setting.
                        // Any form width other than exactly 8.5 switches the code from CH35 to
                        // CH45.
                        if (FormSize.X != 8.5)
                            MouseSpeed = "CH45";
                        // Width and height are the form size times 25 with two decimals: a form of
                        // 8.5 by 11 gives WX212.50 and HY275.00.
                        DotsConfig = ESC.ToString() + "DDP2,LS50,TM0,BI2," + MouseSpeed + ",LP27;" + ESC.ToString() + String.Format(culture, "FOR00.00:00.00,WX{0:0.00},HY{1:0.00};", Math.Round(FormSize.X * 25d, 2),
                            Math.Round(FormSize.Y * 25d, 2));
                        fileText = DotsConfig + numbers;
                    }
                    // Copy count and print-job name come from the file entry.
                    printDialog.PrinterSettings.Copies = (short)MyFile.copies;
                    printDialog.PrinterSettings.PrintFileName = MyFile.filename;
                    // When the chosen printer has this one name, Emboss returns at once, so this
                    // file and every remaining file are not sent.
                    if (printDialog.PrinterSettings.PrinterName == "Index Basic-D V4")
                        return;
                    // The text is sent once per copy in this loop.
                    for (int c = 0; c < printDialog.PrinterSettings.Copies; c++)
                        DalleRix.PrintHandler.SendStringToPrinter(printDialog.PrinterSettings.PrinterName, fileText, MyFile.filename);
                }
            }
        }


        /// <summary>
        /// Reads a two-dimensional boolean array stored in the binary serialization format.
        /// Returns null when the data holds anything other than such an array.
        /// </summary>
        private static bool[,] ReadRaisedDots(byte[] data)
        {
            // A short or truncated buffer makes a BinaryReader read throw EndOfStreamException
            // instead of returning null.
            using (System.IO.BinaryReader reader = new System.IO.BinaryReader(new System.IO.MemoryStream(data)))
            {
                // Stream header: record type, root id, header id, major and minor version.
                if (reader.ReadByte() != 0)
                    return null;
                // Root id and header id are read past without checking.
                reader.ReadInt32();
                reader.ReadInt32();
                // Header major version must be 1 and minor version 0.
                if (reader.ReadInt32() != 1 || reader.ReadInt32() != 0)
                    return null;
                // Rectangular array record of rank 2 with primitive boolean elements.
                if (reader.ReadByte() != 7)
                    return null;
                // The array's object id is read past without checking.
                reader.ReadInt32();
                // The array kind byte must be 2 and the rank must be 2.
                if (reader.ReadByte() != 2 || reader.ReadInt32() != 2)
                    return null;
                int rows = reader.ReadInt32();
                int cols = reader.ReadInt32();
                if (reader.ReadByte() != 0 || reader.ReadByte() != 1)
                    return null;
                // Negative sizes are rejected, and so are sizes whose cell count exceeds the byte
                // count, since each cell takes one byte: with 40 bytes of data, 10 rows by 5
                // columns (50 cells) returns null.
                if (rows < 0 || cols < 0 || (long)rows * cols > data.Length)
                    return null;
                bool[,] dots = new bool[rows, cols];
                // Cells are filled row by row, one byte each, and any nonzero byte reads as true.
                for (int r = 0; r < rows; r++)
                {
                    for (int c = 0; c < cols; c++)
                        dots[r, c] = reader.ReadBoolean();
                }
                return dots;
            }
        }

        private void BrailleDisplayPanel_MouseEnter(object sender, System.EventArgs e)
        {
            BrailleDisplayPanel.Focus();
        }

        /// <summary>
        /// Wheel up zooms in and wheel down zooms out, in steps of 0.5 above 2.5 and 0.1 below; the
        /// limits of 20 and 1 are checked before each step. Zooming in at exactly 2.5 gives 3.0,
        /// while zooming out at 2.5 gives 2.4, so each direction retraces the other's steps.
        /// </summary>
        private void BrailleDisplayPanel_MouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Delta > 0 && BrailleDisplayPanel.Zoom < 20)
            {
                if (BrailleDisplayPanel.Zoom >= 2.5)
                {
                    BrailleDisplayPanel.Zoom += 0.5f;
                }
                else
                {
                    BrailleDisplayPanel.Zoom += 0.1f;
                }
            }
            if (e.Delta < 0 && BrailleDisplayPanel.Zoom > 1)
            {
                if (BrailleDisplayPanel.Zoom > 2.5)
                {
                    BrailleDisplayPanel.Zoom -= 0.5f;
                }
                else
                {
                    BrailleDisplayPanel.Zoom -= 0.1f;
                }
            }
        }


        /// <summary>
        /// Stretches the image to 1.1666666 times its width at the same height, so 600 pixels
        /// become 699, and sets a resolution of 96 by 82. It then runs the BlackAndWhite per-pixel
        /// filter over the result.
        /// </summary>
        public System.Drawing.Bitmap CreateAdjustedImage(System.Drawing.Bitmap a_source)
        {
            System.Drawing.Bitmap new_bitmap = new System.Drawing.Bitmap((int)(a_source.Width * 1.1666666f), a_source.Height);
            new_bitmap.SetResolution(96f, 82f);

            System.Drawing.Graphics g = Graphics.FromImage(new_bitmap);

            //Draw the cloned bitmap
            g.DrawImage(a_source, new System.Drawing.Rectangle(0, 0, new_bitmap.Width, new_bitmap.Height));
            g.Dispose();

            //Make the drawing black and white.
            new_bitmap.SetData(JalvaVik.Filters.PerPixel.PerPixelFilter.RunFilterAsync(new_bitmap.GetData(), JalvaVik.Filters.PerPixel.PerPixelFilters.BlackAndWhite, null));

            return new_bitmap;
        }

        /// <summary>
        /// Builds the page: a LightGray bitmap sized at EmbossableArea times 2. Only opaque
        /// pure-black source pixels stay Black; every other pixel, including semi-transparent
        /// black, becomes LightGray. The pixels are copied shifted by the margin offset, and an
        /// offset that pushes them past the page bounds throws IndexOutOfRangeException.
        /// </summary>
        public System.Drawing.Bitmap CreateSource(System.Windows.Media.Imaging.WriteableBitmap a_braille_graphic)
        {
            System.Drawing.Bitmap new_bitmap = new System.Drawing.Bitmap((int)(EmbossableArea.X * 2), (int)(EmbossableArea.Y * 2));
            System.Drawing.Bitmap source = new System.Drawing.Bitmap(a_braille_graphic.PixelWidth, a_braille_graphic.PixelHeight);
            source.SetData(a_braille_graphic.GetData());
            System.Drawing.Graphics g = Graphics.FromImage(new_bitmap);
            g.Clear(System.Drawing.Color.LightGray);
            g.Dispose();

            System.Drawing.Color[,] target_graphic = new_bitmap.GetData();
            System.Drawing.Color[,] source_graphic = source.GetData();

            for (int source_col = 0; source_col <= source_graphic.GetUpperBound(1); source_col++)
            {
                for (int source_row = 0; source_row <= source_graphic.GetUpperBound(0); source_row++)
                {
                    if (source_graphic[source_row, source_col].A == 255 && source_graphic[source_row, source_col].B == 0 && source_graphic[source_row, source_col].G == 0 && source_graphic[source_row, source_col].R == 0)
                    {
                        source_graphic[source_row, source_col] = System.Drawing.Color.Black;
                    }
                    else
                    {
                        source_graphic[source_row, source_col] = System.Drawing.Color.LightGray;
                    }
                    // The first index is shifted by DPI times Margins.X times 2 and the second by
                    // DPI times Margins.Y times 2, with DPI 17 counted as 16.66: at DPI 25 with
                    // margins (0.5, 0.25) that gives 25 and 12.
                    target_graphic[source_row + (int)((DPISetting == 17d ? 16.66 : DPISetting) * Margins.X * 2), source_col + (int)((DPISetting == 17d ? 16.66 : DPISetting) * Margins.Y * 2)] = source_graphic[source_row, source_col];
                }
            }
            new_bitmap.SetData(target_graphic);
            return new_bitmap;
        }

        #region Methods


        /// <summary>
        /// The panel gets a new copy of SourceImage, so drawing on it leaves SourceImage unchanged;
        /// bdp is then pointed at that same bitmap object until grid_on or RestoreBackup replaces
        /// one of them.
        /// </summary>
        public void UpdateInterface()
        {
            if (this.SourceImage != null)
            {
                BrailleDisplayPanel.Image = new System.Drawing.Bitmap(this.SourceImage);
                BrailleDisplayPanel.BrailleImage();
                bdp.Image = BrailleDisplayPanel.Image;
            }
        }


        public System.Drawing.Image ReturnBrailleImage()
        {
            return BrailleDisplayPanel.Image;
        }

        #region Preserve / Restore Backup Methods

        /// <summary>
        /// Snapshots both views before a drag: SourceImage becomes a clone of the grid-free
        /// bdp.Image, and backimage a clone of the shown image, with the old backimage disposed
        /// first.
        /// </summary>
        protected void PreserveBackup()
        {
            SourceImage = (System.Drawing.Bitmap)(bdp.Image.Clone());

            if (backimage != null)
                backimage.Dispose();
            backimage = (System.Drawing.Bitmap)(BrailleDisplayPanel.Image.Clone());
        }

        /// <summary>
        /// Disposes the current images and replaces them with fresh clones, so each preview frame
        /// starts from the snapshot; the shown image comes from backimage while the grid is on, and
        /// bdp always from SourceImage.
        /// </summary>
        protected void RestoreBackup()
        {
            if (BrailleDisplayPanel.Image != null)
                BrailleDisplayPanel.Image.Dispose();
            if (grid_is_on)
                BrailleDisplayPanel.Image = (System.Drawing.Bitmap)backimage.Clone();
            else
                BrailleDisplayPanel.Image = (System.Drawing.Bitmap)(SourceImage.Clone());

            if (bdp.Image != null)
                bdp.Image.Dispose();
            bdp.Image = (System.Drawing.Bitmap)SourceImage.Clone();
        }
        #endregion


        /// <summary>
        /// Creates the image for the grid overlay
        /// </summary>
        private void create_grid()
        {
            // Draws 200 horizontal and 200 vertical translucent green lines on a transparent
            // bitmap the size of SourceImage. The spacing is the Grid_Size item's text with its
            // trailing '%' removed, doubled when even: "10%" gives 20 pixels and "5%" gives 5.
            System.Drawing.Image new_bitmap = new System.Drawing.Bitmap(SourceImage.Width, SourceImage.Height);
            grid.Image = (System.Drawing.Bitmap)(new_bitmap.Clone());
            System.Drawing.Graphics g = Graphics.FromImage(grid.Image);
            g.Clear(System.Drawing.Color.Transparent);
            int num_times = 200;
            int grid_offset = int.Parse(((ComboBoxItem)Grid_Size.SelectedValue).Content.ToString().TrimEnd('%'));

            if (grid_offset % 2 == 0)
                grid_offset = grid_offset * 2;
            System.Drawing.Pen pen = new System.Drawing.Pen(new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(63, 0, 63, 0)), 1.5F);
            for (int z = 0; z < num_times; z++)
            {
                g.DrawLine(pen, 0, z * grid_offset, num_times * grid_offset, z * grid_offset);
            }
            for (int z2 = 0; z2 < num_times; z2++)
            {
                g.DrawLine(pen, z2 * grid_offset, 0, z2 * grid_offset, num_times * grid_offset);
            }
            g.Dispose();
            grid.Invalidate();
        }

        private void Grid_size_Changed(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (first_time_through)
            {
                e.Handled = true;
                first_time_through = false;
                return;
            }
            // Rebuilds the grid at the new size and shows it, so a size change turns the grid on
            // even if it was off, and ticks GridOnOff.
            grid_off();
            create_grid();
            grid_on();
            grid_is_on = true;
            GridOnOff.IsChecked = true;
        }


        /// <summary>
        /// Turns on the grid overlay
        /// </summary>
        private void grid_on()
        {
            // Draws the grid onto a copy of bdp.Image, so the grid never enters the grid-free
            // drawing.
            System.Drawing.Bitmap temp = new System.Drawing.Bitmap(bdp.Image);
            BrailleDisplayPanel.Image = temp;
            System.Drawing.Graphics g = Graphics.FromImage(BrailleDisplayPanel.Image);
            g.DrawImageUnscaled(grid.Image, 0, 0);
            g.Dispose();
            BrailleDisplayPanel.BrailleImage();
        }


        /// <summary>
        /// Turns off the grid overlay
        /// </summary>
        private void grid_off()
        {
            // Shows the bdp.Image object itself, so the panel and bdp share one bitmap until the
            // next grid_on or RestoreBackup.
            BrailleDisplayPanel.Image = bdp.Image;
            BrailleDisplayPanel.BrailleImage();
        }

        /// <summary>
        /// Event handler for Grid keyboard shortcut 
        /// </summary>
        public void GridKey(System.Object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            Grid_Click(sender, e);
        }
       /// <summary>
       /// Sets the grid to on or off depending on it's current setting.
       /// </summary>
       /// <param name="sender"></param>
       /// <param name="e"></param>
        protected void Grid_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Flips the state and keeps the GridOnOff check mark in step with it.
            grid_is_on = !grid_is_on;
            if (grid_is_on)
            {
                grid_on();
                GridOnOff.IsChecked = true;
            }
            else
            {
                grid_off();
                GridOnOff.IsChecked = false;
            }
        }        


        /// <summary>
        /// Draw a line on place two points of a line.
        /// </summary>
        protected void DrawLine()
        {
            // Arms the line tool: a left press starts the drag, moves then draw previews, and the
            // ImageMouseUp handler subscribed on press takes over at release.
            BrailleDisplayPanel.ImageMouseDown += BrailleDisplayPanel_DrawLineMouseDown;

        }
       /// <summary>
       /// First mouse action that a line is drawn, backup is preserved for later undo calls
       /// </summary>
       /// <param name="sender"></param>
       /// <param name="e"></param>
        protected void BrailleDisplayPanel_DrawLineMouseDown(System.Object sender, System.Windows.Forms.MouseEventArgs e)
        {
            //basically it makes sure that the left mouse down is used, if you use drag on a right click, it will not work
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                // The snapshot is taken before the first preview, so every move can restore to the
                // state from before the line.
                this.PreserveBackup();
                this.OriginPoint = new System.Drawing.Point(e.X, e.Y);
                // Unsubscribing here keeps further presses from restarting the line until DrawLine
                // is called again.
                BrailleDisplayPanel.ImageMouseDown -= BrailleDisplayPanel_DrawLineMouseDown;
                BrailleDisplayPanel.ImageMouseMove += BrailleDisplayPanel_DrawLineMouseMove;
                BrailleDisplayPanel.ImageMouseUp += BrailleDisplayPanel_DrawLineMouseUp;
            }
        }

        /// <summary>
        /// Mouse drag, it only draws what happens in live mode. The backup is restored on each move until the mouse up draws the actual line in the end
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void BrailleDisplayPanel_DrawLineMouseMove(System.Object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Restoring first erases the previous preview segment; without it every intermediate
            // segment of the drag would stay on the image.
            this.RestoreBackup();
            System.Drawing.Graphics TempGraphics = Graphics.FromImage(BrailleDisplayPanel.Image);

            System.Drawing.Pen x = new System.Drawing.Pen(System.Drawing.Color.Black, pensize);
            x.DashStyle = penStyle;
            TempGraphics.DrawLine(x, this.OriginPoint, new System.Drawing.Point(e.X, e.Y));
            TempGraphics.Dispose();

            //we also update the overlay image.
            System.Drawing.Graphics BdpGraphics = Graphics.FromImage(bdp.Image);
            // The same segment is drawn into bdp.Image, which was also restored from SourceImage,
            // so the grid-free drawing matches the shown one.
            BdpGraphics.DrawLine(x, this.OriginPoint, new System.Drawing.Point(e.X, e.Y));
            BdpGraphics.Dispose();
            x.Dispose();
            bdp.Invalidate();

            BrailleDisplayPanel.Invalidate();
        }
        #endregion
    }
}
