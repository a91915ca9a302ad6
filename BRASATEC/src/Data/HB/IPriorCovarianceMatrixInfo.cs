namespace BRASATEC.Data.HB
{
    public interface IPriorCovarianceMatrixInfo
    {
        /// <summary>
        /// The custom prior covariance matrix, or null when none is set.
        /// </summary>
        double[,] GetPriorCovarianceMatrix();
    }
}
