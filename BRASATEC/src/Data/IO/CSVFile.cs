using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace BRASATEC.Data.IO
{
    /// <summary>
    /// Writes comma-separated value lines using a culture's list separator.
    /// </summary>
    public static class CSVFile
    {
        /// <summary>
        /// Joins the fields with the culture's list separator.
        /// </summary>
        public static string FormatLine(IEnumerable<string> fields, CultureInfo culture, bool bQuote)
        {
            return string.Join(culture.TextInfo.ListSeparator, fields.Select(s => FormatField(s, culture, bQuote)));
        }

        /// <summary>
        /// When quoting is asked for, a field holding the separator, a quote or a line break is
        /// enclosed in quotes with its own quotes doubled; any other field is written as it is.
        /// </summary>
        public static string FormatField(string strField, CultureInfo culture, bool bQuote)
        {
            if (strField == null)
            {
                return string.Empty;
            }
            if (bQuote && (strField.Contains(culture.TextInfo.ListSeparator) || strField.IndexOfAny(new char[] { '"', '\r', '\n' }) >= 0))
            {
                return "\"" + strField.Replace("\"", "\"\"") + "\"";
            }
            return strField;
        }
    }
}
