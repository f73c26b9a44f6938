/*
 * Combines a large WorkingImage with a Carousel strip called FrameData inside the LayoutRoot grid.
 * Frame edits are passed to the carousel by index or image. The carousel's selection changes and
 * the drops on either part are re-raised with the original sender. Setting ControlOrientation
 * rebuilds the grid so the strip sits on any side with a 20 to 80 split and matches the carousel's
 * direction to that side.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TelriNix
{

	// Interaction logic for FrameView.xaml
	public partial class FrameView : UserControl
	{
        /// <summary>
        /// Only the ControlOrientation setter rearranges the layout; writing this field alone does
        /// not.
        /// </summary>
        protected FrameViewOrientation m_control_orientation;
        public delegate void SelectionChanged(object sender, SelectedIndexChangedEventArgs e);
        public event SelectionChanged SelectedIndexChanged;
        public event DragEventHandler WorkingImageDrop;
        public event DragEventHandler FrameDataDrop;


		public System.Windows.Media.ImageSource DisplayImage
		{
			get {
				return WorkingImage.Source;
			}
			set {
				this.WorkingImage.Source = value;
			}
		}

		public System.Windows.Media.ImageSource SelectedFrame
		{
			get {
				// Uses .Value, so it needs a selection; check SelectedIndex first.
				return FrameData.Children[FrameData.SelectedIndex.Value].Source;
			}
		}

		public Nullable<int> SelectedIndex
		{
			get {
				return FrameData.SelectedIndex;
			}
		}

		public int ElementCount
        {
            get => FrameData.Children.Count;
        }

		public FrameViewOrientation ControlOrientation
		{
			get {
				return m_control_orientation;
			}
			set {
				m_control_orientation = value;
				SetOrientation(value);
			}
		}

		public FrameView()
		{
			this.InitializeComponent();
			this.WorkingImage.Drop += new DragEventHandler(WorkingImage_Drop);
			this.FrameData.Drop += new DragEventHandler(FrameData_Drop);
			this.FrameData.SelectedIndexChanged += new Carousel.SelectionChanged(FrameData_SelectedIndexChanged);
        }


		public void Insert(System.Windows.Controls.Image a_image, int a_index)
		{
			FrameData.Insert(a_image, a_index);
		}

		/// <summary>
		/// Removes and then inserts at the same index, so the new image takes the old one's place.
		/// </summary>
		public void Replace(System.Windows.Controls.Image a_image, int a_index)
		{
			FrameData.Remove(a_index);
			FrameData.Insert(a_image, a_index);
		}

        public void Remove(System.Windows.Controls.Image a_image)
        {
            FrameData.Remove(a_image);
        }

        public void Remove(int a_index)
        {
            FrameData.Remove(a_index);
        }

        /// <summary>
        /// TOP and BOTTOM give a horizontal strip split by rows; LEFT and RIGHT give a vertical
        /// strip split by columns.
        /// </summary>
        public void SetOrientation(FrameViewOrientation a_orientation)
		{
			if (a_orientation == FrameViewOrientation.BOTTOM || a_orientation == FrameViewOrientation.TOP)
			{
				FrameData.ControlOrientation = Orientation.Horizontal;
			}
			else
			{
				FrameData.ControlOrientation = Orientation.Vertical;
			}
			// Both collections are cleared so a split along the previous axis does not remain
			// alongside the new one.
			LayoutRoot.ColumnDefinitions.Clear();
			LayoutRoot.RowDefinitions.Clear();
			switch (a_orientation) {
				case FrameViewOrientation.BOTTOM:
					LayoutRoot.RowDefinitions.Add(new RowDefinition() {
						Height = new GridLength(80, GridUnitType.Star)
					});
					LayoutRoot.RowDefinitions.Add(new RowDefinition() {
						Height = new GridLength(20, GridUnitType.Star)
					});
					// Reordering and resizing cells for bottom framedata orientation
					Grid.SetRow(WorkingImage, 0);
					Grid.SetRow(FrameData, 1);
					break;
				case FrameViewOrientation.TOP:
					LayoutRoot.RowDefinitions.Add(new RowDefinition() {
						Height = new GridLength(20, GridUnitType.Star)
					});
					LayoutRoot.RowDefinitions.Add(new RowDefinition() {
						Height = new GridLength(80, GridUnitType.Star)
					});
					// Reordering and resizing cells for top framedata orientation
					Grid.SetRow(FrameData, 0);
					Grid.SetRow(WorkingImage, 1);
					break;
				case FrameViewOrientation.LEFT:
					LayoutRoot.ColumnDefinitions.Add(new ColumnDefinition() {
						Width = new GridLength(20, GridUnitType.Star)
					});
					LayoutRoot.ColumnDefinitions.Add(new ColumnDefinition() {
						Width = new GridLength(80, GridUnitType.Star)
					});
					// Reordering and resizing cells for left framedata orientation
					Grid.SetColumn(FrameData, 0);
					Grid.SetColumn(WorkingImage, 1);
					break;
				case FrameViewOrientation.RIGHT:
					LayoutRoot.ColumnDefinitions.Add(new ColumnDefinition() {
						Width = new GridLength(80, GridUnitType.Star)
					});
					LayoutRoot.ColumnDefinitions.Add(new ColumnDefinition() {
						Width = new GridLength(20, GridUnitType.Star)
					});
					// Reordering and resizing cells for right framedata orientation
					Grid.SetColumn(FrameData, 1);
					Grid.SetColumn(WorkingImage, 0);
					break;
			}
			// Resets spans so each element fills exactly one cell of the new split.
			Grid.SetColumnSpan(WorkingImage, 1);
			Grid.SetRowSpan(WorkingImage, 1);
			Grid.SetColumnSpan(FrameData, 1);
			Grid.SetRowSpan(FrameData, 1);
		}

		/// <summary>
		/// Forwards with the carousel as sender, so handlers receive FrameData rather than this
		/// control.
		/// </summary>
		protected void FrameData_SelectedIndexChanged(object sender, SelectedIndexChangedEventArgs e)
		{
			if (this.SelectedIndexChanged != null)
			{
                this.SelectedIndexChanged(sender, e);
			}
		}

		protected void WorkingImage_Drop(object sender, DragEventArgs e)
		{
			if (this.WorkingImageDrop != null)
			{
                this.WorkingImageDrop(sender, e);
			}
		}

		protected void FrameData_Drop(object sender, DragEventArgs e)
		{
			if (this.FrameDataDrop != null)
			{
                this.FrameDataDrop(sender, e);
			}
		}
	}
}
