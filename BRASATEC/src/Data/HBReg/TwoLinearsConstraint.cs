/*
 * A constraint that orders the estimates of two variables. Its text is the first variable's label,
 * the comparator's symbol and the second variable's label, separated by spaces. Both labels are
 * looked up by ID through the same base-class helper, using the same variable info and provider.
 */
namespace BRASATEC.Data.HBReg
{
    /// <summary>
    /// Orders the estimates of two single-column variables.
    /// </summary>
    public class TwoLinearsConstraint : Constraint
    {
        public string Variable1 { get; set; }
        public string Variable2 { get; set; }
        public ConstraintComparator Comparator { get; set; }

        public override ConstraintType Type
        {
            get
            {
                return ConstraintType.TwoLinears;
            }
        }

        public override string ToString(IVariableInfo varinfo, IConstraintDataProvider provider)
        {
            return string.Format("{0} {1} {2}", GetVariableLabel(Variable1, varinfo, provider), ToSymbol(Comparator), GetVariableLabel(Variable2, varinfo, provider));
        }
    }
}
