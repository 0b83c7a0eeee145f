/*
 * Contract for writing XML output. Attributes and elements each take string, bool, int, byte, long
 * or DateTime values through matching overloads. Elements also accept a byte array, and WriteCData
 * takes a name plus a string. WriteStartElement opens an element that one of the two end methods
 * closes, so calls must nest in pairs.
 */
using System;
namespace Obrovio.CMS
{
	public interface IXmlExporter
	{
		void WriteAttribute(string localName, string value);
		void WriteAttribute(string localName, bool value);
		void WriteAttribute(string localName, int value);
		void WriteAttribute(string localName, byte value);
		void WriteAttribute(string localName, long value);
		void WriteAttribute(string localName, DateTime value);
		void WriteStartElement(string localName);
		void WriteFullEndElement();
		void WriteEndElement();
		void WriteElement(string localName, string value);
		void WriteElement(string localName, bool value);
		void WriteElement(string localName, int value);
		void WriteElement(string localName, byte value);
		void WriteElement(string localName, long value);
		void WriteElement(string localName, DateTime value);
		void WriteElement(string localName, byte[] data);
		void WriteCData(string localName, string value);
	}
}
