using BRASATEC.Data.Conjoint;

namespace BRASATEC.Analysis.HBReg.Build
{
    /// <summary>
    /// What the build reads of a model: the dependent variable, the constant and the specs.
    /// </summary>
    public interface IBuildModelInfoProvider
    {
        int DependentVariable { get; }
        int VariableSpecCount { get; }
        bool IncludeConstant { get; }
        void GetVariableSpec(int idx, ref int iIndependentVariable, ref AttributeCodingMethod enumCoding);
        string GetVariableSpecID(int idx);
    }
}
