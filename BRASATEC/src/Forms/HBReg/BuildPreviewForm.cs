/*
 * Shows a build's data one respondent at a time in a read-only grid. Initialize sets up one column
 * per variable label plus a Response column, draws borders between variable groups, opens a Build
 * and shows the first respondent it returns. Initialize must run before the toolbar buttons are
 * used. Next asks the Build for further respondents only when the cache does not already hold one
 * at that index. Both caches are keyed by position, so Previous and any revisited index come
 * straight from them without calling the Build again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using FarPoint.Win;
using FarPoint.Win.Spread;
using FarPoint.Win.Spread.CellType;
using BRASATEC.Analysis.HBReg.Build;
using BRASATEC.Analysis.HBReg.Project;
using BRASATEC.Data.HBReg;

namespace BRASATEC.Forms.HBReg
{
    public partial class BuildPreviewForm : Form
    {
        private IData Data;
        private IVariableInfo VariableInfo;
        private IModel Model;
        private Build Build;
        /// <summary>
        /// Both caches use the same position keys and are always written together, so a key in
        /// dicRespIDs always has a matching entry in dicRespData.
        /// </summary>
        private Dictionary<int, string> dicRespIDs = new Dictionary<int, string>();
        private Dictionary<int, double[,]> dicRespData = new Dictionary<int, double[,]>();
        /// <summary>
        /// Position of the respondent on screen; 0 is the first respondent Initialize loaded.
        /// </summary>
        private int iRespondentIdx = 0;
        /// <summary>
        /// Limit read from the license; tsbtNext_Click compares the number of cached respondents
        /// against it before it fetches another.
        /// </summary>
        private int iNumLicensedRespondents;

        public BuildPreviewForm()
        {
            InitializeComponent();

            sheetData.GrayAreaBackColor = SystemColors.AppWorkspace;
            // Names the row-header column, which LoadData fills with 1-based task numbers.
            sheetData.SheetCorner.Cells[0, 0].Text = "Task";
        }

        public Boolean Initialize(BRASATEC.Application.Licensing.ILicense license,
                               IModel model,
                               IData datainfo,
                               IVariableInfo varinfo,
                               BRASATEC.Data.IDemographicData demoinfo,
                               ITaskListInfo taskfilter,
                               BRASATEC.Data.IRespondentFilterInfo respfilters)
        {
            try
            {
                Data = datainfo;
                VariableInfo = varinfo;
                Model = model;

                iNumLicensedRespondents = license.GetLimit("MaxRespondents");

                NumberCellType p_NumberCellType = new NumberCellType();
                p_NumberCellType.DecimalPlaces = 3;
                p_NumberCellType.FixedPoint = false;

                // Each label gets its own column, and one more column is added for Response; for
                // example, 4 labels give columns 0 to 3 plus Response at column 4.
                String[] variable_labels = Build.CreateVariableLabelList(VariableInfo, Model);

                sheetData.ColumnCount = variable_labels.Length + 1;
                for (int i = 0; i < variable_labels.Length; i++)
                {
                    sheetData.Columns[i].CellType = p_NumberCellType;
                    sheetData.ColumnHeader.Cells.Get(0, i).Value = variable_labels[i];
                    // Keeps the width between 100 and 150: a preferred width of 80 becomes 100,
                    // and one of 200 becomes 150.
                    sheetData.Columns[i].Width = Math.Max(Math.Min(sheetData.Columns[i].GetPreferredWidth(), 150), 100);
                }
                sheetData.Columns[variable_labels.Length].CellType = p_NumberCellType;
                sheetData.ColumnHeader.Cells.Get(0, variable_labels.Length).Value = "Response";
                sheetData.Columns[variable_labels.Length].Width = Math.Max(Math.Min(sheetData.Columns[variable_labels.Length].GetPreferredWidth(), 150), 100);

                LineBorder p_LineBorder_divider = new LineBorder(Color.Black, 1, false, false, true, false);
                LineBorder p_LineBorder_group = new LineBorder(Color.Black, 1, true, false, false, false);
                LineBorder p_LineBorder_fix = new LineBorder(Color.Black, 1, true, false, true, false);
                // iColIdx is the running total of group sizes, so iColIdx - 1 is the last column
                // of the current group and iColIdx is the first column after it. This needs the
                // group sizes to add up to no more than the label count, so the final border falls
                // on the Response column. For example, groups [3,1] give column 2 the divider
                // border, column 3 the fix border and column 4 the group border.
                int iColIdx = 0;
                foreach (int iGroup in Build.CreateVariableGroupList(VariableInfo, Model))
                {
                    iColIdx += iGroup;
                    if (iGroup > 1)
                    {
                        sheetData.Columns[iColIdx - 1].Border = p_LineBorder_divider;
                    }
                    else
                    {
                        sheetData.Columns[iColIdx - 1].Border = p_LineBorder_fix;
                    }
                    sheetData.Columns[iColIdx].Border = p_LineBorder_group;
                }

                Build = Build.Open(Data, demoinfo, taskfilter, respfilters, null, varinfo, model, null);

                if (Build == null)
                {
                    throw new Exception("The data file could not be opened.");
                }

                string strRespID = string.Empty;
                double[,] aadData = null;
                // Respondents that come back Invalid are skipped; any other non-Success result
                // means no respondent is available.
                BuildRespondentResponse response = Build.GetNextRespondent(ref strRespID, ref aadData);
                while (response == BuildRespondentResponse.Invalid)
                {
                    response = Build.GetNextRespondent(ref strRespID, ref aadData);
                }
                if (response != BuildRespondentResponse.Success)
                {
                    throw new Exception("The data file did not contain any respondents.");
                }
                dicRespIDs[0] = strRespID;
                dicRespData[0] = aadData;

                // Previous starts disabled because index 0 has nothing before it.
                tsbtPrevious.Enabled = false;
                tsbtNext.Enabled = true;
                LoadData(strRespID, aadData);
                return true;
            }
            catch (Exception e)
            {
                // When setup fails, the form is left showing nothing, and false tells the caller
                // about the failure.
                MessageBox.Show(e.Message, "Build Preview", MessageBoxButtons.OK, MessageBoxIcon.Information);
                tslRespondent.Text = "No respondent selected";
                tsbtPrevious.Enabled = false;
                tsbtNext.Enabled = false;
                return false;
            }
        }

        private void LoadData(String strRespID, double[,] aadData)
        {
            // A null or zero-row matrix still shows the respondent's ID but clears the grid.
            if ((aadData != null) && (aadData.GetLength(0) > 0))
            {
                tslRespondent.Text = string.Format("Respondent: {0}", strRespID);
                sheetData.RowCount = aadData.RowCount();
                for (int i = 0; i < sheetData.RowCount; i++)
                {
                    // Odd rows are tinted to band the tasks, and row headers count from 1.
                    if (i % 2 == 1)
                    {
                        sheetData.Rows[i].BackColor = Color.Azure;
                    }
                    sheetData.RowHeader.Cells.Get(i, 0).Value = string.Format("{0}", i + 1);
                    for (int j = 0; j < aadData.ColumnCount(); j++)
                    {
                        sheetData.Cells[i, j].Value = aadData[i, j];
                    }
                }
            }
            else
            {
                tslRespondent.Text = string.Format("Respondent: {0} - No qualifying data found", strRespID);
                sheetData.RowCount = 0;
            }
        }

        /// <summary>
        /// The button is only enabled when iRespondentIdx &gt; 0, so index - 1 is always already
        /// cached.
        /// </summary>
        private void tsbtPrevious_Click(object sender, EventArgs e)
        {
            iRespondentIdx--;
            LoadData(dicRespIDs[iRespondentIdx], dicRespData[iRespondentIdx]);
            tsbtPrevious.Enabled = iRespondentIdx > 0;
        }

        private void tsbtNext_Click(object sender, EventArgs e)
        {
            // The index is moved forward first; each branch that fails moves it back, so it stays
            // on a cached respondent.
            iRespondentIdx++;
            if (dicRespIDs.ContainsKey(iRespondentIdx))
            {
                LoadData(dicRespIDs[iRespondentIdx], dicRespData[iRespondentIdx]);
            }
            else if (dicRespIDs.Count <= iNumLicensedRespondents)
            {
                try
                {

                    string strRespID = string.Empty;
                    double[,] aadData = null;
                    // This uses the same loop as Initialize to skip Invalid respondents.
                    BuildRespondentResponse response = Build.GetNextRespondent(ref strRespID, ref aadData);
                    while (response == BuildRespondentResponse.Invalid)
                    {
                        response = Build.GetNextRespondent(ref strRespID, ref aadData);
                    }
                    if (response == BuildRespondentResponse.Success)
                    {
                        dicRespIDs[iRespondentIdx] = strRespID;
                        dicRespData[iRespondentIdx] = aadData;
                        LoadData(strRespID, aadData);
                    }
                    else
                    {
                        MessageBox.Show("There are no more respondents.", "Build Preview", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        // LoadData is not called here, so the grid keeps showing the last
                        // respondent, and moving the index back keeps it matched to that
                        // respondent.
                        iRespondentIdx--;
                    }
                }
                catch (Exception p_Exception)
                {
                    MessageBox.Show(p_Exception.Message, "Build Preview", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    iRespondentIdx--;
                }
            }
            else
            {
                MessageBox.Show("Your license does not allow the loading of additional respondents.", "Build Preview", MessageBoxButtons.OK, MessageBoxIcon.Information);
                iRespondentIdx--;
            }
            // Recalculated after every branch, because the index may have been moved back.
            tsbtPrevious.Enabled = iRespondentIdx > 0;
        }
    }
}
