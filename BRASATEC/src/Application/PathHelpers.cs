/*
 * Both methods resolve the base file to a full path and work from its folder. An absolute path
 * kept by ToRelativePath on another drive passes through ToAbsolutePath unchanged.
 */
using System;
using System.IO;
using System.Linq;

namespace BRASATEC.Application
{
    /// <summary>
    /// Converts paths to and from the form relative to the folder of a base file.
    /// </summary>
    public static class PathHelpers
    {
        public static string ToAbsolutePath(string strBaseFile, string strPath)
        {
            // Combine keeps strPath as it is when it is rooted, and GetFullPath folds out '..'
            // parts; for example, base C:\a\b\p.proj with ..\c\d.csv gives C:\a\c\d.csv.
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(strBaseFile)), strPath));
        }

        public static string ToRelativePath(string strBaseFile, string strPath)
        {
            // Both paths are split into folder names, and empty parts from leading or doubled
            // separators are dropped; on Windows the drive, such as "C:", is the first part.
            string[] astrBase = Path.GetDirectoryName(Path.GetFullPath(strBaseFile)).Split(Path.DirectorySeparatorChar).Where(s => s.Length > 0).ToArray();
            string[] astrPath = Path.GetFullPath(strPath).Split(Path.DirectorySeparatorChar).Where(s => s.Length > 0).ToArray();

            int iCommon = 0;
            // The loop counts the shared leading parts, ignoring case with '\' separators, and
            // never counts the path's last part; for example, base C:\a\b\p.proj and path
            // C:\a\c\d.csv give iCommon 2.
            while (iCommon < astrBase.Length && iCommon < astrPath.Length - 1 && string.Equals(astrBase[iCommon], astrPath[iCommon], Path.DirectorySeparatorChar == '\\' ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal))
            {
                iCommon++;
            }
            // Paths on different drives have nothing in common and stay absolute.
            if (iCommon == 0 && Path.DirectorySeparatorChar == '\\')
            {
                return strPath;
            }
            // This adds one '..' for each base folder past the common part, then the path's
            // remaining parts; the example gives ..\c\d.csv.
            return string.Join(Path.DirectorySeparatorChar.ToString(),
                Enumerable.Repeat("..", astrBase.Length - iCommon).Concat(astrPath.Skip(iCommon)));
        }
    }
}
