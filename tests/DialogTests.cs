/*
 * Drives the editor's WinForms dialogs headlessly: each form is shown, its controls are found by
 * name or button text, and their clicks are raised in code. The tests check the paper and
 * resolution choices that `resizeForm` writes to its static fields, the file list of
 * `MultiPictureForm`, the events raised by `Custom_Fill` and `PenStyles`, focus handling in
 * `labels`, and the fill pattern resources. `resizeForm` keeps its state in static members, so the
 * test sets them before building the form and reads the results from them.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using multipicdisplay;
using TelriNix;
using Xunit;

public class DialogTests
{
    /// <summary>
    /// `Single` throws unless exactly one button carries the text, so a missing or duplicated
    /// caption fails the test.
    /// </summary>
    static Button ButtonOf(Form form, string text)
    {
        return form.Controls.OfType<Button>().Single(b => b.Text == text);
    }

    [Fact]
    public void ResizeFormSetsTheEmbossableArea()
    {
        // These statics are set before the form is built because its initial selections in the two
        // combo boxes come from them.
        resizeForm.paperSize = new System.Windows.Point(11.5, 11);
        resizeForm.DPISetting = 20;
        // The paper sizes read the same where ',' is the decimal separator.
        var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
        // Under de-DE the resolution items still read "20.00" with a point, so the form formats
        // them independently of the current culture.
        System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            using (var form = new resizeForm("Phoenix (gold)"))
            {
                var paper = (ComboBox)form.Controls["paperSizes"];
                var resolution = (ComboBox)form.Controls["resolution"];
                Assert.Equal(new[] { "Recommended", "20.00", "25.00", "17.00", "12.50" }, resolution.Items.Cast<string>());
                Assert.NotNull(form.Icon);

                form.Show();
                Application.DoEvents();
                Assert.Equal("11.5 X 11.0", paper.SelectedItem);
                Assert.Equal("Recommended", resolution.SelectedItem);
                Assert.Equal(new System.Windows.Point(216, 216), resizeForm.EmbossableArea);

                // Changing either combo box updates `EmbossableArea`, `DPISetting` and `paperSize`
                // at once, while the form is still open.
                paper.SelectedItem = "8.5 X 11.0";
                resolution.SelectedItem = "12.50";
                Assert.Equal(new System.Windows.Point(96, 135), resizeForm.EmbossableArea);
                Assert.Equal(12.5, resizeForm.DPISetting);
                Assert.Equal(new System.Windows.Point(8.5, 11), resizeForm.paperSize);
            }
        }
        finally
        {
            // Restores the thread culture so that later tests on this thread parse numbers as
            // before.
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;
        }
    }

    [Fact]
    public void MultiPictureFormListsTheFilesToEmboss()
    {
        // These files are never created; `AddFiles` only has to split each path into its parts.
        string first = Path.Combine(Path.GetTempPath(), "page one.eet");
        string second = Path.Combine(Path.GetTempPath(), "two.eet");
        using (var form = new MultiPictureForm())
        {
            bool closedWithSelection = false;
            // Reads `multiselected` while the form is closing, which is the moment a caller would
            // see it.
            form.FormClosing += (sender, e) => closedWithSelection = form.multiselected;
            form.Show();
            form.AddFiles(new[] { first, second });

            // Joining directory, file name and extension gives back the full path, so the
            // directory keeps its trailing separator and the extension keeps its dot.
            Assert.Equal(new[] { first, second }, form.lister.Select(f => f.directory + f.filename + f.extension));
            Assert.Equal(".eet", form.lister[0].extension);

            // Emboss closes the form with `multiselected` set, and every listed file stays checked
            // with one copy.
            ButtonOf(form, "Emboss").PerformClick();
            Assert.True(closedWithSelection);
            Assert.False(form.Visible);
            Assert.All(form.lister, f => Assert.True(f.checkedbox && f.copies == 1));
        }
    }

    [Fact]
    public void CustomFillRaisesTheEditorsHandlers()
    {
        using (var form = new Custom_Fill())
        {
            var raised = new List<string>();
            form.newFill += (s, e) => raised.Add("new");
            form.saveDialog += (s, e) => raised.Add("save");
            form.name_Selected += (s, e) => raised.Add("select");
            form.customFill_Closing += (s, e) => raised.Add("closing");
            form.Show();

            ButtonOf(form, "New").PerformClick();
            ButtonOf(form, "Save").PerformClick();
            ButtonOf(form, "Select").PerformClick();
            // Close raises `customFill_Closing`, yet the form is only hidden, not disposed, so it
            // can be shown again.
            form.Close();

            Assert.Equal(new[] { "new", "save", "select", "closing" }, raised);
            Assert.False(form.Visible);
            Assert.False(form.IsDisposed);
        }
    }

    [Fact]
    public void PenStylesSendsTheChosenStyle()
    {
        using (var form = new PenStyles())
        {
            object style = null;
            bool closed = false;
            // `PenStyles` passes the chosen `DashStyle` as the sender of `sendStyle`, not in the
            // event arguments.
            form.sendStyle += (s, e) => style = s;
            form.closeStyles += (s, e) => closed = true;
            form.Show();

            ButtonOf(form, "Dash").PerformClick();
            Assert.Equal(DashStyle.Dash, (DashStyle)style);

            // `close_Penstyles` raises `closeStyles`, which lets the editor react to the panel
            // going away.
            form.close_Penstyles();
            Assert.True(closed);
        }
    }

    [Fact]
    public void SixKeyEntryKeepsTheFocus()
    {
        using (var form = new labels())
        {
            Control focused = null;
            // The focus checks run inside `Shown` because `ShowDialog` blocks until the form
            // closes. On the first showing, selecting `LabelBox` still leaves `SixKeyEntry`
            // active.
            form.DisableMouseClicks();
            form.Shown += (sender, e) =>
            {
                form.SixKeyEntry.Select();
                form.LabelBox.Select();
                Application.DoEvents();
                focused = form.ActiveControl;
                form.Close();
            };
            form.ShowDialog();
            Assert.Same(form.SixKeyEntry, focused);

            // Closed without OK, the dialog takes a typed label next time.
            form.Show();
            form.LabelBox.Select();
            Application.DoEvents();
            Assert.Same(form.LabelBox, form.ActiveControl);
            // There is no accept button, so Enter does not close the dialog; only the OK button
            // returns `DialogResult.OK`.
            Assert.Null(form.AcceptButton);
            Assert.Equal(DialogResult.OK, form.OK_Button.DialogResult);
        }
    }

    [Fact]
    public void FillPatternsLoadFromTheResources()
    {
        // Each of the nine fill patterns must load as a bitmap with a non-zero width.
        var patterns = new[] { TelriNix.Properties.Resources.waves, TelriNix.Properties.Resources.verticalwave, TelriNix.Properties.Resources.leftdown,
            TelriNix.Properties.Resources.rightdown, TelriNix.Properties.Resources.smallcircle, TelriNix.Properties.Resources.biggercircle,
            TelriNix.Properties.Resources.bigcircle, TelriNix.Properties.Resources.curvewave, TelriNix.Properties.Resources.vertcurvewave };

        Assert.All(patterns, p => Assert.True(p.Width > 0));
    }
}
