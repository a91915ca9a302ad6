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
        public static double[,] ToRectangular(double[][] aadMatrix)
        {
            if (aadMatrix == null)
            {
                return null;
            }
            double[,] aadResult = new double[aadMatrix.Length, aadMatrix.Length == 0 ? 0 : aadMatrix[0].Length];
            for (int i = 0; i < aadMatrix.Length; i++)
            {
                for (int j = 0; j < aadMatrix[i].Length; j++)
                {
                    aadResult[i, j] = aadMatrix[i][j];
                }
            }
            return aadResult;
        }
    }
}
