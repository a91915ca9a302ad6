/*
 * Holds one data column's label, its type and its categories, kept in the order they were added.
 */
using System.Collections.Generic;

namespace BRASATEC.Data.HBReg
{
    /// <summary>
    /// One column of the data file.
    /// </summary>
    public class Variable
    {
        public Variable()
        {
        }

        public Variable(string strLabel, VariableType eType)
        {
            Label = strLabel;
            Type = eType;
        }

        public string Label { get; set; }
        public VariableType Type { get; set; }
        /// <summary>
        /// AddCategory only appends, so the category order is the insertion order. Nothing here
        /// rejects a duplicate label or value.
        /// </summary>
        public List<VariableCategory> Categories = new List<VariableCategory>();

        public void AddCategory(VariableCategory oCategory)
        {
            Categories.Add(oCategory);
        }
    }
}
