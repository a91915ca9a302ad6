/*
 * Splits each line of a text file into fields at the culture's list separator and honours quoted
 * fields. ReadLine walks the line one character at a time, keeping an in-quotes flag and a field
 * buffer. While a quote is open it pulls further physical lines from the same reader, so one call
 * can consume several lines. With a comma separator, 1,"x,y","""" yields 1, then x,y, then a
 * single quote.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace BRASATEC.Data.IO
{
    /// <summary>
    /// Reads comma-separated value lines, as CSVFile writes them, in a culture's list separator.
    /// </summary>
    public class CSVFileReader : IDisposable
    {
        private StreamReader oReader;
        private string strSeparator;

        protected CSVFileReader(StreamReader reader, CultureInfo culture)
        {
            oReader = reader;
            // The separator is read once here. A multi-character separator is matched whole by the
            // ordinal comparison in ReadLine.
            strSeparator = culture.TextInfo.ListSeparator;
        }

        public static CSVFileReader Open(string strFile, CultureInfo culture)
        {
            // Reads as UTF-8 unless a byte-order mark shows another encoding. The constructor is
            // protected, so this is how callers get a reader.
            return new CSVFileReader(new StreamReader(strFile, Encoding.UTF8, true), culture);
        }

        /// <summary>
        /// Reads the next record. Returns null at the end of the file and an empty array for a
        /// blank line. A quoted field may hold separators, doubled quotes and line breaks.
        /// </summary>
        public string[] ReadLine()
        {
            string strLine = oReader.ReadLine();
            if (strLine == null)
            {
                return null;
            }
            // Drops a byte-order mark character at the line start, so it never becomes part of the
            // first field.
            strLine = strLine.TrimStart('\uFEFF');
            if (strLine.Length == 0)
            {
                return new string[0];
            }

            List<string> lstFields = new List<string>();
            StringBuilder sbField = new StringBuilder();
            bool bInQuotes = false;
            int i = 0;
            while (true)
            {
                if (i >= strLine.Length)
                {
                    if (bInQuotes)
                    {
                        // A line break inside an open quote: the next physical line continues the
                        // same field, joined by a single \n. If the file ends first, the partial
                        // field is kept as the last field.
                        string strNext = oReader.ReadLine();
                        if (strNext != null)
                        {
                            sbField.Append('\n');
                            strLine = strNext;
                            i = 0;
                            continue;
                        }
                    }
                    lstFields.Add(sbField.ToString());
                    break;
                }

                char c = strLine[i];
                if (bInQuotes)
                {
                    if (c == '"')
                    {
                        // Inside quotes, a doubled quote stands for one literal quote, and a lone
                        // quote ends quoting.
                        if (i + 1 < strLine.Length && strLine[i + 1] == '"')
                        {
                            sbField.Append('"');
                            i++;
                        }
                        else
                        {
                            bInQuotes = false;
                        }
                    }
                    else
                    {
                        sbField.Append(c);
                    }
                    i++;
                }
                else if (c == '"')
                {
                    // A quote opens quoting wherever it appears, not only at the start of a field,
                    // so ab"c,d"e reads as the single field abc,de.
                    bInQuotes = true;
                    i++;
                }
                else if (string.CompareOrdinal(strLine, i, strSeparator, 0, strSeparator.Length) == 0)
                {
                    // A trailing separator leaves an empty last field, so a, gives a and an empty
                    // string.
                    lstFields.Add(sbField.ToString());
                    sbField.Clear();
                    i += strSeparator.Length;
                }
                else
                {
                    sbField.Append(c);
                    i++;
                }
            }
            return lstFields.ToArray();
        }

        public void SeekToBegin()
        {
            oReader.BaseStream.Seek(0, SeekOrigin.Begin);
            // The buffer has to be discarded after the seek; otherwise ReadLine would keep
            // returning text buffered from the old position.
            oReader.DiscardBufferedData();
        }

        public void Dispose()
        {
            oReader.Dispose();
        }
    }
}
