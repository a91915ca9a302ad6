/*
 * Holds one respondent's coded build data and writes it to, or reads it from, a fixed binary
 * layout. The layout is the UTF-8 ID with its byte length, the weight, and a counted list of
 * demographic values. A task count follows, then for each task its column count, its coded values
 * and its dependent value. Counts are Int32 and values are doubles; a null array is written as a
 * count of 0 and read back as null. SerializedSize gives the byte length of this layout, so
 * storage can be sized before writing.
 */
using System;
using System.Linq;
using System.Text;
using BRASATEC.Application;
using System.IO.MemoryMappedFiles;
using System.IO;

namespace BRASATEC.Analysis.HBReg.Build
{
    public class BuildRespondent : IMemoryMappedFileSerialization, IBinaryFileSerialization
    {
        public string ID { get; set; }
        public double Weight { get; set; }
        public double[] Demographics { get; set; }
        /// <summary>
        /// One coded row per included task. Y holds the dependent value at the same index, so both
        /// arrays need the same length when serialized.
        /// </summary>
        public double[][] X { get; set; }
        public double[] Y { get; set; }
        /// <summary>
        /// -1 means not yet computed; the size is cached on the first read of SerializedSize.
        /// </summary>
        private Int32 iSerializedSize = -1;

        public BuildRespondent()
        {
            Weight = 1;
        }

        /// <summary>
        /// Example: ID "R1" with no demographics and 2 tasks of 3 columns gives 4 + 2 + 8 + 4 + 4 +
        /// 2 * (4 + 24 + 8) = 94 bytes. Because the value is cached, it reflects the fields as they
        /// were when first read.
        /// </summary>
        public Int32 SerializedSize
        {
            get
            {
                if (iSerializedSize == -1)
                {
                    Int32 iSize = sizeof(Int32); // ID Length

                    iSize += System.Text.Encoding.UTF8.GetByteCount(ID);

                    iSize += sizeof(double); // Weight

                    iSize += sizeof(Int32); // Demographics Length
                    if (Demographics != null)
                    {
                        iSize += sizeof(double) * Demographics.Length;
                    }

                    iSize += sizeof(Int32); // Number of Tasks
                    foreach (double[] adRow in X)
                    {
                        iSize += sizeof(Int32); // Number of Variables
                        iSize += adRow.Length * sizeof(double); // Variables
                        iSize += sizeof(double); // Dependent variable
                    }

                    iSerializedSize = iSize;
                }
                return iSerializedSize;
            }
        }

        /// <summary>
        /// Stream this object to a MemoryMappedViewAccessor object.
        /// </summary>
        /// <param name="va">MemoryMappedViewAccessor object.</param>
        public void Serialize(MemoryMappedViewAccessor va)
        {
            // Writes from offset 0 of the accessor. The view must start where this record belongs
            // and hold at least SerializedSize bytes.
            Int64 lOffset = 0;

            byte[] adID = Encoding.UTF8.GetBytes(ID);
            va.Write(lOffset, adID.Length);
            lOffset += sizeof(Int32);
            va.WriteArray(lOffset, adID, 0, adID.Length);
            lOffset += adID.Length;

            va.Write(lOffset, Weight);
            lOffset += sizeof(Double);

            if (Demographics != null)
            {
                va.Write(lOffset, Demographics.Length);
                lOffset += sizeof(Int32);
                va.WriteArray(lOffset, Demographics, 0, Demographics.Length);
                lOffset += Demographics.Length * sizeof(double);
            }
            else
            {
                // A count of 0 stands for null, and Deserialize reads it back as null.
                va.Write(lOffset, (Int32)0);
                lOffset += sizeof(Int32);
            }
            if (X != null)
            {
                va.Write(lOffset, X.RowCount());
                lOffset += sizeof(Int32);
                for (int i = 0; i < X.RowCount(); i++)
                {
                    double[] daTask = X[i];
                    Int32 iDim = daTask.Length;
                    va.Write(lOffset, iDim);
                    lOffset += sizeof(Int32);
                    va.WriteArray(lOffset, daTask, 0, iDim);
                    lOffset += iDim * sizeof(double);
                    // Y must have an entry for every row of X.
                    va.Write(lOffset, Y[i]);
                    lOffset += sizeof(double);
                }
            }
            else
            {
                va.Write(lOffset, (Int32)0);
                lOffset += sizeof(Int32);
            }
        }

        /// <summary>
        /// Stream data from a MemoryMappedViewAccessor object to this object.
        /// </summary>
        /// <param name="va">MemoryMappedViewAccessor object.</param>
        public void Deserialize(MemoryMappedViewAccessor va)
        {
            // Reads fields in the order Serialize writes them, starting at offset 0 of the view.
            Int64 lOffset = 0;

            Int32 iIDLength = va.ReadInt32(lOffset);
            lOffset += sizeof(Int32);
            byte[] adID = new byte[iIDLength];
            va.ReadArray<byte>(lOffset, adID, 0, iIDLength);
            lOffset += iIDLength;
            ID = Encoding.UTF8.GetString(adID);

            Weight = va.ReadDouble(lOffset);
            lOffset += sizeof(Double);

            Int32 iNumCovariates = va.ReadInt32(lOffset);
            lOffset += sizeof(Int32);
            // A count of 0 restores null rather than an empty array.
            if (iNumCovariates > 0)
            {
                Demographics = new double[iNumCovariates];
                va.ReadArray<double>(lOffset, Demographics, 0, iNumCovariates);
                lOffset += Demographics.Length * sizeof(double);
            }
            else
            {
                Demographics = null;
            }

            Int32 iNumTasks = va.ReadInt32(lOffset);
            lOffset += sizeof(Int32);
            // X and Y are rebuilt together, so their lengths always match after a read.
            if (iNumTasks > 0)
            {
                X = new double[iNumTasks][];
                Y = new double[iNumTasks];
                
                for (int i = 0; i < iNumTasks; i++)
                {
                    Int32 iNumVariables = va.ReadInt32(lOffset);
                    lOffset += sizeof(Int32);
                    X[i] = new double[iNumVariables];
                    va.ReadArray<double>(lOffset, X[i], 0, iNumVariables);
                    lOffset += iNumVariables * sizeof(double);
                    Y[i] = va.ReadDouble(lOffset);
                    lOffset += sizeof(double);
                }
            }
            else
            {
                X = null;
                Y = null;
            }
        }

        /// <summary>
        /// Stream this object to a BinaryWriter object.
        /// </summary>
        /// <param name="writer">BinaryWriter object.</param>
        public void Serialize(BinaryWriter writer)
        {
            // Writes the same layout as the memory-mapped form, sequentially. Tasks are written
            // only when both X and Y are set; otherwise a task count of 0 is written.
            byte[] adID = Encoding.UTF8.GetBytes(ID);
            writer.Write(adID.Length);
            writer.Write(adID);
            writer.Write(Weight);
            if (Demographics != null)
            {
                writer.Write(Demographics.Length);
                foreach (double d in Demographics)
                {
                    writer.Write(d);
                }
            }
            else
            {
                writer.Write((Int32)0);
            }
            if ((X != null) && (Y != null))
            {
                writer.Write(X.RowCount());
                for (int i = 0; i < X.RowCount(); i++)
                {
                    double[] daTask = X[i];
                    Int32 iDim = daTask.Length;
                    writer.Write(iDim);
                    for (int n = 0; n < iDim; n++)
                    {
                        writer.Write(daTask[n]);
                    }
                    writer.Write(Y[i]);
                }
            }
            else
            {
                writer.Write((Int32)0);
            }
        }
    }
}
