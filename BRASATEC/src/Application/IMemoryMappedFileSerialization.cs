using System;
using System.IO.MemoryMappedFiles;

namespace BRASATEC.Application
{
    /// <summary>
    /// An object that reads and writes itself at the start of a memory-mapped view.
    /// </summary>
    public interface IMemoryMappedFileSerialization
    {
        Int32 SerializedSize { get; }
        void Serialize(MemoryMappedViewAccessor va);
        void Deserialize(MemoryMappedViewAccessor va);
    }
}
