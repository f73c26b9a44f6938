/*
 * The paper sizes an embosser page can take, as "width X height" in inches, whole inches written
 * with ".0" as resizeForm looks them up.
 */
using System.Collections;
using System.Collections.Generic;

namespace DalleRix
{
    public class PaperSizeLibrary : IEnumerable<string>
    {
        private static readonly string[] PaperSizes =
        {
            "8.5 X 11.0",
            "8.5 X 14.0",
            "11.0 X 11.5",
            "11.5 X 11.0",
            "12.0 X 11.0"
        };

        public IEnumerator<string> GetEnumerator()
        {
            return ((IEnumerable<string>)PaperSizes).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
