/*
 * Help texts of the braille edit window: how to edit, and the keyboard shortcuts that
 * BrailleEditDisplay.xaml binds.
 */
using System.Windows.Forms;

namespace FirebirdHelpProvider
{
    /// <summary>
    /// Static and holds no state; each call builds its text and shows a new box.
    /// </summary>
    public static class HelpProvider
    {
        /// <summary>
        /// Shows the drawing and editing guide in a modal box and returns only once the user closes
        /// it.
        /// </summary>
        public static void Show_Edit_Help()
        {
            // The text is one string joined with +, where blank lines (two \n) split tool use,
            // clipboard steps and file steps; a new tool only appears here if its line is added by
            // hand.
            MessageBox.Show(
                "Choose a tool from the toolbar or the Tools menu, then draw on the page with the left mouse button.\n\n" +
                "Line, circle, rectangle and ellipse: press, drag and release.\n" +
                "Polygon: press at the first corner, release at each further corner, and release the right button to close it.\n" +
                "Curve: click the start, the end, then the point the curve bends through.\n" +
                "Dot: click to raise or lower one dot.\n" +
                "Erase: drag a rectangle, or draw a polygon as above, to clear the paper inside it.\n" +
                "Label: type the text (or chord it with f d s j k l in six-key entry), press OK, then drag it into place.\n" +
                "Fills: pick a pattern to fill the closed shapes you draw; a custom fill is drawn on a small page and saved.\n\n" +
                "Cut and Copy: drag a rectangle; Paste: drag the copy into place.\n" +
                "Save writes an encrypted .eet file; Emboss sends the page to the embosser.",
                "Braille Edit Display Help");
        }

        /// <summary>
        /// Shows the shortcut table in a modal box, in the same way as Show_Edit_Help.
        /// </summary>
        public static void Show_Shortcuts_Help()
        {
            // Each line pairs two shortcuts split by tabs, with one or two tabs picked by the
            // length of the first entry to line the second column up; this is display text only
            // and binds no key, so a shortcut changed elsewhere needs its line changed here too.
            MessageBox.Show(
                "Ctrl+N  New page\t\tCtrl+Shift+N  New page size\n" +
                "Ctrl+O  Open\t\tCtrl+S  Save\n" +
                "Ctrl+P  Emboss\t\tCtrl+Q  Exit\n" +
                "Ctrl+Z  Undo\t\tCtrl+R  Redo\n" +
                "Ctrl+X  Cut\t\tCtrl+C  Copy\n" +
                "Ctrl+V  Paste\t\tCtrl+Shift+C  Copy to clipboard\n" +
                "Ctrl+Shift+V  Paste from clipboard\tCtrl+D  Dot intensity\n" +
                "Ctrl+Plus  Zoom in\t\tCtrl+Minus  Zoom out\n" +
                "Ctrl+0  Reset zoom\t\tCtrl+G  Grid on/off\n" +
                "Ctrl+Shift+L  Line\t\tCtrl+Shift+O  Circle\n" +
                "Ctrl+Shift+R  Rectangle\tCtrl+Shift+E  Ellipse\n" +
                "Ctrl+Shift+P  Polygon\t\tCtrl+Shift+U  Curve\n" +
                "Ctrl+Shift+D  Dot\t\tCtrl+Shift+X  Rectangle erase\n" +
                "Ctrl+Shift+Y  Polygon erase\tCtrl+L  Add label\n" +
                "Ctrl+T  Text entry\t\tCtrl+K  Six-key entry\n" +
                "Ctrl+W  Pen widths\t\tCtrl+1 to Ctrl+4  Pen width 1 to 4\n" +
                "Ctrl+Shift+B  Outline\t\tCtrl+F  Fills window\n" +
                "Ctrl+Shift+F  Custom fill\n" +
                "Ctrl+Alt+1  Horizontal wave\tCtrl+Alt+2  Vertical wave\n" +
                "Ctrl+Alt+3  Left-down diagonal\tCtrl+Alt+4  Right-down diagonal\n" +
                "Ctrl+Alt+5  Small circles\tCtrl+Alt+6  Medium circles\n" +
                "Ctrl+Alt+7  Big circles\t\tCtrl+Alt+8  Curve wave\n" +
                "Ctrl+Alt+9  Vertical curve wave",
                "Keyboard Shortcuts");
        }
    }
}
