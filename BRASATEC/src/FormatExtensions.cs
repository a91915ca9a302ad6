using System;
using System.ComponentModel;
using System.Reflection;
using System.Text;

namespace BRASATEC
{
    public static class FormatExtensions
    {
        public static StringBuilder AppendLine(this StringBuilder sb, string strFormat, params object[] args)
        {
            return sb.AppendFormat(strFormat, args).AppendLine();
        }

        /// <summary>
        /// The text of the value's [Description] attribute, or its name when it has none.
        /// </summary>
        public static string ToDescription(this Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            DescriptionAttribute attribute = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return attribute == null ? value.ToString() : attribute.Description;
        }

        /// <summary>
        /// Hours, minutes and seconds, for example "1:02:03".
        /// </summary>
        public static string ToHourlyTimeString(this TimeSpan ts)
        {
            return string.Format("{0}:{1:00}:{2:00}", (int)ts.TotalHours, ts.Minutes, ts.Seconds);
        }
    }
}
