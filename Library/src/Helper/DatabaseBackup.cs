/*
 * Writes an object to an XML file with XmlSerializer and reads one back with the same serializer
 * type. The type argument used for reading must match the one used for writing.
 */
using System.Xml;
using System.IO;
using System.Xml.Serialization;


namespace Library.Helper
{
    public class DatabaseBackup
    {
        public static void BackupTable<T>(T obj, string path)
        {
            XmlSerializer s = new XmlSerializer(typeof(T));
            // FileMode.Create replaces any existing file at path.
            FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write);
            s.Serialize(fs, obj);
            fs.Close();
        }
        public static T ImportTable<T>(string path)
        {
            XmlSerializer s = new XmlSerializer(typeof(T));
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            using (XmlTextReader reader = new XmlTextReader(fs))
            {
                // Without a resolver, and with DTDs prohibited, the reader fetches no external
                // entities while parsing.
                reader.XmlResolver = null;
                reader.DtdProcessing = DtdProcessing.Prohibit;
                reader.WhitespaceHandling = WhitespaceHandling.Significant;
                reader.Normalization = true;
                return (T)s.Deserialize(reader);
            }
        }
    }
}
