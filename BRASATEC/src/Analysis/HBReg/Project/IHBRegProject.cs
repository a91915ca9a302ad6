using System.Linq;
using BRASATEC.Data;
using BRASATEC.Data.HBReg;
using BRASATEC.Application;
using BRASATEC.Analysis.HBReg.Utilities;

namespace BRASATEC.Analysis.HBReg.Project
{
    /// <summary>
    /// The public interface to the HBReg project. Use this class to set up the options for an HB run.
    /// </summary>
    public interface IHBRegProject : IProject, ISupportErrorQueries, ISupportDirtyEvents
    {
        /// <summary>
        /// True if the UI should load with data from the project.
        /// </summary>
        /// <remarks>While it is true, the project's SetDirty does nothing. It's also a convenient place to store a state that several parts of the interface can share.</remarks>
        bool InitializingUI { get; set; }

        /// <summary>
        /// Gets the IData for this project.
        /// </summary>
        IData DataInfo { get; }

        /// <summary>
        /// Gets the optional demographic data.
        /// </summary>
        IDemographicData DemographicData { get; }

        /// <summary>
        /// Gets the variable information for this project.
        /// </summary>
        IVariableInfo VariableInfo { get; }

        /// <summary>
        /// Gets the task list information for this project.
        /// </summary>
        ITaskListInfo TaskListInfo { get; }

        /// <summary>
        /// If true the project wil filter on the respondent filter info.
        /// </summary>
        bool UseRespondentFilter { get; set; }

        /// <summary>
        /// Gets the respondent filter info for this project.
        /// </summary>
        IRespondentFilterInfo RespondentFilterInfo { get; }

        /// <summary>
        /// Gets the object that manages models.
        /// </summary>
        IModelManager ModelManager { get; }

        /// <summary>
        /// Provides access to the in-memory version of the UtilityInfo
        /// </summary>
        IUtilityManager UtilityManager { get; }

        /// <summary>
        /// Gets a class that assists with translating variable numbers to covariate numbers.
        /// </summary>
        ICovariateInfoProvider CovariateInfoProvider { get; }
    }
}
