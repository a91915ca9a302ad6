using System;
using System.Globalization;
using System.Text;

namespace BRASATEC.Analysis.HBReg.Utilities
{
    /// <summary>
    /// What an archive holds the results of; ToString gives the text of its ID file.
    /// </summary>
    public class UtilityArchiveInfo
    {
        public string Generator { get; set; }
        public string Project { get; set; }
        public int DependentVariable { get; set; }
        public DateTime Created { get; set; }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Generator={0}", Generator);
            sb.AppendLine("Project={0}", Project);
            sb.AppendLine("DependentVariable={0}", DependentVariable);
            sb.AppendLine("Created={0}", Created.ToString("s", CultureInfo.InvariantCulture));
            return sb.ToString();
        }
    }
}
