/*
 * Declares four edge placements for a frame view and a contract for displays redrawn from a
 * two-dimensional grid of colours.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;


using System.Windows.Forms.Integration;
using System.Windows.Forms;
using multipicdisplay;

namespace TelriNix
{
    public enum FrameViewOrientation
    {
        TOP,
        BOTTOM,
        LEFT,
        RIGHT,
    }

    public interface RefreshableDisplay
    {
        void Update(System.Drawing.Color[,] a_color_data);
    }
}
