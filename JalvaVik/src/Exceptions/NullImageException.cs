/*
 * Null-reference exception for a missing image, with the object name stored in Source.
 */
using System;

namespace JalvaVik.Exceptions
{
    class NullImageException : NullReferenceException
    {
        public NullImageException(string a_message, string a_object_name)
            : base(a_message)
        { 
            this.Source = a_object_name;
        }
    }
}
