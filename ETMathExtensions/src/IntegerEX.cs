/*
 * Adds a modulus to int that returns a value in [0, b) for positive b.
 */
namespace ETMath.Extensions
{
    public static class IntegerEX
    {
        public static int Modulus(this int a, int b)
        {
            if (a < 0)
            {
                // For example, -7 % 3 is -1, and adding 3 gives 2.
                a = ((a % b) + b) % b;
            }
            return a % b;
        }
    }
}
