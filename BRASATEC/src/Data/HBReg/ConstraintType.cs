/*
 * These are the kinds of constraint that Constraint.Type reports.
 */
namespace BRASATEC.Data.HBReg
{
    public enum ConstraintType
    {
        PartWorth,
        LinearZero,
        TwoLinears
    }
}
