namespace BRASATEC.Data.HBReg
{
    /// <summary>
    /// Category1's part-worth is at least Category2's. Categories are 0-based: 0 is the first
    /// (reference) category, which has no column.
    /// </summary>
    public class PartWorthConstraint : Constraint
    {
        public string Variable { get; set; }
        public int Category1 { get; set; }
        public int Category2 { get; set; }

        public override ConstraintType Type
        {
            get
            {
                return ConstraintType.PartWorth;
            }
        }

        /// <summary>
        /// Categories are written 1-based, as Build labels the part-worth columns.
        /// </summary>
        public override string ToString(IVariableInfo varinfo, IConstraintDataProvider provider)
        {
            string strLabel = GetVariableLabel(Variable, varinfo, provider);
            return string.Format("{0}_{1} > {0}_{2}", strLabel, Category1 + 1, Category2 + 1);
        }
    }
}
