/*
 * A constraint that compares one variable's estimate with zero. Its text joins the variable's
 * label, the comparator's symbol and a literal 0, separated by spaces. The label and the symbol
 * come from helpers on the Constraint base class.
 */
namespace BRASATEC.Data.HBReg
{
    /// <summary>
    /// A single-column estimate kept above or below zero.
    /// </summary>
    public class LinearZeroConstraint : Constraint
    {
        public string Variable { get; set; }
        public ConstraintComparator Comparator { get; set; }

        public override ConstraintType Type
        {
            get
            {
                return ConstraintType.LinearZero;
            }
        }

        public override string ToString(IVariableInfo varinfo, IConstraintDataProvider provider)
        {
            return string.Format("{0} {1} 0", GetVariableLabel(Variable, varinfo, provider), ToSymbol(Comparator));
        }
    }
}
