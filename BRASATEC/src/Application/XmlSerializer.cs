/*
 * These methods wrap System.Xml.Serialization.XmlSerializer for one type, reading and writing
 * files as UTF-8 and strings through string readers and writers. Each call builds a new serializer
 * with the given default namespace, so text must be read with the same namespace it was written
 * with.
 */
using System.IO;
using System.Text;

namespace BRASATEC.Application
{
    /// <summary>
    /// Reads and writes objects as XML; the namespace argument is the default XML namespace.
    /// </summary>
    public static class XmlSerializer<T>
    {
        public static T ReadFromFile(string strFile, string strNamespace)
        {
            using (StreamReader reader = new StreamReader(strFile, Encoding.UTF8))
            {
                return (T)new System.Xml.Serialization.XmlSerializer(typeof(T), strNamespace).Deserialize(reader);
            }
        }

        public static void WriteToFile(string strFile, T obj, string strNamespace)
        {
            // Passing false overwrites any existing file instead of appending to it.
            using (StreamWriter writer = new StreamWriter(strFile, false, Encoding.UTF8))
            {
                new System.Xml.Serialization.XmlSerializer(typeof(T), strNamespace).Serialize(writer, obj);
            }
        }

        public static string WriteToString(T obj, string strNamespace)
        {
            using (StringWriter writer = new StringWriter())
            {
                new System.Xml.Serialization.XmlSerializer(typeof(T), strNamespace).Serialize(writer, obj);
                // ToString is read before the writer is disposed, and the XML declaration names
                // utf-16 because that is the StringWriter's encoding.
                return writer.ToString();
            }
        }

        public static T ReadFromString(string strXml, string strNamespace)
        {
            using (StringReader reader = new StringReader(strXml))
            {
                return (T)new System.Xml.Serialization.XmlSerializer(typeof(T), strNamespace).Deserialize(reader);
            }
        }
    }
}
