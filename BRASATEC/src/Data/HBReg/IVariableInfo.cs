using System.Collections.Generic;

namespace BRASATEC.Data.HBReg
{
    /// <summary>
    /// Labels and categories of the data file's variables, by 0-based column number.
    /// </summary>
    public interface IVariableInfo
    {
        string GetVariableLabel(int iVariable);
        IEnumerable<string> GetVariableCategoryLabels(int iVariable);
        IEnumerable<double> GetVariableCategoryValues(int iVariable);
        int GetVariableCategoryCount(int iVariable);
        event VariableTypeChangedHandler VariableTypeChanged;
    }
}
