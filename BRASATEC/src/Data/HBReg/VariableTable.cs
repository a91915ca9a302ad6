/*
 * Keeps the list of column variables and answers label and category queries by 0-based index. It
 * reports an error when the table is empty. AddVariable and SetVariableType mark the table dirty,
 * and a type change also raises VariableTypeChanged with the column index and the new type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using BRASATEC.Application;

namespace BRASATEC.Data.HBReg
{
    /// <summary>
    /// The data file's variables, one per column.
    /// </summary>
    public class VariableTable : DirtyEventSource, IVariableInfo, ISupportErrorQueries
    {
        public List<Variable> Variables = new List<Variable>();

        /// <summary>
        /// Appends only, so the new variable's index equals the count before the call.
        /// </summary>
        public void AddVariable(Variable oVariable)
        {
            Variables.Add(oVariable);
            SetDirty();
        }

        public void SetVariableType(int iVariable, VariableType eType)
        {
            // Only a real change marks the table dirty and notifies listeners. Setting the type a
            // column already has does nothing.
            if (Variables[iVariable].Type != eType)
            {
                Variables[iVariable].Type = eType;
                SetDirty();
                if (VariableTypeChanged != null)
                    VariableTypeChanged(iVariable, eType);
            }
        }

        #region IVariableInfo Members

        public string GetVariableLabel(int iVariable)
        {
            return Variables[iVariable].Label;
        }

        public IEnumerable<string> GetVariableCategoryLabels(int iVariable)
        {
            // The projection is lazy, so the labels reflect the categories as they stand when the
            // caller enumerates them.
            return Variables[iVariable].Categories.Select(c => c.Label);
        }

        public IEnumerable<double> GetVariableCategoryValues(int iVariable)
        {
            return Variables[iVariable].Categories.Select(c => c.Value);
        }

        public int GetVariableCategoryCount(int iVariable)
        {
            return Variables[iVariable].Categories.Count;
        }

        public event VariableTypeChangedHandler VariableTypeChanged;

        #endregion

        #region ISupportErrorQueries Members

        public IEnumerable<ErrorQueryInfo> QueryErrors(object obj = null)
        {
            ErrorQueryList lstErrors = new ErrorQueryList();
            // An empty table is the only condition reported. A table with at least one variable
            // yields an empty list.
            if (Variables.Count == 0)
            {
                lstErrors.Add("The variable table has no variables.");
            }
            return lstErrors;
        }

        #endregion
    }
}
