using System.Collections.Generic;

using BRASATEC.Analysis.HB;

namespace BRASATEC.Analysis.HBReg
{
    /// <summary>
    /// The public entry to the estimation engine.
    /// </summary>
    public static class HBRegEngine
    {
        /// <summary>
        /// Runs one estimation; dicOutputFiles receives temporary result files keyed "CSV", "DRA",
        /// "STD", "PRC", "ALP", "COV" and "LOG", which the caller deletes.
        /// </summary>
        public static EstimationResult Estimate(IDataProvider provider, IHBProgress progress, ref Dictionary<string, string> dicOutputFiles, ref string strResults)
        {
            return new HBRegEngineImpl().Estimate(provider, progress, ref dicOutputFiles, ref strResults);
        }
    }
}
