namespace BRASATEC.Data.HB
{
    public class PriorCovarianceMatrix : IPriorCovarianceMatrixInfo
    {
        public bool Enabled { get; set; }

        /// <summary>
        /// The custom prior covariance matrix by rows, as XML holds it; null when none is set.
        /// </summary>
        public double[][] Matrix { get; set; }

        #region IPriorCovarianceMatrixInfo Members

        public double[,] GetPriorCovarianceMatrix()
        {
            return MatrixConversion.ToRectangular(Matrix);
        }

        #endregion
    }
}
