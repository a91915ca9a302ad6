/*
 * Holds the latest R², covariate vector and betas of each respondent in rows allocated once, up
 * front. Set copies the caller's arrays into those rows, and both Get overloads copy the rows back
 * out. Callers can therefore reuse one set of buffers across respondents without changing stored
 * values.
 */
namespace BRASATEC.Analysis.HBReg
{
    /// <summary>
    /// Each respondent's current R², covariate vector z and (unconstrained) betas.
    /// </summary>
    internal interface ICurrentBetas
    {
        void Set(int iRespondent, double dR2, double[] adZ, double[] adBeta);
        /// <summary>
        /// Copies into the caller's arrays, which the caller may then overwrite.
        /// </summary>
        void Get(int iRespondent, ref double dR2, ref double[] adZ, ref double[] adBeta);
        void Get(int iRespondent, ref double[] adZ, ref double[] adBeta);
    }

    internal class CurrentBetas : ICurrentBetas
    {
        private double[] adR2;
        private double[][] aadZ;
        private double[][] aadBeta;

        private CurrentBetas(int iRespondents, int iCovariates, int iVariables)
        {
            adR2 = new double[iRespondents];
            aadZ = iRespondents.AllocateMatrix<double>(iCovariates);
            aadBeta = iRespondents.AllocateMatrix<double>(iVariables);
        }

        public static ICurrentBetas Create(int iRespondents, int iCovariates, int iVariables)
        {
            return new CurrentBetas(iRespondents, iCovariates, iVariables);
        }

        #region ICurrentBetas Members

        public void Set(int iRespondent, double dR2, double[] adZ, double[] adBeta)
        {
            adR2[iRespondent] = dR2;
            // Copies only as many covariates as the stored row holds: a longer adZ is cut off, and
            // a shorter one makes Array.Copy throw.
            System.Array.Copy(adZ, aadZ[iRespondent], aadZ[iRespondent].Length);
            // CopyTo copies all of adBeta and throws if it is longer than the stored row.
            adBeta.CopyTo(aadBeta[iRespondent], 0);
        }

        public void Get(int iRespondent, ref double dR2, ref double[] adZ, ref double[] adBeta)
        {
            dR2 = adR2[iRespondent];
            Get(iRespondent, ref adZ, ref adBeta);
        }

        public void Get(int iRespondent, ref double[] adZ, ref double[] adBeta)
        {
            // The caller's arrays must be at least as long as the stored rows, or CopyTo throws.
            aadZ[iRespondent].CopyTo(adZ, 0);
            aadBeta[iRespondent].CopyTo(adBeta, 0);
        }

        #endregion
    }
}
