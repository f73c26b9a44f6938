/*
 * Argument exception for invalid or mismatched image dimensions, carrying the parameter name.
 */
using System;

namespace JalvaVik.Exceptions
{
    class InvalidDimensionException : ArgumentException
    {
        public InvalidDimensionException(string a_message, string a_parameter)
            : base(a_message, a_parameter)
        { }
    }
}
