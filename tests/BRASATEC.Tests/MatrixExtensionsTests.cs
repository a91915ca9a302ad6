/*
 * Checks the double[][] matrix helpers: Inverse by multiplying back to the identity, Cholesky by
 * rebuilding the matrix from L·Lᵀ, and Kronecker on a small matrix pair and a vector pair.
 */
using System.Linq;
using Xunit;

namespace BRASATEC.Tests
{
    public class MatrixExtensionsTests
    {
        [Fact]
        public void CholeskyIsLowerAndInverseUndoesTheMatrix()
        {
            // A leading zero pivot needs a row swap.
            double[][] a = { new double[] { 0, 2, 1 }, new double[] { 2, 5, 3 }, new double[] { 1, 3, 4 } };
            // Symmetric and positive definite, as Cholesky needs.
            double[][] spd = { new double[] { 4, 2, 2 }, new double[] { 2, 5, 3 }, new double[] { 2, 3, 6 } };

            double[][] inv = a.Inverse();
            double[][] l = spd.Cholesky();

            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    // Row i of a times column j of the inverse must give 1 on the diagonal and 0
                    // elsewhere, to 10 places.
                    Assert.Equal(i == j ? 1 : 0, Enumerable.Range(0, 3).Sum(k => a[i][k] * inv[k][j]), 10);
                    // L times its own transpose must rebuild spd.
                    Assert.Equal(spd[i][j], Enumerable.Range(0, 3).Sum(k => l[i][k] * l[j][k]), 10);
                    // Every entry above L's diagonal is zero.
                    Assert.True(j <= i || l[i][j] == 0);
                }
            }
            // Inverse leaves its input unchanged, including the zero pivot.
            Assert.Equal(0, a[0][0]);
        }

        [Fact]
        public void KroneckerPutsScaledCopiesOfTheSecondInBlocks()
        {
            // A 1×2 matrix with a 2×1 matrix gives a 2×2 matrix: rows [1·1, 2·1] and [1·10, 2·10].
            double[][] k = new[] { new double[] { 1, 2 } }.Kronecker(new[] { new double[] { 1 }, new double[] { 10 } });

            Assert.Equal(new[] { new double[] { 1, 2 }, new double[] { 10, 20 } }, k);
            // For vectors the result is [1·3, 1·4, 2·3, 2·4].
            Assert.Equal(new double[] { 3, 4, 6, 8 }, new double[] { 1, 2 }.Kronecker(new double[] { 3, 4 }));
        }
    }
}
