/*
 * Internal XML serialization contract: types write themselves through an Exporter and read
 * themselves back through an Importer. The Xml struct holds the prefix, namespace and name
 * constants they use.
 */
using System;

namespace Obrovio.CMS.Xml
{
	internal interface ICmsXmlSerializable
	{
		void WriteXml(Exporter xmlExporter);

		void ReadXml(Importer xmlImporter);
	}

	/// <summary>
	/// Stored XML element
	/// </summary>
	struct Xml
	{
		internal const string Prefix = "cms";
		internal const string Namespace = "http://schemas.obrovio.example/CMS";

		internal const string Element = "Element";
		internal const string Collection = "Collection";

		internal const string ObjectType = "Type";
		internal const string CollectionName = "CollectionName";
	}
}
