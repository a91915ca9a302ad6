namespace BRASATEC.Data.HB
{
    public enum AlphaMatrixType
    {
        /// <summary>
        /// Intercept only: no covariates and no custom prior.
        /// </summary>
        None,
        Covariates,
        CovariateFile = Covariates,
        CustomPriorMatrix
    }
}
