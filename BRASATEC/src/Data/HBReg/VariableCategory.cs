/*
 * Pairs a category's display label with its numeric value in the data.
 */
namespace BRASATEC.Data.HBReg
{
    public class VariableCategory
    {
        public string Label { get; set; }
        public double Value { get; set; }
    }
}
