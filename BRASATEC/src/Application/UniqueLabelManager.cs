using System.Collections.Generic;

namespace BRASATEC.Application
{
    /// <summary>
    /// Hands out labels so that no two are the same.
    /// </summary>
    public class UniqueLabelManager
    {
        private HashSet<string> setLabels = new HashSet<string>();

        /// <summary>
        /// Returns the label, or the label with a number added when it was handed out before,
        /// for example "Price (2)". With bReserve the returned label counts as handed out.
        /// </summary>
        public string Uniqueify(string strLabel, bool bReserve)
        {
            string strUnique = strLabel;
            for (int i = 2; setLabels.Contains(strUnique); i++)
            {
                strUnique = string.Format("{0} ({1})", strLabel, i);
            }
            if (bReserve)
            {
                setLabels.Add(strUnique);
            }
            return strUnique;
        }
    }
}
