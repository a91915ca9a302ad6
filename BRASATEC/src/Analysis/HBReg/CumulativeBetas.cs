namespace BRASATEC.Analysis.HBReg
{
    /// <summary>
    /// Running sums of each respondent's saved R², betas and squared betas, for averages
    /// without keeping every draw.
    /// </summary>
    internal interface ICumulativeBetas
    {
        /// <summary>
        /// Adds one draw; bInitial instead starts the respondent's sums afresh without counting it.
        /// </summary>
        void Add(int iRespondent, double dR2, double[] adBeta, bool bInitial);
        /// <summary>
        /// The averages of R², beta and beta² over the counted draws, copied into the caller's
        /// arrays.
        /// </summary>
        void GetAverage(int iRespondent, ref double dR2, ref double[] adMean, ref double[] adSecondMoment);
    }

    internal class CumulativeBetas : ICumulativeBetas
    {
        private int[] aiCount;
        private double[] adSumR2;
        private double[][] aadSumBeta;
        private double[][] aadSumBeta2;

        private CumulativeBetas(int iRespondents, int iVariables)
        {
            aiCount = new int[iRespondents];
            adSumR2 = new double[iRespondents];
            aadSumBeta = iRespondents.AllocateMatrix<double>(iVariables);
            aadSumBeta2 = iRespondents.AllocateMatrix<double>(iVariables);
        }

        public static ICumulativeBetas Create(int iRespondents, int iVariables)
        {
            return new CumulativeBetas(iRespondents, iVariables);
        }

        #region ICumulativeBetas Members

        public void Add(int iRespondent, double dR2, double[] adBeta, bool bInitial)
        {
            double[] adSum = aadSumBeta[iRespondent], adSum2 = aadSumBeta2[iRespondent];

            if (bInitial)
            {
                aiCount[iRespondent] = 0;
                adSumR2[iRespondent] = 0;
                adSum.InitializeZero();
                adSum2.InitializeZero();
                return;
            }

            aiCount[iRespondent]++;
            adSumR2[iRespondent] += dR2;

            for (int k = 0; k < adSum.Length; k++)
            {
                adSum[k] += adBeta[k];
                adSum2[k] += adBeta[k] * adBeta[k];
            }
        }

        public void GetAverage(int iRespondent, ref double dR2, ref double[] adMean, ref double[] adSecondMoment)
        {
            double dCount = aiCount[iRespondent];

            dR2 = adSumR2[iRespondent] / dCount;

            for (int k = 0; k < adMean.Length; k++)
            {
                adMean[k] = aadSumBeta[iRespondent][k] / dCount;
                adSecondMoment[k] = aadSumBeta2[iRespondent][k] / dCount;
            }
        }

        #endregion
    }
}
