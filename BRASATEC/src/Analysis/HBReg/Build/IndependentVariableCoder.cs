using System;
using System.Linq;
using BRASATEC.Data.HBReg;

namespace BRASATEC.Analysis.HBReg.Build
{
    /// <summary>
    /// Codes one category of an independent variable into design-matrix columns. Categories are
    /// 0-based; double.Epsilon marks a missing value.
    /// </summary>
    public static class IndependentVariableCoder
    {
        /// <summary>
        /// One indicator column for each category but the first, which is the reference and gets
        /// all zeros.
        /// </summary>
        public static int[] PartWorth(IVariableInfo varinfo, int iVariable, int iCategory)
        {
            int[] aiRow = new int[varinfo.GetVariableCategoryCount(iVariable) - 1];
            if (iCategory > 0)
            {
                aiRow[iCategory - 1] = 1;
            }
            return aiRow;
        }

        public static double[] PartWorth(IVariableInfo varinfo, int iVariable, double dCategory)
        {
            if (dCategory == double.Epsilon)
            {
                return new double[varinfo.GetVariableCategoryCount(iVariable) - 1];
            }
            return PartWorth(varinfo, iVariable, Convert.ToInt32(dCategory)).Select(n => (double)n).ToArray();
        }

        /// <summary>
        /// The category's value less the mean of all category values, so 0 is the average.
        /// </summary>
        public static double Linear(IVariableInfo varinfo, int iVariable, double dCategory)
        {
            return Centre(varinfo.GetVariableCategoryValues(iVariable).ToArray(), dCategory);
        }

        /// <summary>
        /// The logarithm of the category's value less the mean of the logarithms.
        /// </summary>
        public static double LogLinear(IVariableInfo varinfo, int iVariable, double dCategory)
        {
            return Centre(varinfo.GetVariableCategoryValues(iVariable).Select(d => Math.Log(d)).ToArray(), dCategory);
        }

        private static double Centre(double[] adValues, double dCategory)
        {
            if (dCategory == double.Epsilon)
            {
                return 0;
            }
            return adValues[Convert.ToInt32(dCategory)] - adValues.Average();
        }
    }
}
