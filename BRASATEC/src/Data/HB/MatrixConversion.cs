namespace BRASATEC.Data.HB
{
    /// <summary>
    /// XML holds matrices as jagged arrays; callers read them as rectangular ones.
    /// </summary>
    internal static class MatrixConversion
    {
        /// <summary>
        /// Null stays null; the first row gives the column count.
        /// </summary>
        public static double[,] ToRectangular(double[][] adMatrix)
        {
            if (adMatrix == null)
            {
                return null;
            }
            double[,] adResult = new double[adMatrix.Length, adMatrix.Length == 0 ? 0 : adMatrix[0].Length];
            for (int i = 0; i < adMatrix.Length; i++)
            {
                for (int j = 0; j < adMatrix[i].Length; j++)
                {
                    adResult[i, j] = adMatrix[i][j];
                }
            }
            return adResult;
        }
    }
}
