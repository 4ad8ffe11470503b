/*
 * Static helpers convert between strings and UTF-8 bytes and use them to pass objects through
 * XmlSerializer. SerializeToXml writes an object into a memory stream and decodes the bytes as a
 * string. DeserializeFromXml re-encodes such a string and reads the object back from a stream.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Text;

namespace BraveRel.Tools
{
    /// <summary>
    /// Summary description for SerializationUtility.
    /// </summary>
    class SerializationUtility
    {

        public static string UTF8ByteArrayToString(byte[] characters)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            return encoding.GetString(characters);
        }

        public static Byte[] StringToUTF8ByteArray(string pXmlString)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            return encoding.GetBytes(pXmlString);
        }

        public static string SerializeToXml(System.Object obj, System.Type objType)
        {
            try
            {
                //create the xml string from the object ...
                var memoryStream = new MemoryStream();
                var xs = new XmlSerializer(objType);
                var xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
                // obj must be of the type given as objType; otherwise Serialize throws, and the
                // catch below turns that into a null result.
                xs.Serialize(xmlTextWriter, obj);
                return UTF8ByteArrayToString(memoryStream.ToArray());
            }
            catch (System.Exception ex)
            {
                // Failures are written to the console and reported to the caller only as a null
                // return value.
                System.Console.WriteLine(ex);
                return null;
            }
        }

        public static System.Object DeserializeFromXml(string pXmlizedString, System.Type objType)
        {
            // Unlike SerializeToXml, this method catches nothing, so malformed XML or a type
            // mismatch throws to the caller.
            var xs = new XmlSerializer(objType);
            var memoryStream = new MemoryStream(StringToUTF8ByteArray(pXmlizedString));
            var xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
            return xs.Deserialize(memoryStream);
        }
    }
}
