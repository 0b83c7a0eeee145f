/*
 * Lets a dictionary round-trip through XmlSerializer. WriteXml emits each pair as an item element
 * that wraps a key element and a value element, each filled by an XmlSerializer built for that
 * type. ReadXml reads the same shape back and adds each pair. The calling serializer writes the
 * enclosing element around WriteXml, but ReadXml starts on that element and must consume its start
 * and end tags itself.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Obrovio.Common.Communication.Messaging
{
    /// <summary>
    /// A dictionary that XmlSerializer can write and read: one item element per pair, holding a
    /// key and a value element.
    /// </summary>
    [Serializable]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            var keySerializer = new XmlSerializer(typeof(TKey));
            var valueSerializer = new XmlSerializer(typeof(TValue));

            // An empty wrapper such as a self-closing tag has no end tag, so after the one Read
            // past it nothing is left to consume.
            bool isEmpty = reader.IsEmptyElement;
            reader.Read();
            if (isEmpty)
                return;

            reader.MoveToContent();
            // MoveToContent skips whitespace and comments, so the loop test sees either the next
            // item or the wrapper's end tag.
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                reader.ReadStartElement("item");
                reader.ReadStartElement("key");
                TKey key = (TKey)keySerializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadStartElement("value");
                TValue value = (TValue)valueSerializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadEndElement();
                // Dictionary.Add throws on a key already present, so XML that repeats a key fails
                // the whole read instead of keeping one of the values.
                Add(key, value);
                reader.MoveToContent();
            }
            // Consumes the wrapper's end tag so the caller's reader continues after this
            // dictionary.
            reader.ReadEndElement();
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            var keySerializer = new XmlSerializer(typeof(TKey));
            var valueSerializer = new XmlSerializer(typeof(TValue));

            foreach (KeyValuePair<TKey, TValue> pair in this)
            {
                writer.WriteStartElement("item");
                writer.WriteStartElement("key");
                keySerializer.Serialize(writer, pair.Key);
                writer.WriteEndElement();
                writer.WriteStartElement("value");
                valueSerializer.Serialize(writer, pair.Value);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }
    }
}
