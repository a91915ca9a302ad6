/*
 * Creates project parameters for a new HB regression project from a .csv data file. It records the
 * file, scans it to build one variable per column with numbered placeholder category labels, and
 * then builds the task list from the same file. An optional status object shows progress while
 * this runs, and any failure reaches the caller.
 */
using System;
using System.IO;
using System.Linq;
using System.ComponentModel;

using BRASATEC.Data.HBReg;
using BRASATEC.Data.IO;
using BRASATEC.Data.HBReg.Convert;
using BRASATEC.Application;

namespace BRASATEC.Analysis.HBReg.Project
{
    /// <summary>
    /// Helper class for creating project parameters from comma-separated value (CSV)
    /// file formats.
    /// </summary>
    class CSVImport
    {
        /// <summary>
        /// IStatus may be null and is then skipped. IAppSettings is dereferenced without a check,
        /// so it must be supplied.
        /// </summary>
        public static HBRegProjectParams_v1_0_0 Import(string strDataFile,
            IStatus IStatus, IInterfaceRequest IRequest, IApplicationSettings IAppSettings)
        {
            HBRegProjectParams_v1_0_0 csvSettings = new HBRegProjectParams_v1_0_0();

            try
            {
                if (IStatus != null)
                {
                    IStatus.Begin();
                    IStatus.SetPosition(0, "Creating a new project, please wait...");
                }

                // The extension is compared case-insensitively, so ".CSV" is accepted; any other
                // extension ends in the "data file is invalid" exception.
                if (string.Compare(Path.GetExtension(strDataFile), ".csv", true) == 0)
                {
                    csvSettings.HBRegData.SetDataFile(strDataFile);

                    int[] aiCategories = null;
                    VariableType[] aeTypeList = null;
                    String[] astrNames = null;

                    // Fills the three arrays by reference with one entry per column. astrNames may
                    // stay null, in which case labels fall back to "Variable 1", "Variable 2" and
                    // so on.
                    DataFile.BuildVariableTable(csvSettings.HBRegData.DataFile, IAppSettings.CurrentCulture, ref aiCategories, ref aeTypeList, ref astrNames);

                    for (int nField = 0; nField < aiCategories.Length; nField++)
                    {
                        string strLabel = string.Format("Variable {0}", nField + 1);

                        if (astrNames != null)
                        {
                            strLabel = astrNames[nField];
                        }

                        Variable variable = new Variable(strLabel, aeTypeList[nField]);

                        // Adds as many categories as the scan counted for this column, each with
                        // value 0.0. For example, a count of 3 gives "Category 1" to "Category 3".
                        for (int nCategory = 0; nCategory < aiCategories[nField]; nCategory++)
                        {
                            variable.AddCategory(new VariableCategory
                            {
                                Label = string.Format("Category {0}", nCategory + 1),
                                Value = 0.0
                            });
                        }

                        csvSettings.VariableTable.AddVariable(variable);
                    }

                    // A second pass over the same data file, using the same culture as the
                    // variable scan.
                    csvSettings.HBRegData.TaskInfoList = DataFile.BuildTaskList(csvSettings.HBRegData.DataFile, IAppSettings.CurrentCulture).ToArray();
                }
                else
                {
                    throw new Exception("The data file is invalid.");
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // End also runs when an exception occurs, so the status display is closed on
                // failure.
                if (IStatus != null)
                {
                    IStatus.End();
                }
            }

            return csvSettings;
        }
    }
}
