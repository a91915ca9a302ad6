/*
 * Constraint.ToSymbol prints GreaterThan as '>' and any other value as '<'.
 */
namespace BRASATEC.Data.HBReg
{
    public enum ConstraintComparator
    {
        GreaterThan,
        LessThan
    }
}
