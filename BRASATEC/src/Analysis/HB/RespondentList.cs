using System;
using System.Collections.Generic;
using System.IO;
using System.IO.MemoryMappedFiles;

using BRASATEC.Application;

namespace BRASATEC.Analysis.HB
{
    /// <summary>
    /// Respondents kept in a temporary file instead of memory. They are written once through
    /// GetWriter and read back, by position, through a memory-mapped view of the file.
    /// </summary>
    public class RespondentList<T> : IDisposable where T : IMemoryMappedFileSerialization, IBinaryFileSerialization, new()
    {
        private string strFile = Path.GetTempFileName();
        private List<long> lstOffsets = new List<long>();
        private List<int> lstSizes = new List<int>();
        private MemoryMappedFile oMappedFile;

        /// <summary>
        /// Appends respondents to the file; dispose it before reading the list.
        /// </summary>
        public class Writer : IDisposable
        {
            private RespondentList<T> oList;
            private BinaryWriter oWriter;

            internal Writer(RespondentList<T> list)
            {
                oList = list;
                oWriter = new BinaryWriter(new FileStream(list.strFile, FileMode.Append, FileAccess.Write));
            }

            public void Add(T item)
            {
                oList.lstOffsets.Add(oWriter.BaseStream.Position);
                oList.lstSizes.Add(item.SerializedSize);
                item.Serialize(oWriter);
            }

            public void Dispose()
            {
                oWriter.Close();
            }
        }

        public Writer GetWriter()
        {
            return new Writer(this);
        }

        public int Count
        {
            get
            {
                return lstOffsets.Count;
            }
        }

        /// <summary>
        /// A new object read from the file. The mapping opens on the first read, after writing.
        /// </summary>
        public T this[int i]
        {
            get
            {
                if (oMappedFile == null)
                {
                    oMappedFile = MemoryMappedFile.CreateFromFile(strFile, FileMode.Open, null, 0, MemoryMappedFileAccess.Read);
                }

                T item = new T();

                using (MemoryMappedViewAccessor va = oMappedFile.CreateViewAccessor(lstOffsets[i], lstSizes[i], MemoryMappedFileAccess.Read))
                {
                    item.Deserialize(va);
                }

                return item;
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            if (oMappedFile != null)
            {
                oMappedFile.Dispose();
            }

            File.Delete(strFile);
        }

        #endregion
    }
}
