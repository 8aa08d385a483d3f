/*
 * Wraps a TimeSpan so that XmlSerializer writes it as the TimeSpan's text, such as 01:30:00 for an
 * hour and a half, and reads it back with TimeSpan.Parse.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace taltaTro.Hurricane.Serialization
{
    public class XmlTimeSpan : IXmlSerializable
    {
        public XmlTimeSpan()
        {
            TimeSpan = new TimeSpan();
        }

        public TimeSpan TimeSpan { get; set; }
        public XmlSchema GetSchema() { return null; }

        public void ReadXml(XmlReader reader) { TimeSpan = TimeSpan.Parse(reader.ReadElementContentAsString()); }
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteValue(TimeSpan.ToString());
        } 
    }
}
