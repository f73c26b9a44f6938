/*
 * Keeps a list of images and a stack panel inside a scroll viewer in step, so each image sits at
 * the same index in both. Insert and Remove change both lists together, and Insert also hooks
 * left-button handlers on the image and selects it. A click counts only when the button is
 * released within 200 ms of the last press on any image. Select then moves a drop shadow onto that
 * image and raises SelectedIndexChanged with its index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Documents;
using System.Windows.Input;

namespace TelriNix
{
    /// <summary>
    /// Interaction logic for ImageCarousel.xaml
    /// </summary>
    public partial class Carousel : UserControl
    {
        /// <summary>
        /// Holds the images in the same order as ImageStack.Children, and the index-based methods
        /// rely on the two matching.
        /// </summary>
        public List<Image> Children { get; protected set; }
        /// <summary>
        /// Returns null while nothing is selected: before the first Select call, and after the
        /// selected image is removed.
        /// </summary>
        public UIElement SelectedElement { get { if (SelectedIndex == null) return null; return Children[SelectedIndex.Value]; } }

        public delegate void SelectionChanged(Object sender, SelectedIndexChangedEventArgs e);
        public event SelectionChanged SelectedIndexChanged;
        public int? SelectedIndex;
        public Orientation ControlOrientation { get { return ImageStack.Orientation; } set { SetOrientation(value); } }
        public Thickness Margins = new Thickness(10, 10, 10, 10);
        public Color SelectionColor = Colors.BlueViolet;
        /// <summary>
        /// Holds the timestamp in milliseconds of the last left press on any image, shared by every
        /// image's handlers, and stays null before the first press.
        /// </summary>
        protected int? LastMouseDownTimeStamp;

        /// <summary>
        /// Public Constructors
        /// </summary>
        public Carousel()
        {
            this.InitializeComponent();
            this.Children = new List<Image>();
            // Vertical is the default; the orientation constructor runs this constructor first and
            // then overrides it.
            this.SetOrientation(Orientation.Vertical);
        }
        public Carousel(Orientation a_orientation)
            : this()
        {
            this.SetOrientation(a_orientation);
        }

        /// <summary>
        /// Adds an Item to the Stack, and puts it in the Correct position
        /// </summary>
        /// <param name="a_image"></param>
        /// <param name="a_index"></param>
        public void Insert(Image a_image, int a_index)
        {
            a_image.Margin = Margins;
            a_image.MouseLeftButtonDown += new MouseButtonEventHandler(Carousel_MouseLeftButtonDown);
            a_image.MouseLeftButtonUp += new MouseButtonEventHandler(Carousel_MouseLeftButtonUp);
            // Valid indexes run from 0 to Count, and Count appends, so an image added to an empty
            // carousel goes to index 0.
            if (a_index == this.Children.Count)
            {
                this.Children.Add(a_image);
                this.ImageStack.Children.Add(a_image);
            }
            else
            {
                this.Children.Insert(a_index, a_image);
                this.ImageStack.Children.Insert(a_index, a_image);
            }
            // Every insert moves the selection to the new image and raises SelectedIndexChanged.
            this.Select(Children[a_index]);
        }

        /// <summary>
        /// Removes an item from the carousel
        /// </summary>
        /// <param name="a_image"></param>
        public void Remove(Image a_image)
        {
            int tmp_index = this.Children.IndexOf(a_image);
            this.Children.RemoveAt(tmp_index);
            this.ImageStack.Children.RemoveAt(tmp_index);
            // Removing the selected image clears the selection; removing one before it moves the
            // index back with its image.
            if (this.SelectedIndex == tmp_index) this.SelectedIndex = null;
            else if (this.SelectedIndex > tmp_index) this.SelectedIndex--;
        }
        /// <summary>
        /// Removes an Item from the Carousel by index
        /// </summary>
        /// <param name="a_index"></param>
        public void Remove(int a_index)
        {
            this.Children.RemoveAt(a_index);
            this.ImageStack.Children.RemoveAt(a_index);
            if (this.SelectedIndex == a_index) this.SelectedIndex = null;
            else if (this.SelectedIndex > a_index) this.SelectedIndex--;
        }

        public void SetOrientation(Orientation a_orientation)
        {
            this.ImageStack.Orientation = a_orientation;
            // Shows the scroll bar along the stacking direction and disables the other, so the
            // viewer limits the cross direction to its visible size and scrolls only along the
            // strip.
            switch (a_orientation)
            {
                case Orientation.Horizontal:
                    this.ScrollView.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
                    this.ScrollView.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                    break;
                case Orientation.Vertical:
                    this.ScrollView.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                    this.ScrollView.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
                    break;
            }
        }

        public void Select(Image a_image)
        {
            // Clears the shadow from every image first, so at most one image carries the
            // highlight.
            Deselect();
            int tmp_index = this.Children.IndexOf(a_image);
            this.SelectedIndex = tmp_index;
            this.Children[this.SelectedIndex.Value].Effect = new DropShadowEffect
            {
                Color = SelectionColor,
                BlurRadius = 5,
                Direction = 45,
                ShadowDepth = 10,
                Opacity = 0.9,
            };

            if (this.SelectedIndexChanged != null)
                this.SelectedIndexChanged(this, new SelectedIndexChangedEventArgs((this.SelectedIndex != null) ? this.SelectedIndex.Value : -1));
        }
        protected void Deselect()
        {
            for (int i = 0; i < Children.Count; ++i)
                Children[i].Effect = null;
        }

        protected void Carousel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.LastMouseDownTimeStamp = e.Timestamp;
        }
        protected void Carousel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // if Down Was less that 200 ms ago the select the item
            if (this.LastMouseDownTimeStamp != null)
                if (e.Timestamp - this.LastMouseDownTimeStamp < 200)
                    this.Select(sender as Image);
        }
    }
}
