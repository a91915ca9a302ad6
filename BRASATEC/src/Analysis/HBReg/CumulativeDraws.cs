/*
 * Stores every saved draw of every respondent. Each respondent has one array of R² values and one
 * flat array holding the betas of all their draws end to end. Set and Get copy through the
 * caller's arrays, so the store never shares an array with a caller.
 */
namespace BRASATEC.Analysis.HBReg
{
    /// <summary>
    /// Every saved draw of every respondent: its R² and (constrained) betas.
    /// </summary>
    internal interface ICumulativeDraws
    {
        void Set(int iRespondent, int iDraw, double dR2, double[] adBeta);
        /// <summary>
        /// Copies the draw into the caller's array.
        /// </summary>
        void Get(int iRespondent, int iDraw, ref double dR2, ref double[] adBeta);
    }

    internal class CumulativeDraws : ICumulativeDraws
    {
        private int iVariables;
        private double[][] aadR2;
        private double[][] aadBetas;

        private CumulativeDraws(int iRespondents, int iDraws, int iVariables)
        {
            this.iVariables = iVariables;
            aadR2 = iRespondents.AllocateMatrix<double>(iDraws);
            // Draw d occupies indices d·iVariables to (d+1)·iVariables - 1; with 3 variables, draw
            // 2 fills indices 6 to 8.
            aadBetas = iRespondents.AllocateMatrix<double>(iDraws * iVariables);
        }

        public static ICumulativeDraws Create(int iRespondents, int iDraws, int iVariables)
        {
            return new CumulativeDraws(iRespondents, iDraws, iVariables);
        }

        #region ICumulativeDraws Members

        public void Set(int iRespondent, int iDraw, double dR2, double[] adBeta)
        {
            aadR2[iRespondent][iDraw] = dR2;
            // Copies exactly iVariables values, so adBeta must hold at least that many.
            System.Array.Copy(adBeta, 0, aadBetas[iRespondent], iDraw * iVariables, iVariables);
        }

        public void Get(int iRespondent, int iDraw, ref double dR2, ref double[] adBeta)
        {
            dR2 = aadR2[iRespondent][iDraw];
            System.Array.Copy(aadBetas[iRespondent], iDraw * iVariables, adBeta, 0, iVariables);
        }

        #endregion
    }
}
