using System.IO;

namespace BRASATEC.Application
{
    /// <summary>
    /// An object that writes itself to a binary stream in its memory-mapped layout.
    /// </summary>
    public interface IBinaryFileSerialization
    {
        void Serialize(BinaryWriter writer);
    }
}
