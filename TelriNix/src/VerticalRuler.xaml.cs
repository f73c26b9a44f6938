/*
 * Draws an inch ruler on a canvas beside two vertical sliders that set the top and bottom margins
 * in inches. IntervalCount sets the ruler length and the slider steps, and setting IntervalLength
 * redraws the ticks through Update. The top slider starts at its maximum, so its margin is
 * measured down from the top, while the bottom margin is measured up from zero. Each slider
 * handler keeps at least 1.5 inches between the margins, moving the other slider or clamping its
 * own, then raises its change event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace TelriNix
{
	// Interaction logic for VerticalRuler.xaml
	public partial class VerticalRuler : UserControl
	{
		/// <summary>
		/// m_interval_count holds IntervalCount and m_interval_length holds IntervalLength.
		/// </summary>
		protected double m_interval_count, m_interval_length;
		public double IntervalCount
		{
			get {
				return m_interval_count;
			}
			set {
				this.m_interval_count = value;
				// Ticks and small steps are a quarter interval, and large steps are one interval;
				// a count of 0 is treated as 1. Example: Maximum 10 and count 8 give a tick of
				// 0.3125 and a large step of 1.25. This setter does not redraw, so set the count
				// before IntervalLength.
				TopMarginSlider.TickFrequency = TopMarginSlider.Maximum / (4d * (IntervalCount == 0d ? 1d : IntervalCount));
				TopMarginSlider.SmallChange = TopMarginSlider.Maximum / (4d * (IntervalCount == 0d ? 1d : IntervalCount));
				TopMarginSlider.LargeChange = TopMarginSlider.Maximum / (IntervalCount == 0d ? 1d : IntervalCount);
				BottomMarginSlider.TickFrequency = BottomMarginSlider.Maximum / (4d * (IntervalCount == 0d ? 1d : IntervalCount));
				BottomMarginSlider.SmallChange = BottomMarginSlider.Maximum / (4d * (IntervalCount == 0d ? 1d : IntervalCount));
				BottomMarginSlider.LargeChange = BottomMarginSlider.Maximum / (IntervalCount == 0d ? 1d : IntervalCount);
			}
		}

		public double IntervalLength
		{
			get {
				return m_interval_length;
			}
			set {
				m_interval_length = value;
				Update();
			}
		}

		public double BottomMargin
		{
			get {
				// Example: slider value 2.5 of 10 with a count of 8 gives a bottom margin of 2
				// inches.
				return BottomMarginSlider.Value / BottomMarginSlider.Maximum * IntervalCount;
			}
		}
		public event EventHandler BottomMarginChanged;
		public double TopMargin
		{
			get {
				// Inverted because the top slider starts at its maximum: a value of 10 gives 0
				// inches, and 7.5 of 10 with a count of 8 gives 2 inches.
				return (1d - TopMarginSlider.Value / TopMarginSlider.Maximum) * IntervalCount;
			}
		}
		public event EventHandler TopMarginChanged;

		public VerticalRuler()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Tick pitch is ActualHeight / (count × length). Each interval gets a half-width tick, a
		/// quarter-width half-inch tick, and two 0.12-width quarter ticks. The loop stops at once
		/// if the pitch is infinite, which happens when count or length is 0. Because it reads
		/// ActualHeight, Update must run after layout. Example: height 400, count 8 and length 1
		/// give a pitch of 50, with 9 full ticks at 0 through 400.
		/// </summary>
		public void Update()
		{
			this.RulerCanvas.Children.Clear();
            for (int i = 0; i < this.IntervalCount + 0.5 && !double.IsInfinity(this.RulerCanvas.ActualHeight / (this.IntervalCount * this.IntervalLength)); i++)
			{
				this.RulerCanvas.Children.Add(new Line() {
					Y1 = this.RulerCanvas.ActualHeight / (this.IntervalCount * this.IntervalLength) * i,
					X1 = 0,
					Y2 = this.RulerCanvas.ActualHeight / (this.IntervalCount * this.IntervalLength) * i,
					X2 = 0.5 * this.ActualWidth,
					StrokeThickness = 1,
					Stroke = new SolidColorBrush(Colors.Black)
				});
                this.RulerCanvas.Children.Add(new Line() {
					Y1 = this.RulerCanvas.ActualHeight / (this.IntervalCount * this.IntervalLength) * i + 0.5 * this.RulerCanvas.ActualHeight / (this.IntervalCount * this.IntervalLength),
					X1 = 0,
					Y2 = this.RulerCanvas.ActualHeight / (this.IntervalCount * this.IntervalLength) * i + 0.5 * this.RulerCanvas.ActualHeight / (this.IntervalCount * this.IntervalLength),
					X2 = 0.25 * this.ActualWidth,
					StrokeThickness = 1,
					Stroke = new SolidColorBrush(Colors.Black)
				});
                this.RulerCanvas.Children.Add(new Line() {
					Y1 = this.RulerCanvas.ActualHeight / (this.IntervalCount * this.IntervalLength) * i + 0.25 * this.RulerCanvas.ActualHeight / (this.IntervalCount * this.IntervalLength),
					X1 = 0,
					Y2 = this.RulerCanvas.ActualHeight / (this.IntervalCount * this.IntervalLength) * i + 0.25 * this.RulerCanvas.ActualHeight / (this.IntervalCount * this.IntervalLength),
					X2 = 0.12 * this.ActualWidth,
					StrokeThickness = 1,
					Stroke = new SolidColorBrush(Colors.Black)
				});
                this.RulerCanvas.Children.Add(new Line() {
					Y1 = this.RulerCanvas.ActualHeight / (this.IntervalCount * this.IntervalLength) * i + 0.75 * this.RulerCanvas.ActualHeight / (this.IntervalCount * this.IntervalLength),
					X1 = 0,
					Y2 = this.RulerCanvas.ActualHeight / (this.IntervalCount * this.IntervalLength) * i + 0.75 * this.RulerCanvas.ActualHeight / (this.IntervalCount * this.IntervalLength),
					X2 = 0.12 * this.ActualWidth,
					StrokeThickness = 1,
					Stroke = new SolidColorBrush(Colors.Black)
				});
                if (i != 0)
				{
					TextBlock label = new TextBlock() {
						Text = i.ToString() + "in",
						FontSize = 8
					};
					// Each label sits 12 px above its tick; for i = 3 at pitch 50, that puts its
					// top at 138.
					Canvas.SetTop(label, this.RulerCanvas.ActualHeight / (this.IntervalCount * this.IntervalLength) * i - 12);
					Canvas.SetLeft(label, 0.2 * this.ActualWidth);
                    this.RulerCanvas.Children.Add(label);
				}
			}
            
		}

		protected void BottomMarginSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			// Example: count 8, top margin 2, bottom margin moved to 5 leaves a gap of 1. The 0.5
			// shortfall raises the top slider by 0.625, so the top margin becomes 1.5. If the top
			// margin is already 0, the bottom slider is clamped instead. Setting either Value
			// re-enters the other handler.
			if ((IntervalCount != 0d && IntervalCount - BottomMargin - TopMargin < 1.5))
			{
				if (TopMarginSlider.Value == TopMarginSlider.Maximum)
				{
					BottomMarginSlider.Value = (IntervalCount - 1.5) / IntervalCount * BottomMarginSlider.Maximum;
				}
				else
				{
					TopMarginSlider.Value += Math.Abs(IntervalCount - BottomMargin - TopMargin - 1.5) / IntervalCount * TopMarginSlider.Maximum;
				}
			}
			this.BottomMarginChanged?.Invoke(this, new EventArgs());
		}

		protected void TopMarginSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			// If the bottom margin is 0, the top slider is clamped so the top margin equals count
			// − 1.5. Otherwise the bottom slider drops by the shortfall.
			if ((IntervalCount != 0 && IntervalCount - BottomMargin - TopMargin < 1.5))
			{
				if (BottomMargin == 0)
				{
					TopMarginSlider.Value = 1.5 / IntervalCount * TopMarginSlider.Maximum;
				}
				else
				{
					BottomMarginSlider.Value -= Math.Abs(IntervalCount - BottomMargin - TopMargin - 1.5) / IntervalCount * BottomMarginSlider.Maximum;
				}
			}
			this.TopMarginChanged?.Invoke(this, new EventArgs());
		}
	}
}
