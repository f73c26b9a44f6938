/*
 * Holds editor-wide settings as static fields shared by every instance of this window, plus a
 * private struct that bundles a file's path parts with its print options.
 */
using System.Windows;
using System.Drawing;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using JalvaVik;
using DalleRix;
using CyreRia;

namespace TelriNix
{
	public partial class BrailleEditDisplay : Window
	{
		protected static double DPI_SCALING_FACTOR = 1.0;
		protected static bool GRID_LINES_ON = true;
		protected static decimal dotintensity = 2.0M;
		/// <summary>
		/// Fully qualified because System.Windows also defines Point; null means no centre is set,
		/// which is distinct from a centre at (0,0).
		/// </summary>
		protected static System.Drawing.Point? CircleCenter = null;
		private static bool SixKeyEntrySelected = false;

		/// <summary>
		/// This is a struct, so assigning it copies every field.
		/// </summary>
		private struct FulleFileName
		{
			public string directory;
			public string filename;
			public string extension;
			public bool checkedbox;
			public int copies;
			public System.Windows.Point formsize;
			public double dpi;
			public bool highdef;
			public decimal dots;
		};
	}
}
