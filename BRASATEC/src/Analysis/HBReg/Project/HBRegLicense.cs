using System;
using BRASATEC.Application.Licensing;

namespace BRASATEC.Analysis.HBReg.Project
{
    /// <summary>
    /// The program's licence. No key or licence file exists, so every seat is a demo seat.
    /// </summary>
    public class HBRegLicense : ILicense
    {
        #region ILicense Members

        public int GetLimit(string strName)
        {
            if (strName == "MaxRespondents")
            {
                return HBRegLimits_v1_0_0.MaxDemoRespondents;
            }
            throw new ArgumentException(string.Format("The licence has no limit named '{0}'.", strName));
        }

        #endregion
    }
}
