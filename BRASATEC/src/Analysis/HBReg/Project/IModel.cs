using BRASATEC.Data;
using BRASATEC.Data.Conjoint;
using BRASATEC.Data.HBReg;
using BRASATEC.Analysis.HBReg.Build;

namespace BRASATEC.Analysis.HBReg.Project
{
    /// <summary>
    /// Defines the public interface to the HB model
    /// </summary>
    public interface IModel : IConstraintDataProvider, IBuildModelInfoProvider
    {
        /// <summary>
        /// Gets or sets the dependent variable to use.
        /// </summary>
        int DependentVariable { get; set; }

        /// <summary>
        /// Gets the number of variable specs.
        /// </summary>
        /// <value>The variable spec count.</value>
        int VariableSpecCount { get; }

        /// <summary>
        /// Adds variables and sets them with default values.
        /// </summary>
        bool AddVariableSpec(int iNumToAdd = 1);

        /// <summary>
        /// Adds a variable with the given values to the list.
        /// </summary>
        /// <param name="iIndependentVariable">The independent variable.</param>
        /// <param name="enumCoding">The coding method.</param>
        bool AddVariableSpec(int iIndependentVariable, AttributeCodingMethod enumCoding);

        /// <summary>
        /// Removes the variable spec at the given index.
        /// </summary>
        /// <param name="idx">The idx.</param>
        bool RemoveVariableSpec(int idx);

        /// <summary>
        /// Removes the empty variable specs.
        /// </summary>
        bool RemoveEmptyVariableSpecs();

        /// <summary>
        /// Swaps the variablespecs at index a and b.
        /// </summary>
        /// <param name="a">The a.</param>
        /// <param name="b">The b.</param>
        bool SwapVariableSpec(int a, int b);

        /// <summary>
        /// Gets the variable spec.
        /// </summary>
        /// <param name="idx">The idx.</param>
        /// <param name="iIndependentVariable">The i independent variable.</param>
        /// <param name="enumCoding">The enum coding.</param>
        void GetVariableSpec(int idx, ref int iIndependentVariable, ref AttributeCodingMethod enumCoding);

        /// <summary>
        /// Gets the variable spec variable.
        /// </summary>
        /// <param name="idx">The idx.</param>
        int GetVariableSpecVariable(int idx);

        /// <summary>
        /// Gets the various spec coding.
        /// </summary>
        /// <param name="idx">The idx.</param>
        AttributeCodingMethod GetVariableSpecCoding(int idx);

        /// <summary>
        /// Sets the given varspec.
        /// </summary>
        /// <param name="idx">The idx.</param>
        /// <param name="iIndependentVariable">The i independent variable.</param>
        /// <param name="enumCoding">The enum coding.</param>
        bool SetVariableSpec(int idx, int iIndependentVariable, AttributeCodingMethod enumCoding);

        /// <summary>
        /// Sets the variable spec variable.
        /// </summary>
        /// <param name="idx">The idx.</param>
        /// <param name="iIndependentVariable">The i independent variable.</param>
        bool SetVariableSpecVariable(int idx, int iIndependentVariable);

        /// <summary>
        /// Sets the variable spec coding.
        /// </summary>
        /// <param name="idx">The idx.</param>
        /// <param name="enumCoding">The enum coding.</param>
        bool SetVariableSpecCoding(int idx, AttributeCodingMethod enumCoding);

        /// <summary>
        /// Gets information about the constraints.
        /// </summary>
        /// <value>The constraint info.</value>
        IConstraintInfo ConstraintInfo { get; }

        /// <summary>
        /// Gets the settings for this model.
        /// </summary>
        IHBProjectSettings Settings { get; }

        /// <summary>
        /// Writes a serialized version of the model.
        /// </summary>
        /// <returns>A serialized version of the model.</returns>
        string SerializeModel();
    }
}
