using System;
using System.ComponentModel;
using System.Text;

namespace BRASATEC
{
    // Temporary copy for the engine branch; the lead's FormatExtensions.cs replaces it at merge.
    public static class FormatExtensions
    {
        public static StringBuilder AppendLine(this StringBuilder sb, string strFormat, params object[] args)
        {
            return sb.AppendFormat(strFormat, args).AppendLine();
        }

        public static string ToDescription(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var attribute = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return attribute == null ? value.ToString() : attribute.Description;
        }

        public static string ToHourlyTimeString(this TimeSpan ts)
        {
            return string.Format("{0}:{1:00}:{2:00}", (int)ts.TotalHours, ts.Minutes, ts.Seconds);
        }
    }
}
