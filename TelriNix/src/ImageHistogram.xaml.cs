/*
 * Builds a 256-bin brightness histogram from a colour array and draws it into a fixed 256×256
 * bitmap shown in the window. InitializeHistogramData fills the bins and, unless a custom value
 * was submitted, takes the threshold from JalvaVikUtility. UpdateInterface then redraws the
 * bars, the threshold line and the slider line from that shared state. Load, resize and slider
 * moves only redraw, while Update does both steps for new data.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Drawing;
using JalvaVik.Extensions;
using JalvaVik.Utilities;

namespace TelriNix
{
    /// <summary>
    /// A special display for pictures that shows
    /// a histogram for the picture brightness
    /// and supports changing the value that should
    /// be used as a threshold.
    /// </summary>
    public partial class ImageHistogram : Window, RefreshableDisplay
    {
        protected int ThresholdValue { get; set; }
        /// <summary>
        /// One entry per brightness level from 0 to 255, holding the fraction of pixels at that
        /// level.
        /// </summary>
        protected double[] HistogramData = new double[256];
        /// <summary>
        /// Once true, later updates keep the submitted threshold instead of recomputing it.
        /// </summary>
        protected bool UsingCustomThreshold = false;

        /// <summary>
        /// An event that is raised when a custom threshold has been set.
        /// </summary>
        public event System.EventHandler<ThresholdValueChangedEventArgs> ThresholdValueChanged;

        /// <summary>
        /// The histogram needs no controls, so it is computed before InitializeComponent. The
        /// bitmap must exist before Loaded triggers the first draw.
        /// </summary>
        public ImageHistogram(System.Drawing.Color[,] a_image_data)
        {
            InitializeHistogramData(a_image_data);
            InitializeComponent();
            HistogramDisplay.Source = new WriteableBitmap(256, 256, 96, 96, PixelFormats.Bgra32, null);
        }

        protected void InitializeHistogramData(System.Drawing.Color[,] a_image_data)
        {
            if (!UsingCustomThreshold)
                ThresholdValue = JalvaVikUtility.GetOptimalThreshold(a_image_data);

            // Cleared so that a repeated update does not add to the old counts. GetBrightness
            // gives 0 to 1, so scaling by 255 picks bin 0 to 255.
            System.Array.Clear(HistogramData, 0, HistogramData.Length);
            for (int j = 0; j <= a_image_data.GetUpperBound(1); j++)
                for (int i = 0; i <= a_image_data.GetUpperBound(0); i++)
                    HistogramData[(int)(a_image_data[i, j].GetBrightness() * 255)]++;
            // Divides by the pixel count, so for example 3 of 8 pixels at level 127 give 0.375.
            for (int k = 0; k < HistogramData.Count(); k++)
                HistogramData[k] /= (a_image_data.GetUpperBound(0) + 1) * (a_image_data.GetUpperBound(1) + 1);
        }

        public void Update(System.Drawing.Color[,] a_image_data)
        {
            InitializeHistogramData(a_image_data);
            UpdateInterface();
        }

        protected void UpdateInterface()
        {
            System.Drawing.Color[,] pixels = new System.Drawing.Color[((WriteableBitmap)HistogramDisplay.Source).PixelWidth, ((WriteableBitmap)HistogramDisplay.Source).PixelHeight];
            double max_value = 0;
            for (int i = 0; i < 256; i++)
                if (HistogramData[i] > max_value)
                    max_value = HistogramData[i];
            // Columns are filled from the bottom, in proportion to the tallest bin. On a height of
            // 256, a bin at half the maximum fills rows 128 to 255.
            for (int i = 0; i < 256; i++)
                for (int j = (int)(((WriteableBitmap)HistogramDisplay.Source).PixelHeight - (HistogramData[i] / max_value * ((WriteableBitmap)HistogramDisplay.Source).PixelHeight)); j < ((WriteableBitmap)HistogramDisplay.Source).PixelHeight; j++)
                    pixels[i, j] = System.Drawing.Color.DarkBlue;

            for (int i = 0; i < ((WriteableBitmap)HistogramDisplay.Source).PixelHeight; i++)
                pixels[ThresholdValue, i] = System.Drawing.Color.Red;
            // Drawn after the red line, so the green slider line covers it when both are at the
            // same level.
            for (int i = 0; i < ((WriteableBitmap)HistogramDisplay.Source).PixelHeight; i++)
                pixels[(int)CustomThresholdSlider.Value, i] = System.Drawing.Color.Green;

            ((WriteableBitmap)HistogramDisplay.Source).SetData(pixels);
        }

        protected void Window_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateInterface();
        }

        protected void Window_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            UpdateInterface();
        }

        protected void SubmitCustomThreshold_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            UsingCustomThreshold = true;

            ThresholdValue = (int)CustomThresholdSlider.Value;

            UpdateInterface();

            // Raised only when there are subscribers, and it carries the pinned value.
            if (ThresholdValueChanged != null)
                ThresholdValueChanged(this, new ThresholdValueChangedEventArgs(ThresholdValue));
        }

        protected void CustomThresholdSlider_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            UpdateInterface();
        }

        public class ThresholdValueChangedEventArgs : System.EventArgs
        {
            public ThresholdValueChangedEventArgs(int a_threshold_value)
            {
                ThresholdValue = a_threshold_value;
            }

            public int ThresholdValue { get; set; }
        }
    }
}
