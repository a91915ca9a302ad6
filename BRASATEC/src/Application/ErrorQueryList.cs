/*
 * Collects errors and warnings as pairs of a type and a text. The string overloads wrap plain or
 * formatted text into entries.
 */
using System.Collections.Generic;

namespace BRASATEC.Application
{
    public enum ErrorQueryType
    {
        Error,
        Warning
    }

    public class ErrorQueryInfo
    {
        public ErrorQueryInfo(ErrorQueryType eType, string strText)
        {
            Type = eType;
            Text = strText;
        }

        public string Text { get; private set; }
        public ErrorQueryType Type { get; private set; }
    }

    public class ErrorQueryList : List<ErrorQueryInfo>
    {
        public ErrorQueryList()
        {
        }

        public ErrorQueryList(IEnumerable<ErrorQueryInfo> errors)
            : base(errors)
        {
        }

        /// <summary>
        /// Adds an error; the text is formatted only when arguments are given.
        /// </summary>
        public void Add(string strFormat, params object[] args)
        {
            // Skipping string.Format keeps literal braces. For example, "Set {a}" with no
            // arguments is added as written instead of throwing a FormatException.
            Add(ErrorQueryType.Error, args.Length == 0 ? strFormat : string.Format(strFormat, args));
        }

        public void Add(ErrorQueryType eType, string strText)
        {
            Add(new ErrorQueryInfo(eType, strText));
        }
    }
}
