/*
 * Holds a colour as hue, saturation and luminance, normalising each value on assignment, and
 * converts it to and from System.Drawing colours. FromRGB takes hue, saturation and brightness
 * from Color's own getters. The RGB property rebuilds red, green and blue from the stored values
 * with a piecewise HSL-to-RGB formula.
 */
using System;
using System.Linq;
using System.Drawing;
using ETMath.Extensions;

namespace JalvaVik
{
    public class HSLColor
    {
        protected float m_hue;
        public float Hue
        {
            get
            {
                return m_hue;
            }

            set
            {
                // The value is cut to an integer first, so fractions of a degree are dropped, and
                // the result is then reduced with Modulus 360. For example, 370.7 becomes 370 and
                // then 10.
                m_hue = ((int)value).Modulus(360);
            }
        }

        protected float m_saturation;
        public float Saturation
        {
            get
            {
                return m_saturation;
            }

            set
            {
                // Clamped to 0..1, so 1.4 becomes 1 and -0.2 becomes 0.
                m_saturation = (float)Math.Min(1, Math.Max(0, value));
            }
        }

        protected float m_luminance;
        public float Luminance
        {
            get
            {
                return m_luminance;
            }

            set
            {
                m_luminance = (float)Math.Min(1, Math.Max(0, value));
            }
        }
    

        public HSLColor( float a_hue, float a_saturation, float a_luminance)
	    {
            // Assigning through the properties applies the same wrapping and clamping as any later
            // set.
            Hue = a_hue;
            Saturation = a_saturation;
            Luminance = a_luminance;
	    }
	
        public Color RGB
        {
            get
            {
                double r = 0, g = 0, b = 0;

                double hue = Hue / 360.0;
                double temp1, temp2;
                double[] temp3 = new double[3];

                // Zero luminance gives black, and zero saturation gives a gray equal to the
                // luminance, whatever the hue.
                if (Luminance == 0)
                {
                    r = g = b = 0;
                }
                else
                {
                    if (Saturation == 0)
                    {
                        r = g = b = Luminance;
                    }
                    else
                    {
                        // temp2 and temp1 are the upper and lower levels that each channel ramps
                        // between. Red reads the hue plus a third and blue the hue minus a third,
                        // each wrapped into 0..1. For hue 0, saturation 1 and luminance 0.5, temp2
                        // is 1 and temp1 is 0; red lands on the flat top, green at the start of
                        // the ramp, and blue at temp1, giving 255, 0, 0.
                        temp2 = ((Luminance <= 0.5) ? Luminance * (1.0 + Saturation) : Luminance + Saturation - (Luminance * Saturation));
                        temp1 = 2.0 * Luminance - temp2;

                        temp3[0] = hue + 1.0 / 3.0;
                        temp3[1] = hue;
                        temp3[2] = hue - 1.0 / 3.0;

                        for (int i = 0; i < 3; i++)
                        {
                            // Normalize
                            if (temp3[i] < 0)
                                temp3[i] += 1.0;
                            if (temp3[i] > 1)
                                temp3[i] -= 1.0;


                            if (6.0 * temp3[i] < 1)
                                temp3[i] = temp1 + (temp2 - temp1) * temp3[i] * 6.0;
                            else if (2.0 * temp3[i] < 1)
                                temp3[i] = temp2;
                            else if (3.0 * temp3[i] < 2.0)
                                temp3[i] = (temp1 + (temp2 - temp1) * ((2.0 / 3.0) - temp3[i]) * 6.0);
                            else
                                temp3[i] = temp1;
                        }

                        // Assign Values
                        r = temp3[0];
                        g = temp3[1];
                        b = temp3[2];
                    }
                }

                // Each channel is scaled by 255 and truncated, so 0.5 gives 127.
                return Color.FromArgb((int)(255.0 * r), (int)(255.0 * g), (int)(255.0 * b));
            } // public Color RGB get
        } // public Color RGB

        public static HSLColor FromRGB(byte a_red, byte a_green, byte a_blue)
        {
            return FromRGB(Color.FromArgb(a_red, a_green, a_blue));
        }

        public static HSLColor FromRGB(Color a_input_color)
        {
            return new HSLColor(a_input_color.GetHue(), a_input_color.GetSaturation(), a_input_color.GetBrightness());
        }
    } // public class HSLColor
} // namespace JalvaVik
