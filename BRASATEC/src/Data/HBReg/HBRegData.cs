/*
 * Points a project at its data file and task list, and reads that file back as respondents. The
 * nested Reader looks one record ahead, and OpenDataFile builds it with the settings' culture, so
 * ApplicationSettings must be set first. The task list decides which row positions count.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

using BRASATEC.Application;
using BRASATEC.Data.IO;

namespace BRASATEC.Data.HBReg
{
    /// <summary>
    /// The data file: CSV in the settings' culture, an optional header row, the respondent ID in
    /// the first column and one row per task, a respondent's rows standing together.
    /// </summary>
    public class HBRegData : DirtyEventSource, IData, ITaskListInfo, ISupportErrorQueries
    {
        /// <summary>
        /// Reads a data file one respondent at a time; Convert.DataFile reads through it too.
        /// </summary>
        internal class Reader : IDataFile
        {
            private CSVFileReader oReader;
            private CultureInfo oCulture;
            /// <summary>
            /// This is the record read but not yet handed out, which carries over between calls; it
            /// becomes null once the file is exhausted.
            /// </summary>
            private string[] astrNext;

            public Reader(string strFile, CultureInfo culture)
            {
                oReader = CSVFileReader.Open(strFile, culture);
                oCulture = culture;
                astrNext = Convert.DataFile.ReadRecord(oReader);
                // For example, "ID,Price,Brand" is a header because "Price" is not a number, while
                // "101,2,3" is data and becomes the first row.
                if (astrNext != null && Convert.DataFile.IsHeader(astrNext, culture))
                {
                    Header = astrNext;
                    astrNext = Convert.DataFile.ReadRecord(oReader);
                }
            }

            /// <summary>
            /// The header row; null when the file has none.
            /// </summary>
            public string[] Header { get; private set; }

            /// <summary>
            /// Variables[0] is the ID column: its number, or double.Epsilon when it is not one.
            /// </summary>
            public bool ReadNextRespondent(out Respondent oRespondent)
            {
                oRespondent = null;
                if (astrNext == null)
                {
                    return false;
                }

                string strID = astrNext[0].Trim();
                List<Respondent.Task> lstTasks = new List<Respondent.Task>();
                // Consecutive rows with the same trimmed ID form one respondent, and the same ID
                // appearing again after another ID starts a new respondent.
                while (astrNext != null && astrNext[0].Trim() == strID)
                {
                    double[] adValues = new double[astrNext.Length];
                    // A non-numeric ID such as "R17" keeps its text in RespondentID.
                    if (!double.TryParse(astrNext[0], NumberStyles.Float, oCulture, out adValues[0]))
                    {
                        adValues[0] = double.Epsilon;
                    }
                    for (int i = 1; i < adValues.Length; i++)
                    {
                        // Blank fields become double.Epsilon, and text that is not a number in
                        // this culture makes double.Parse throw.
                        adValues[i] = Convert.DataFile.ParseField(astrNext[i], oCulture);
                    }
                    lstTasks.Add(new Respondent.Task { Variables = adValues });
                    // Reading ahead here ends the loop at an ID change and leaves that row for the
                    // next call.
                    astrNext = Convert.DataFile.ReadRecord(oReader);
                }
                oRespondent = new Respondent { RespondentID = strID, Tasks = lstTasks.ToArray() };
                return true;
            }

            public void Close()
            {
                oReader.Dispose();
            }
        }

        public string DataFile { get; set; }

        /// <summary>
        /// Position i governs row i of every respondent; BuildTaskList makes one entry per
        /// position, labelled "Task n".
        /// </summary>
        public TaskInfo[] TaskInfoList { get; set; }

        [XmlIgnore]
        public IApplicationSettings ApplicationSettings { set { oSettings = value; } }

        private IApplicationSettings oSettings;

        public HBRegData()
        {
            TaskInfoList = new TaskInfo[0];
        }

        public void SetDataFile(string strFile)
        {
            // This uses ordinal comparison, so null and empty count as different, unlike
            // SetDemographicFile.
            if (strFile != DataFile)
            {
                DataFile = strFile;
                SetDirty();
            }
        }

        #region IData Members

        public IDataFile OpenDataFile()
        {
            // The caller owns the returned reader and must Close it.
            return new Reader(DataFile, oSettings.CurrentCulture);
        }

        #endregion

        #region ITaskListInfo Members

        /// <summary>
        /// A position beyond the task list is not included.
        /// </summary>
        public bool GetIncludeTask(int iPosition)
        {
            // Positions are zero-based; with three tasks, position 3 gives false, and a negative
            // position throws.
            return iPosition < TaskInfoList.Length && TaskInfoList[iPosition].Include;
        }

        /// <summary>
        /// Two lines, e.g. "Included: Task 1, Task 2" and "Excluded: Task 3" ("none" when empty).
        /// </summary>
        public string GetSummary(bool bIncludeTitle)
        {
            StringBuilder sb = new StringBuilder();
            if (bIncludeTitle)
            {
                sb.AppendLine("Tasks");
            }
            // Included tasks are listed first and excluded ones second, each in list order.
            foreach (bool bInclude in new bool[] { true, false })
            {
                string[] astrLabels = TaskInfoList.Where(t => t.Include == bInclude).Select(t => t.Label).ToArray();
                sb.AppendLine("{0}: {1}", bInclude ? "Included" : "Excluded", astrLabels.Length > 0 ? string.Join(", ", astrLabels) : "none");
            }
            return sb.ToString();
        }

        #endregion

        #region ISupportErrorQueries Members

        public IEnumerable<ErrorQueryInfo> QueryErrors(object obj = null)
        {
            ErrorQueryList lstErrors = new ErrorQueryList();
            if (string.IsNullOrEmpty(DataFile))
            {
                lstErrors.Add("No data file has been set.");
            }
            else if (!File.Exists(DataFile))
            {
                lstErrors.Add("The data file '{0}' could not be found.", DataFile);
            }
            // This is checked even when the data file is missing, so both errors can appear
            // together.
            if (!TaskInfoList.Any(t => t.Include))
            {
                lstErrors.Add("No tasks are included.");
            }
            return lstErrors;
        }

        #endregion
    }
}
