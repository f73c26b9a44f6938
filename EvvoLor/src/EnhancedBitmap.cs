using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;

namespace EvvoLor {
	/// <summary>
	/// An enhanced bitmap for getting and setting image data faster.
	/// </summary>
	public class EnhancedBitmap {
		protected Bitmap m_sourceImage;
		public int Width, Height;
		protected BitmapData m_sourceData;

		/// <summary>
		/// Returns the base bitmap.
		/// </summary>
		public Bitmap SourceImage { get { return m_sourceImage; } }

		#region Indexers
		/// <summary>
		/// Gets the color of the specified pixel.
		/// </summary>
		/// <param name="a_index">A Point structure for the index of the pixel.</param>
		public unsafe Color this[Point a_index] {
			get {
				byte* m_dataPointer = (byte*)m_sourceData.Scan0;
				m_dataPointer += a_index.Y * m_sourceData.Stride + a_index.X * 4;

				return Color.FromArgb(
					m_dataPointer[3],
					m_dataPointer[2],
					m_dataPointer[1],
					m_dataPointer[0]
					);
			}
		}
		/// <summary>
		/// Gets the color of the specified pixel.
		/// </summary>
		/// <param name="a_x">The x coordinate of the pixel.</param>
		/// <param name="a_y">The y coordinate of the pixel.</param>
		public unsafe Color this[int a_x, int a_y] {
			get {
				byte* m_dataPointer = (byte*)m_sourceData.Scan0;
				m_dataPointer += a_y * m_sourceData.Stride + a_x * 4;

				return Color.FromArgb(
					m_dataPointer[3],
					m_dataPointer[2],
					m_dataPointer[1],
					m_dataPointer[0]
					);
			}
		}

		/// <summary>
		/// Sets the color of the specified pixel.
		/// </summary>
		/// <param name="a_index">A Point structure for the index of the pixel.</param>
		/// <param name="a_color">The color the pixel will be set to.</param>
		public unsafe void SetColor(Point a_index, Color a_color) {
			byte* m_dataPointer = (byte*)m_sourceData.Scan0;
			m_dataPointer += a_index.Y * m_sourceData.Stride + a_index.X * 4;

			m_dataPointer[3] = a_color.A;
			m_dataPointer[2] = a_color.R;
			m_dataPointer[1] = a_color.G;
			m_dataPointer[0] = a_color.B;
		}
		/// <summary>
		/// Sets the color of the specified pixel.
		/// </summary>
		/// <param name="a_x">The x coordinate of the pixel.</param>
		/// <param name="a_y">The y coordinate of the pixel.</param>
		/// <param name="a_color">The color the pixel will be set to.</param>
		public unsafe void SetColor(int a_x, int a_y, Color a_color) {
			byte* m_dataPointer = (byte*)m_sourceData.Scan0;
			m_dataPointer += a_y * m_sourceData.Stride + a_x * 4;

			m_dataPointer[3] = a_color.A;
			m_dataPointer[2] = a_color.R;
			m_dataPointer[1] = a_color.G;
			m_dataPointer[0] = a_color.B;
		}
		#endregion

		#region Initialization
		/// <summary>
		/// Creates an Enhanced Bitmap object.
		/// </summary>
		/// <param name="a_source">The source bitmap used to instantiate the internal bitmap.</param>
		public EnhancedBitmap(Bitmap a_source) {
			if (a_source != null) {
				m_sourceImage = a_source;
				Width = m_sourceImage.Width;
				Height = m_sourceImage.Height;
			}
		}
		#endregion

		#region File manipulation
		/// <summary>
		/// Grabs the color data from the loaded bitmap.
		/// </summary>
		public Color[,] GetData() {
			Color[,] m_colorData = new Color[Width, Height];
			for (int y = 0; y < Height; y++) {
				for (int x = 0; x < Width; x++) {
					m_colorData[x, y] = this[x, y];
				}
			}

			return m_colorData;
		}
		/// <summary>
		/// Sets the color data in the loaded bitmap.
		/// </summary>
		public void SetData(Color[,] a_colorData) {
			for (int y = 0; y < Height; y++) {
				for (int x = 0; x < Width; x++) {
					SetColor(x, y, a_colorData[x, y]);
				}
			}
		}

		/// <summary>
		/// Locks image.
		/// </summary>
		public void LockImage() { m_sourceData = m_sourceImage.LockBits(new Rectangle(0, 0, m_sourceImage.Width, m_sourceImage.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb); }
		/// <summary>
		/// Unlocks image.
		/// </summary>
		public void UnlockImage() { m_sourceImage.UnlockBits(m_sourceData); }
		#endregion
	}
}
