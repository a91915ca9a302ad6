/*
 * Exposes whether constraints apply and reads each one by position.
 */
namespace BRASATEC.Data.HBReg
{
    public interface IConstraintInfo
    {
        bool Enabled { get; }
        int ConstraintCount { get; }
        Constraint GetConstraint(int idx);
    }
}
