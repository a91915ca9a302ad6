/*
 * Builds a zip archive in a temporary file named like the target plus ".tmp", and moves it to the
 * target name only in Save. Save clears the zip, so a later Dispose does nothing. Dispose without
 * Save closes and deletes the temporary file.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace BRASATEC.Analysis.HBReg.Utilities
{
    /// <summary>
    /// A zip file being written. Entries go to a temporary file that Save puts in place; an
    /// archive disposed without Save leaves nothing behind.
    /// </summary>
    public class UtilityArchive : IDisposable
    {
        private string strFile;
        private string strTempFile;
        private ZipArchive oZip;

        public UtilityArchive(string strFile)
        {
            this.strFile = strFile;
            strTempFile = strFile + ".tmp";
            oZip = new ZipArchive(new FileStream(strTempFile, FileMode.Create), ZipArchiveMode.Create);
        }

        public void AddFile(string strEntry, string strContents, Encoding encoding)
        {
            // Disposing the writer flushes the text and closes the entry; in create mode the zip
            // allows only one open entry at a time.
            using (StreamWriter writer = new StreamWriter(oZip.CreateEntry(strEntry).Open(), encoding))
            {
                writer.Write(strContents);
            }
        }

        public void AddFile(string strSourceFile, string strEntry)
        {
            using (Stream entry = oZip.CreateEntry(strEntry).Open())
            using (FileStream source = File.OpenRead(strSourceFile))
            {
                source.CopyTo(entry);
            }
        }

        public void Save()
        {
            // The zip must be disposed first, so its directory is written and the file closed
            // before it is moved.
            oZip.Dispose();
            oZip = null;
            // File.Move throws if an archive of that name already exists.
            File.Move(strTempFile, strFile);
        }

        public void Dispose()
        {
            if (oZip != null)
            {
                oZip.Dispose();
                oZip = null;
                File.Delete(strTempFile);
            }
        }
    }
}
