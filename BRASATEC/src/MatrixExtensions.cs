/*
 * Extension helpers for matrices held as jagged double[][] or rectangular double[,] arrays, and
 * for vectors. They cover shape queries, concatenation, copying, allocation, zeroing, inversion,
 * Cholesky factorization, matrix-vector products and Kronecker products. Inverse builds on Copy
 * and AllocateMatrix, and Kronecker builds on RowCount, ColumnCount and AllocateMatrix. For jagged
 * matrices, the column count is taken from the first row alone.
 */
using System;

namespace BRASATEC
{
    /// <summary>
    /// Matrix helpers on jagged (double[][]) and rectangular (double[,]) arrays.
    /// </summary>
    public static class MatrixExtensions
    {
        public static int RowCount(this double[][] aadMatrix)
        {
            return aadMatrix.Length;
        }

        public static int RowCount(this double[,] aadMatrix)
        {
            return aadMatrix.GetLength(0);
        }

        /// <summary>
        /// The length of the first row; 0 for a matrix with no rows.
        /// </summary>
        public static int ColumnCount(this double[][] aadMatrix)
        {
            return aadMatrix.Length == 0 ? 0 : aadMatrix[0].Length;
        }

        public static int ColumnCount(this double[,] aadMatrix)
        {
            return aadMatrix.GetLength(1);
        }

        /// <summary>
        /// A one-row matrix holding the row with the value appended as its last column.
        /// </summary>
        public static double[,] ConcatColumn(this double[] adRow, double dValue)
        {
            // The result has one row and one more column than the input. For example, [1, 2] with
            // 9 gives [[1, 2, 9]].
            double[,] aadResult = new double[1, adRow.Length + 1];

            for (int j = 0; j < adRow.Length; j++)
            {
                aadResult[0, j] = adRow[j];
            }

            aadResult[0, adRow.Length] = dValue;

            return aadResult;
        }

        /// <summary>
        /// The rows of top followed by the rows of bottom; both have the same column count.
        /// </summary>
        public static double[,] ConcatRows(this double[,] aadTop, double[,] aadBottom)
        {
            int iTopRows = aadTop.RowCount();
            // The column count comes from the top matrix alone, so the bottom must be exactly as
            // wide.
            double[,] aadResult = new double[iTopRows + aadBottom.RowCount(), aadTop.ColumnCount()];

            for (int i = 0; i < iTopRows; i++)
            {
                for (int j = 0; j < aadTop.ColumnCount(); j++)
                {
                    aadResult[i, j] = aadTop[i, j];
                }
            }

            for (int i = 0; i < aadBottom.RowCount(); i++)
            {
                for (int j = 0; j < aadBottom.ColumnCount(); j++)
                {
                    aadResult[iTopRows + i, j] = aadBottom[i, j];
                }
            }

            return aadResult;
        }

        public static double[][] Copy(this double[][] aadMatrix)
        {
            double[][] aadResult = new double[aadMatrix.Length][];

            for (int i = 0; i < aadMatrix.Length; i++)
            {
                // Each row is cloned, so later writes to the copy leave the original's rows
                // untouched.
                aadResult[i] = (double[])aadMatrix[i].Clone();
            }

            return aadResult;
        }

        /// <summary>
        /// A square rows × rows matrix.
        /// </summary>
        public static T[][] AllocateMatrix<T>(this int iRows)
        {
            return iRows.AllocateMatrix<T>(iRows);
        }

        public static T[][] AllocateMatrix<T>(this int iRows, int iColumns)
        {
            // Every row is a separate array of default(T), so a double matrix starts all zeros.
            T[][] aaResult = new T[iRows][];

            for (int i = 0; i < iRows; i++)
            {
                aaResult[i] = new T[iColumns];
            }

            return aaResult;
        }

        public static void InitializeZero(this double[] adVector)
        {
            Array.Clear(adVector, 0, adVector.Length);
        }

        public static void InitializeZero(this double[][] aadMatrix)
        {
            foreach (double[] adRow in aadMatrix)
            {
                adRow.InitializeZero();
            }
        }

