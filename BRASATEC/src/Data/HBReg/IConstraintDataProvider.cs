using BRASATEC.Data.Conjoint;

namespace BRASATEC.Data.HBReg
{
    /// <summary>
    /// Looks up a model's variable specs by their unique IDs, as constraints name them.
    /// </summary>
    public interface IConstraintDataProvider
    {
        void GetVariableSpec(string id, ref int iIndependentVariable, ref AttributeCodingMethod enumCoding);
        AttributeCodingMethod GetVariableSpecCoding(string id);
        bool ContainsVariableSpec(string id);
        bool IsConstantAvailable { get; }
    }
}
