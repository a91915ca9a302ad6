/*
 * Writes coded build data to a delimited text file. The header lists Respondent, Task, one label
 * per coded column and Response. Each line after it holds one included task: the respondent ID, a
 * one-based task counter, the coded values and the dependent value. Numbers and separators follow
 * the application's current culture. Respondents are read through a Build opened without an alpha
 * matrix, so no covariate coding is done.
 */
using System.Collections.Generic;
using System.Text;
using System.IO;
using BRASATEC.Application;
using BRASATEC.Application.Licensing;
using BRASATEC.Data.HBReg;
using BRASATEC.Analysis.HBReg;
using BRASATEC.Analysis.HBReg.Build;
using BRASATEC.Data.IO;

namespace BRASATEC.Analysis.HBReg.Build
{
    public static class BuildExport
    {
        public static void Export(string strFile, BRASATEC.Data.HBReg.IData data, BRASATEC.Data.IDemographicData demographics,
            BRASATEC.Data.HBReg.ITaskListInfo tasklist, BRASATEC.Data.IRespondentFilterInfo respfilters,
            BRASATEC.Data.HBReg.IVariableInfo varinfo, IBuildModelInfoProvider model, ILicense license, IApplicationSettings appsettings,
            IProgressMeter progress)
        {
            // The file is overwritten rather than appended to, and written as UTF-8.
            using (System.IO.StreamWriter oWriter = new StreamWriter(strFile, false, Encoding.UTF8))
            {
                List<string> arLine = new List<string>();
                arLine.Add("Respondent");
                arLine.Add("Task");
                // The header uses the same label list that defines the coded columns, so it lines
                // up with the values written below.
                arLine.AddRange(Build.CreateVariableLabelList(varinfo, model));
                arLine.Add("Response");
                oWriter.WriteLine(CSVFile.FormatLine(arLine, appsettings.CurrentCulture, true));

                using (Build oBuild = Build.Open(data, demographics,
                    tasklist, respfilters, null, varinfo, model, progress))
                {
                    BuildRespondent oResp = oBuild.GetNextRespondent();
                    int iRespCounter = 0;
                    int iMaxRespondents = license.GetLimit("MaxRespondents");
                    while (oResp != null)
                    {
                        // Filtered respondents and those without included tasks have X null and
                        // write nothing.
                        if (oResp.X != null)
                        {
                            if (oResp.X.RowCount() > 0)
                            {
                                for (int m = 0; m < oResp.X.RowCount(); m++)
                                {
                                    // The task number counts included tasks only, so it can differ
                                    // from the task's position in the data file when the task list
                                    // skips tasks.
                                    oWriter.Write("{0}{2}{1}{2}", oResp.ID, m + 1, appsettings.CurrentCulture.TextInfo.ListSeparator);
                                    for (int n = 0; n < oResp.X.ColumnCount(); n++)
                                    {
                                        oWriter.Write("{0}{1}", oResp.X[m][n].ToString(appsettings.CurrentCulture), appsettings.CurrentCulture.TextInfo.ListSeparator);
                                    }
                                    oWriter.WriteLine("{0}", oResp.Y[m].ToString(appsettings.CurrentCulture));
                                }
                                iRespCounter++;
                                // Only respondents that produced rows count toward the license
                                // limit.
                                if (iRespCounter >= iMaxRespondents) { break; }
                            }
                        }
                        oResp = oBuild.GetNextRespondent();
                    }
                }
            }
        }
    }
}
