using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace game
{
    /// <summary>
    /// A Dictionary that XmlSerializer can write and read. Each pair is an item element with a key
    /// and a value, e.g. &lt;item&gt;&lt;key&gt;sound_volume&lt;/key&gt;&lt;value&gt;50&lt;/value&gt;&lt;/item&gt;;
    /// keys and values are plain XML values, so both must be simple types such as string or int.
    /// </summary>
    [Serializable]
    public class XmlSerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // The read replaces the content, so defaults added by a constructor do not come back.
            Clear();
            bool isEmpty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (isEmpty)
                return;
            while (reader.MoveToContent() == XmlNodeType.Element)
            {
                reader.ReadStartElement("item");
                TKey key = (TKey)reader.ReadElementContentAs(typeof(TKey), null, "key", "");
                TValue value = (TValue)reader.ReadElementContentAs(typeof(TValue), null, "value", "");
                this[key] = value;
                reader.ReadEndElement();
            }
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            foreach (KeyValuePair<TKey, TValue> pair in this)
            {
                writer.WriteStartElement("item");
                writer.WriteStartElement("key");
                writer.WriteValue(pair.Key);
                writer.WriteEndElement();
                writer.WriteStartElement("value");
                writer.WriteValue(pair.Value);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }
    }
}
