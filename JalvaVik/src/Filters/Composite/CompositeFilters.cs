/*
 * Per-channel color combiners with the signature CompositeFilter expects, none of which uses
 * a_argument. Each builds its result with the three-argument Color.FromArgb, which makes it fully
 * opaque, except where MinFilter returns one input unchanged.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using JalvaVik.Exceptions;
using ETReflection;

namespace JalvaVik.Filters.Composite
{
    public static class CompositeFilters
    {
        public static Color Additive(Color a_input_one, Color a_input_two, object a_argument)
        {
            // Sums saturate at 255: a red of 200 plus 100 gives 255.
            return Color.FromArgb(Math.Max(0, Math.Min(255, a_input_one.R + a_input_two.R)),
                                  Math.Max(0, Math.Min(255, a_input_one.G + a_input_two.G)),
                                  Math.Max(0, Math.Min(255, a_input_one.B + a_input_two.B)));
        }

        public static Color MinFilter(Color a_input_one, Color a_input_two, object a_argument)
        {
            // A fully transparent input counts as absent, so the other color is returned as it is,
            // alpha included; if both are transparent, the second is returned.
            if(a_input_one.A == 0)
            {
                return a_input_two;
            }
            else if(a_input_two.A == 0)
            {
                return a_input_one;
            }
            else
            {
                return Color.FromArgb(Math.Min(a_input_one.R, a_input_two.R),
                                      Math.Min(a_input_one.G, a_input_two.G),
                                      Math.Min(a_input_one.B, a_input_two.B));
            }            
        }

        public static Color AbsoluteValueOfDifference(Color a_input_one, Color a_input_two, object a_argument)
        {
            // Input order does not matter here: reds of 50 and 80 give 30 either way.
            return Color.FromArgb(Math.Max(0, Math.Min(255, Math.Abs(a_input_one.R - a_input_two.R))),
                                  Math.Max(0, Math.Min(255, Math.Abs(a_input_one.G - a_input_two.G))),
                                  Math.Max(0, Math.Min(255, Math.Abs(a_input_one.B - a_input_two.B))));
        }

        public static Color OR(Color a_input_one, Color a_input_two, object a_argument)
        {
            // Bitwise on each byte, so 12 | 3 = 15; the results of |, & and ^ on two bytes already
            // lie within 0 to 255.
            return Color.FromArgb(Math.Max(0, Math.Min(255, a_input_one.R | a_input_two.R)),
                                  Math.Max(0, Math.Min(255, a_input_one.G | a_input_two.G)),
                                  Math.Max(0, Math.Min(255, a_input_one.B | a_input_two.B)));
        }

        public static Color AND(Color a_input_one, Color a_input_two, object a_argument)
        {
            // For example, 12 & 10 = 8.
            return Color.FromArgb(Math.Max(0, Math.Min(255, a_input_one.R & a_input_two.R)),
                                  Math.Max(0, Math.Min(255, a_input_one.G & a_input_two.G)),
                                  Math.Max(0, Math.Min(255, a_input_one.B & a_input_two.B)));
        }

        public static Color XOR(Color a_input_one, Color a_input_two, object a_argument)
        {
            // For example, 12 ^ 10 = 6.
            return Color.FromArgb(Math.Max(0, Math.Min(255, a_input_one.R ^ a_input_two.R)),
                                  Math.Max(0, Math.Min(255, a_input_one.G ^ a_input_two.G)),
                                  Math.Max(0, Math.Min(255, a_input_one.B ^ a_input_two.B)));
        }

        public static Color Subtract(Color a_input_one, Color a_input_two, object a_argument)
        {
            // A difference below zero clamps to 0, so a red of 50 minus 80 gives 0, while swapping
            // the inputs gives 30.
            return Color.FromArgb(
                (byte)Math.Max(0, a_input_one.R - a_input_two.R),
                (byte)Math.Max(0, a_input_one.G - a_input_two.G),
                (byte)Math.Max(0, a_input_one.B - a_input_two.B));
        }
    }
}
