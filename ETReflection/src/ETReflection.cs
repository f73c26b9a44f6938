/*
 * Reads any object's public string Name property through reflection and returns its value.
 */
using System;
using System.Reflection;

namespace ETReflection
{
    public static class ETReflection
    {
        public static String GetInstanceName(Object a_object)
        {
            // A null argument, or a type without a public string Name property, throws
            // NullReferenceException.
            return (String)a_object.GetType().GetProperty("Name",typeof(string)).GetValue(a_object, null);
        }

    }
}
