/*
 * Round-trips objects through XML. Serialize writes the runtime type to a string. Deserialize
 * reads it back as a given type, returning null on empty input, on a parse failure, or when the
 * result is not a SerializableBase.
 */
using System;


using System.IO;
using System.Xml.Serialization;

namespace Obrovio.Common {
[Serializable]
    public class SerializableBase : ISerializable {

        public string Serialize() {
            StringWriter stringWriter = new StringWriter();
            // GetType() gives the derived runtime type, so the derived type's public members are
            // written, not only the base's.
            XmlSerializer serializer = new XmlSerializer(GetType());
            serializer.Serialize(stringWriter, this);
            return stringWriter.ToString();
        }

        internal static SerializableBase Deserialize(string obj, Type type) {
            if (string.IsNullOrEmpty(obj)) return null;

            XmlSerializer serializer = new XmlSerializer(type);
            try {
                StringReader reader = new StringReader(obj.ToString());
                object currentorder = serializer.Deserialize(reader);
                return (currentorder as SerializableBase);
            } catch (Exception ex) {
                Debugger.Debug(ex);
                return null;
            }
        }
    }
}
