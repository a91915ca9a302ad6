using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using BRASATEC.Data.IO;

namespace BRASATEC.Data.HBReg.Convert
{
    /// <summary>
    /// Reads a data file's layout for a new project, and holds the field rules that the data and
    /// demographics readers share.
    /// </summary>
    public static class DataFile
    {
        /// <summary>
        /// One entry per column. The ID column is ignored with no categories; a column of whole
        /// numbers of at least 1 is an attribute with its largest value as the category count;
        /// any other column is a price variable with no categories. Names are null without a header.
        /// </summary>
        public static void BuildVariableTable(string strFile, CultureInfo culture, ref int[] aiCategories, ref VariableType[] aeTypes, ref string[] astrNames)
        {
            HBRegData.Reader reader = new HBRegData.Reader(strFile, culture);
            int[] aiCounts = reader.Header == null ? null : new int[reader.Header.Length];
            try
            {
                Respondent oRespondent;
                while (reader.ReadNextRespondent(out oRespondent))
                {
                    foreach (Respondent.Task oTask in oRespondent.Tasks)
                    {
                        if (aiCounts == null)
                        {
                            aiCounts = new int[oTask.Variables.Length];
                        }
                        CountCategories(oTask.Variables, aiCounts);
                    }
                }
            }
            finally
            {
                reader.Close();
            }

            aiCounts = aiCounts ?? new int[0];
            astrNames = reader.Header;
            aiCategories = aiCounts.Select((c, i) => i > 0 && c > 0 ? c : 0).ToArray();
            aeTypes = aiCounts.Select((c, i) => i == 0 ? VariableType.IgnoredAttribute : c > 0 ? VariableType.Attribute : VariableType.PriceVariable).ToArray();
        }

        /// <summary>
        /// One included task per position, up to the most rows any respondent has.
        /// </summary>
        public static IEnumerable<TaskInfo> BuildTaskList(string strFile, CultureInfo culture)
        {
            int iMaxTasks = 0;
            HBRegData.Reader reader = new HBRegData.Reader(strFile, culture);
            try
            {
                Respondent oRespondent;
                while (reader.ReadNextRespondent(out oRespondent))
                {
                    iMaxTasks = Math.Max(iMaxTasks, oRespondent.Tasks.Length);
                }
            }
            finally
            {
                reader.Close();
            }
            return Enumerable.Range(1, iMaxTasks).Select(i => new TaskInfo { Label = string.Format("Task {0}", i), Include = true }).ToArray();
        }

        /// <summary>
        /// The next record that is not a blank line; null at the end of the file.
        /// </summary>
        internal static string[] ReadRecord(CSVFileReader reader)
        {
            string[] astrFields;
            while ((astrFields = reader.ReadLine()) != null && astrFields.Length == 0)
            {
            }
            return astrFields;
        }

        /// <summary>
        /// A record is a header when a field after the first holds text that is not a number.
        /// </summary>
        internal static bool IsHeader(string[] astrFields, CultureInfo culture)
        {
            double d;
            return astrFields.Skip(1).Any(s => s.Trim().Length > 0 && !double.TryParse(s, NumberStyles.Float, culture, out d));
        }

        /// <summary>
        /// A blank field is double.Epsilon, the missing value; any other field is a number.
        /// </summary>
        internal static double ParseField(string strField, CultureInfo culture)
        {
            return strField.Trim().Length == 0 ? double.Epsilon : double.Parse(strField, NumberStyles.Float, culture);
        }

        /// <summary>
        /// Folds one row into per-column category counts: a column keeps its largest value while
        /// every value is a whole number of at least 1 and becomes -1 at any other value. Missing
        /// values are passed over, so a column with none present stays 0.
        /// </summary>
        internal static void CountCategories(double[] adValues, int[] aiCategories)
        {
            for (int i = 0; i < adValues.Length && i < aiCategories.Length; i++)
            {
                double d = adValues[i];
                if (d != double.Epsilon && aiCategories[i] >= 0)
                {
                    aiCategories[i] = (d >= 1 && d == Math.Floor(d)) ? Math.Max(aiCategories[i], (int)d) : -1;
                }
            }
        }
    }
}
