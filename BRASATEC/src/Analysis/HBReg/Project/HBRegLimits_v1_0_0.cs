namespace BRASATEC.Analysis.HBReg.Project
{
    /// <summary>
    /// Defines the limits for numbers and sizes of various objects, variables and files
    /// within an HB Regression project.
    /// </summary>
    public abstract class HBRegLimits_v1_0_0
    {
        public const int MaxVariables = 1000;
        public const int MaxTasks = 1000;
        public const int MaxCovariates = 1000;

        /// <summary>
        /// Respondent limits differ by license type and are far smaller than the variable, task and
        /// covariate limits.
        /// </summary>
        public const int MaxLabRespondents = 250;

        public const int MaxDemoRespondents = 50;
    }
}
