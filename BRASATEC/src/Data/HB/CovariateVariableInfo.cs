namespace BRASATEC.Data.HB
{
    /// <summary>
    /// One demographic variable offered as a covariate; its position in the alpha matrix's list is
    /// its column in the demographic data.
    /// </summary>
    public class CovariateVariableInfo
    {
        public string Label { get; set; }
        public bool Include { get; set; }
        public CovariateType Type { get; set; }

        /// <summary>
        /// Categories 1..NumCategories of a categorical covariate; unused for a continuous one.
        /// </summary>
        public int NumCategories { get; set; }
    }
}
