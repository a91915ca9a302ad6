using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

using BRASATEC.Analysis.HBReg.Project;
using BRASATEC.Application;

namespace BRASATEC.Tests
{
    /// <summary>
    /// Small projects made on disk. The data file has the columns ID, Y, A (categories 1..3) and
    /// X (decimals), with y = 1 + A_2 - A_3 + 2·x + small noise (A_2, A_3 the part-worth columns).
    /// The demographics file has ID, Region (1..2) and Income (decimals).
    /// </summary>
    internal static class TestProject
    {
        public static ApplicationSettings Settings()
        {
            return new ApplicationSettings { CurrentCulture = CultureInfo.InvariantCulture };
        }

        public static string NewFolder()
        {
            string strFolder = Path.Combine(Path.GetTempPath(), "hbreg-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(strFolder);
            return strFolder;
        }

        public static string Write(string strFolder, string strName, IEnumerable<string> lines)
        {
            string strFile = Path.Combine(strFolder, strName);
            File.WriteAllLines(strFile, lines);
            return strFile;
        }

        public static IEnumerable<string> DataLines(int iRespondents, int iTasks)
        {
            Random rnd = new Random(3);
            double[] adPartWorths = { 0, 1, -1 };
            yield return "ID,Y,A,X";
            for (int r = 1; r <= iRespondents; r++)
            {
                for (int t = 0; t < iTasks; t++)
                {
                    int iA = t % 3 + 1;
                    double dX = Math.Round(rnd.NextDouble() * 2, 2);
                    double dY = 1 + adPartWorths[iA - 1] + 2 * dX + (rnd.NextDouble() - 0.5) * 0.2;
                    yield return string.Format(CultureInfo.InvariantCulture, "{0},{1:F3},{2},{3}", r, dY, iA, dX);
                }
            }
        }

        public static IEnumerable<string> DemographicLines(int iRespondents)
        {
            yield return "ID,Region,Income";
            for (int r = 1; r <= iRespondents; r++)
            {
                yield return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}.5", r, r % 2 + 1, 20 + r);
            }
        }

        /// <summary>
        /// A saved project of the given data in a new folder, with demographics when asked.
        /// </summary>
        public static HBRegProject Create(IEnumerable<string> dataLines, IEnumerable<string> demographicLines = null)
        {
            string strFolder = NewFolder();
            string strData = Write(strFolder, "data.csv", dataLines);
            string strDemographics = demographicLines == null ? null : Write(strFolder, "demographics.csv", demographicLines);
            HBRegProject project = (HBRegProject)HBRegProject.Create(strData, strDemographics, null, null, Settings());
            project.Save();
            return project;
        }
    }
}
