using BRASATEC.Data.HBReg;

namespace BRASATEC.Analysis.HBReg.Project
{
    /// <summary>
    /// The interface to the model manager.
    /// </summary>
    public interface IModelManager
    {
        /// <summary>
        /// Determines whether a given model is valid based on the variable information given.
        /// </summary>
        /// <param name="iVariable">The i variable.</param>
        /// <param name="varinfo">The varinfo.</param>
        /// <param name="astrErrors">The astr errors.</param>
        /// <returns>
        ///   <c>true</c> if the specified i variable is model valid; otherwise, <c>false</c>.
        /// </returns>
        bool IsModelValid(int iVariable, IVariableInfo varinfo, ref string[] astrErrors);
        /// <summary>
        /// Gets the model object representing the given dependent variable. 
        /// If the model doesn't exist, yet, it will be created. Use the ReadOnly property if you don't want an 
        /// empty projects created.
        /// </summary>
        /// <param name="iVariable">The i variable.</param>
        /// <param name="varinfo">The varinfo.</param>
        /// <param name="bReadOnly">if set to <c>true</c> [b read only].</param>
        IModel GetModel(int iVariable, IVariableInfo varinfo, bool bReadOnly);
    }

    /// <summary>
    /// Handles model events
    /// </summary>
    public delegate void ModelEventHandler(IModel IModel);
}
