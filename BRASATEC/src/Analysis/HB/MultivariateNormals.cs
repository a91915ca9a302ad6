using System;

namespace BRASATEC.Analysis.HB
{
    /// <summary>
    /// Standard and multivariate normal draws from a Mersenne Twister, by the Box-Muller method.
    /// </summary>
    public class MultivariateNormals
    {
        private MTRandomGenerator oRandom;
        private bool bHaveSpare;
        private double dSpare;
        private double[] adZ = new double[0];

        public MultivariateNormals(MTRandomGenerator random)
        {
            oRandom = random;
        }

        /// <summary>
        /// A standard normal value. Each Box-Muller pair gives two; the second is kept for the
        /// next call.
        /// </summary>
        public double DrawNormal()
        {
            if (bHaveSpare)
            {
                bHaveSpare = false;
                return dSpare;
            }

            // 1 - u lies in (0, 1], so the logarithm is finite.
            double dRadius = Math.Sqrt(-2.0 * Math.Log(1.0 - oRandom.NextDouble(1.0)));
            double dAngle = oRandom.NextDouble(2.0 * Math.PI);

            dSpare = dRadius * Math.Sin(dAngle);
            bHaveSpare = true;

            return dRadius * Math.Cos(dAngle);
        }

        /// <summary>
        /// Fills adResult with L·z for a vector z of standard normals, a draw from N(0, L·Lᵀ).
        /// </summary>
        public void DrawNormalVector(ref double[] adResult, double[][] aadL)
        {
            if (adZ.Length != aadL.Length)
            {
                adZ = new double[aadL.Length];
            }

            for (int i = 0; i < adZ.Length; i++)
            {
                adZ[i] = DrawNormal();
            }

            for (int i = 0; i < adZ.Length; i++)
            {
                double dSum = 0;

                for (int j = 0; j < adZ.Length; j++)
                {
                    dSum += aadL[i][j] * adZ[j];
                }

                adResult[i] = dSum;
            }
        }

        /// <summary>
        /// Fills adResult with mean + L·z, a draw from N(mean, L·Lᵀ).
        /// </summary>
        public void DrawNormalVector(ref double[] adResult, double[] adMean, double[][] aadL)
        {
            DrawNormalVector(ref adResult, aadL);

            for (int i = 0; i < adResult.Length; i++)
            {
                adResult[i] += adMean[i];
            }
        }
    }
}