        /// <summary>
        /// The inverse of a square matrix by Gauss-Jordan elimination with partial pivoting.
        /// The matrix itself is left unchanged.
        /// </summary>
        public static double[][] Inverse(this double[][] aadMatrix)
        {
            // Example: [[0,2],[1,0]]. For column 0, row 1 is the pivot; after the swap the work
            // matrix is [[1,0],[0,2]]. For column 1, the pivot 2 scales its row by 0.5, so the
            // result is [[0,1],[0.5,0]].
            int n = aadMatrix.Length;
            // All elimination runs on this copy, which is why the caller's matrix is left
            // unchanged.
            double[][] aadWork = aadMatrix.Copy();
            double[][] aadResult = n.AllocateMatrix<double>();

            for (int i = 0; i < n; i++)
            {
                // The result starts as the identity. The same row operations that turn the work
                // matrix into the identity turn this matrix into the inverse.
                aadResult[i][i] = 1;
            }

            for (int iColumn = 0; iColumn < n; iColumn++)
            {
                int iPivot = iColumn;

                // Picks the row at or below the diagonal with the largest absolute value in this
                // column, which limits rounding error.
                for (int i = iColumn + 1; i < n; i++)
                {
                    if (Math.Abs(aadWork[i][iColumn]) > Math.Abs(aadWork[iPivot][iColumn]))
                    {
                        iPivot = i;
                    }
                }

                // Only an exact zero pivot counts as singular here; a very small pivot is still
                // used.
                if (aadWork[iPivot][iColumn] == 0)
                {
                    throw new InvalidOperationException("The matrix is singular and cannot be inverted.");
                }

                // Rows are swapped in both matrices together so that they stay in step. Swapping
                // the row references is enough for jagged arrays.
                double[] adSwap = aadWork[iPivot];
                aadWork[iPivot] = aadWork[iColumn];
                aadWork[iColumn] = adSwap;
                adSwap = aadResult[iPivot];
                aadResult[iPivot] = aadResult[iColumn];
                aadResult[iColumn] = adSwap;

                // Scales the pivot row so that its diagonal entry becomes 1.
                double dScale = 1.0 / aadWork[iColumn][iColumn];

                for (int j = 0; j < n; j++)
                {
                    aadWork[iColumn][j] *= dScale;
                    aadResult[iColumn][j] *= dScale;
                }

                // Clears this column in every other row, above and below the pivot. Rows whose
                // entry is already zero are skipped.
                for (int i = 0; i < n; i++)
                {
                    double dFactor = aadWork[i][iColumn];

                    if (i == iColumn || dFactor == 0)
                    {
                        continue;
                    }

                    for (int j = 0; j < n; j++)
                    {
                        aadWork[i][j] -= dFactor * aadWork[iColumn][j];
                        aadResult[i][j] -= dFactor * aadResult[iColumn][j];
                    }
                }
            }

            return aadResult;
        }

        /// <summary>
        /// The lower-triangular L with L·Lᵀ equal to the symmetric positive-definite matrix.
        /// </summary>
        public static double[][] Cholesky(this double[][] aadMatrix)
        {
            // Example: [[4,2],[2,5]] gives L00 = 2, L10 = 2/2 = 1 and L11 = sqrt(5 − 1) = 2, so L
            // = [[2,0],[1,2]].
            int n = aadMatrix.Length;
            double[][] aadL = n.AllocateMatrix<double>();

            for (int i = 0; i < n; i++)
            {
                for (int j = 0; j <= i; j++)
                {
                    // Only entries on or below the diagonal are read, so the upper triangle of the
                    // input is never consulted.
                    double dSum = aadMatrix[i][j];

                    for (int k = 0; k < j; k++)
                    {
                        dSum -= aadL[i][k] * aadL[j][k];
                    }

                    if (i == j)
                    {
                        // A diagonal sum of zero or less means the matrix is not positive
                        // definite. This covers semidefinite input as well.
                        if (dSum <= 0)
                        {
                            throw new InvalidOperationException("The matrix is not positive definite.");
                        }

                        aadL[i][i] = Math.Sqrt(dSum);
                    }
                    else
                    {
                        aadL[i][j] = dSum / aadL[j][j];
                    }
                }
            }

            return aadL;
        }

        public static double[] Multiply(this double[][] aadMatrix, double[] adVector)
        {
            double[] adResult = new double[aadMatrix.Length];

            for (int i = 0; i < aadMatrix.Length; i++)
            {
                double dSum = 0;
                double[] adRow = aadMatrix[i];

                // The vector's length sets how many entries of each row are used. The result has
                // one entry per matrix row.
                for (int j = 0; j < adVector.Length; j++)
                {
                    dSum += adRow[j] * adVector[j];
                }

                adResult[i] = dSum;
            }

            return adResult;
        }

        /// <summary>
        /// The Kronecker product: block (i, j) of the result is a[i][j]·b.
        /// </summary>
        public static double[][] Kronecker(this double[][] aadA, double[][] aadB)
        {
            int iBRows = aadB.RowCount(), iBColumns = aadB.ColumnCount();
            // An r×c matrix with a p×q matrix gives an rp×cq result. For example, 2×2 with 2×3
            // gives 4×6.
            double[][] aadResult = (aadA.RowCount() * iBRows).AllocateMatrix<double>(aadA.ColumnCount() * iBColumns);

            for (int i = 0; i < aadA.RowCount(); i++)
            {
                for (int j = 0; j < aadA.ColumnCount(); j++)
                {
                    for (int k = 0; k < iBRows; k++)
                    {
                        for (int l = 0; l < iBColumns; l++)
                        {
                            // Entry b[k][l] of block (i, j) lands at row i·p + k and column j·q +
                            // l. In the 2×2 with 2×3 example, a[1][0]·b[1][2] lands at (3, 2).
                            aadResult[i * iBRows + k][j * iBColumns + l] = aadA[i][j] * aadB[k][l];
                        }
                    }
                }
            }

            return aadResult;
        }

        /// <summary>
        /// The Kronecker product of two vectors: a[0]·b, then a[1]·b, and so on.
        /// </summary>
        public static double[] Kronecker(this double[] adA, double[] adB)
        {
            double[] adResult = new double[adA.Length * adB.Length];

            for (int i = 0; i < adA.Length; i++)
            {
                for (int j = 0; j < adB.Length; j++)
                {
                    // For example, [1, 2] with [3, 4] gives [3, 4, 6, 8].
                    adResult[i * adB.Length + j] = adA[i] * adB[j];
                }
            }

            return adResult;
        }
    }
}
