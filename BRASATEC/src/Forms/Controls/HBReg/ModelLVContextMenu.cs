/*
 * Declares the callback type for a selection in the model list view, which passes the chosen
 * variable number as an int.
 */
using System.Windows.Forms;
using BRASATEC.Data;
using BRASATEC.Data.HBReg;
using BRASATEC.Application;
using BRASATEC.Analysis.HBReg.Project;
using BRASATEC.Analysis.HBReg.Build;
using BRASATEC.Analysis.HBReg.Utilities;
using BRASATEC.Data.HB;

namespace BRASATEC.Forms.Controls.HBReg
{
    public delegate void ModelListViewSelectionHandler(int iVariable);
}
