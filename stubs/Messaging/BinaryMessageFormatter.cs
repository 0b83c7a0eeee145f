// Replacement for MSMQ's message formatters (Experimental.System.Messaging is not served, and the
// framework's BinaryFormatter is gone): the body is written as its type name, a new line and its
// JSON.
using System;
using System.Runtime.Serialization.Formatters;
using System.Text.Json;

namespace Experimental.System.Messaging
{
    public interface IMessageFormatter
    {
        string Write(object body);

        object Read(string data);
    }

    public class BinaryMessageFormatter : IMessageFormatter
    {
        /// <summary>
        /// Simple writes the body's type name without the assembly's version.
        /// </summary>
        public FormatterAssemblyStyle TopObjectFormat { get; set; }

        public FormatterTypeStyle TypeFormat { get; set; }

        public string Write(object body)
        {
            if (body == null)
                return null;
            var type = body.GetType();
            string typeName = TopObjectFormat == FormatterAssemblyStyle.Simple ? type.FullName + ", " + type.Assembly.GetName().Name : type.AssemblyQualifiedName;
            return typeName + "\n" + JsonSerializer.Serialize(body, type);
        }

        public object Read(string data)
        {
            if (data == null)
                return null;
            int cut = data.IndexOf('\n');
            return JsonSerializer.Deserialize(data.Substring(cut + 1), Type.GetType(data.Substring(0, cut), throwOnError: true));
        }
    }
}
