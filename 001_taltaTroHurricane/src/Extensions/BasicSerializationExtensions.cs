/*
 * Writes an object to XML bytes with XmlSerializer and reads such bytes back into an object of a
 * named type.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace taltaTro.Hurricane.Extensions
{
    public static class BasicSerializationExtensions
    {
        public static byte[] SerializeToXml(this object baseObject)
        {
            // The serializer is built for the runtime type, so reading the bytes back must name
            // that same type.
            var xmlSerializer = new XmlSerializer(baseObject.GetType());
            using (var writeStream = new MemoryStream())
            {
                xmlSerializer.Serialize(writeStream, baseObject);

                return writeStream.ToArray();
            }
        }

        public static object DeSerializeFromXml(this byte[] data, Type expectedobjectType)
        {
            // Null or empty data, or a missing type, is rejected before any serializer is built.
            if (data == null || data.Length == 0 || expectedobjectType == null)
            {
                throw new ArgumentException("data / expectedobjectType is null or emtpy");
            }

            var xmlSerializer = new XmlSerializer(expectedobjectType);
            // The reader ignores DTDs in the data and has no resolver set, so external references
            // are not resolved.
            using (var stream = data.ToStream())
            using (var reader = XmlReader.Create(stream,
                       new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
            {
                return xmlSerializer.Deserialize(reader);
            }
        }

        public static T DeSerializeFromXml<T>(this byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                throw new ArgumentException("data is null or emtpy");
            }

            return (T)data.DeSerializeFromXml(typeof(T));
        }
    }
}
