using System.Globalization;

namespace Utilities
{
    public static class StringParsing
    {
        /// <summary>
        /// The whole number in the text, read the same in every culture; 0 when there is none.
        /// </summary>
        public static int ParseInt(string value)
        {
            return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int result) ? result : 0;
        }
    }
}
