/*
 * Draws a keystream from a size value and XORs it into image pixels or string characters, so
 * running the same call twice restores the input. GenerateKey steps the size through a
 * cellular-automaton rule, and the results seed the two 16-bit halves of GetUint's generator. The
 * keystream depends only on width and height, or on string length, so encrypting and decrypting
 * are one operation with no separate key.
 */
using System;
using System.Linq;
using System.Text;
using System.Drawing;

namespace EvvoLor {
	public class Cryptography {
		#region Members
		/// <summary>
		/// Generator state values.
		/// </summary>
		protected uint a_m;
		protected uint a_n;
		protected uint m_count;
		#endregion

		#region Constructor
		public Cryptography(uint m, uint n, uint a_count) {
			a_m = m;
			a_n = n;
			m_count = a_count;
		}
		#endregion

		#region Methods

		#region Random number generation

		/// <summary>
		/// Each state keeps its low 16 bits times a multiplier plus its high 16 bits as carry; the
		/// result joins a_m's low half, shifted up, with a_n's low half.
		/// </summary>
		protected uint GetUint() {
			a_m = 36969 * (a_m & 65535) + (a_m >> 16);
			a_n = 18000 * (a_n & 65535) + (a_n >> 16);

			return (a_m << 16) + (a_n & 65535);
		}

		protected double GetUniform() { return (GetUint() + 1u) * 2.328306435454494e-10; }
		protected double NextDouble() { return GetUniform(); }
		#endregion

		#region Key generation
		/// <summary>
		/// Pads the rule to 8 bits and the seed to 32. Each iteration rebuilds every bit from a
		/// 3-bit neighborhood read as a binary index into the rule string, whose index 0 is its
		/// leftmost character; for example neighborhood "011" picks m_binaryRule[3]. Neighbors wrap
		/// around the ends.
		/// </summary>
		protected static uint GenerateKey(uint a_seed, uint a_rule, uint a_iterations) {
			string m_binaryRule = Convert.ToString(a_rule, 2);
			for (int i = m_binaryRule.Length; i < 8; i++) {
				m_binaryRule = "0" + m_binaryRule;
			}
			
			string m_binarySeed = Convert.ToString(a_seed, 2);
			for (int i = m_binarySeed.Length; i < 32; i++) {
				m_binarySeed = "0" + m_binarySeed;
			}
			
			for (int i = 0; i < a_iterations; i++) {
				string m_newSeed = string.Empty;

				for (int j = 0; j < m_binarySeed.Length; j++) {
					if (j == 0) {
						m_newSeed += m_binaryRule[Convert.ToInt32(m_binarySeed[j] + "" + m_binarySeed[(j + 1) % m_binarySeed.Length] + "" + m_binarySeed[m_binarySeed.Length - 1], 2)];
					} else {
						m_newSeed += m_binaryRule[Convert.ToInt32(m_binarySeed[j] + "" + m_binarySeed[(j - 1) % m_binarySeed.Length] + "" + m_binarySeed[(j + 1) % m_binarySeed.Length], 2)];
					}
				}

				m_binarySeed = m_newSeed;
			}

			return Convert.ToUInt32(m_binarySeed, 2);
		}
		#endregion

		#region Encrypt/Decrypt Textures
		/// <summary>
		/// Decrypts an encrypted image.
		/// </summary>
		/// <param name="a_sourceImage">The image to be decrypted.</param>
		public static Bitmap DecryptImage(Bitmap a_sourceImage) {
			// Cloning to 32bppArgb matches the 4-bytes-per-pixel layout EnhancedBitmap reads under
			// its lock, and the returned bitmap is this copy.
			EnhancedBitmap m_sourceImage = new EnhancedBitmap(a_sourceImage.Clone(new Rectangle(0, 0, a_sourceImage.Width, a_sourceImage.Height), System.Drawing.Imaging.PixelFormat.Format32bppArgb));

			uint m = GenerateKey((uint)m_sourceImage.Width, 110, 100);
			uint n = GenerateKey((uint)m_sourceImage.Height, 110, 100);
			Cryptography m_cryptoController = new Cryptography(m + 1, n + 1, 5);

			// All masks are drawn before any pixel is touched, by column, then row, then channel;
			// this fixed order lets a second pass reproduce the same masks. Each is NextDouble()
			// scaled by 256 and floored.
			int[, ,] m_colorCorrection = new int[m_sourceImage.Width, m_sourceImage.Height, 3];

			for (int i = 0; i < m_sourceImage.Width; i++) {
				for (int j = 0; j < m_sourceImage.Height; j++) {
					for (int k = 0; k < m_colorCorrection.GetLength(2); k++) {
						m_colorCorrection[i, j, k] = (int)Math.Floor(Math.Pow(2, 8) * (m_cryptoController.NextDouble()));
					}
				}
			}

			// GetData and SetData work through the locked pointer, so they must run between
			// LockImage and UnlockImage.
			m_sourceImage.LockImage();
			Color[,] m_colorData = m_sourceImage.GetData();

			for (int i = 0; i < m_sourceImage.Width; i++) {
				for (int j = 0; j < m_sourceImage.Height; j++) {
					// Alpha is left as it is; XOR of red, green and blue with the same mask twice
					// gives back the original.
					m_colorData[i, j] = Color.FromArgb(
						m_colorData[i, j].A,
						m_colorData[i, j].R ^ m_colorCorrection[i, j, 0],
						m_colorData[i, j].G ^ m_colorCorrection[i, j, 1],
						m_colorData[i, j].B ^ m_colorCorrection[i, j, 2]);
				}
			}

			m_sourceImage.SetData(m_colorData);
			m_sourceImage.UnlockImage();

			return m_sourceImage.SourceImage;
		}
		/// <summary>
		/// Encrypts an image.
		/// </summary>
		/// <param name="a_sourceImage">The image to be encrypted.</param>
		public static Bitmap EncryptImage(Bitmap a_sourceImage) {
			return DecryptImage(a_sourceImage);
		}
		#endregion

		#region Encrypt/Decrypt Text
		/// <summary>
		/// Decrypts a string of text.
		/// </summary>
		public static string DecryptString(string a_sourceText) {
			// Both seeds come from the length, so m and n are equal.
			uint m = GenerateKey((uint)a_sourceText.Length, 110, 100);
			uint n = GenerateKey((uint)a_sourceText.Length, 110, 100);
			Cryptography m_cryptoController = new Cryptography(m + 1, n + 1, 5);

			int[] m_keyCorrect = new int[a_sourceText.Length];

			for (int i = 0; i < m_keyCorrect.Length; i++) {
				// Text keys are scaled by 16 rather than 256, so they alter fewer bits of each
				// character than image masks do.
				m_keyCorrect[i] = (int)Math.Floor(16 * m_cryptoController.NextDouble());
			}

			StringBuilder m_decrypted = new StringBuilder();
			for (int i = 0; i < a_sourceText.Length; i++) {
				m_decrypted.Append((char)(a_sourceText[i] ^ m_keyCorrect[i]));
			}

			return m_decrypted.ToString();
		}
		/// <summary>
		/// Encrypts a string of text.
		/// </summary>
		public static string EncryptString(string a_sourceText) {
			return DecryptString(a_sourceText);
		}
		#endregion
		#endregion
	}
}
