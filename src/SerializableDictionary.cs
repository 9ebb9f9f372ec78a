/*
 * Dictionary that XmlSerializer can read and write. Each entry is stored as an item element
 * holding a key element and a value element, and each part is serialized with an XmlSerializer for
 * its own type.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Common
{
	[XmlRoot("dictionary")]
	public class SerializableDictionary<TKey,TValue> : Dictionary<TKey,TValue>, IXmlSerializable
	{
		public XmlSchema GetSchema()
		{
			return null;
		}

		public void ReadXml(XmlReader reader)
		{
			XmlSerializer keySerializer=new XmlSerializer(typeof(TKey));
			XmlSerializer valueSerializer=new XmlSerializer(typeof(TValue));

			// An empty wrapper element is consumed and yields no entries; once Read has moved past
			// it, it could no longer be detected.
			bool wasEmpty=reader.IsEmptyElement;
			reader.Read();
			if(wasEmpty)
				return;

			while(reader.NodeType!=XmlNodeType.EndElement)
			{
				reader.ReadStartElement("item");

				reader.ReadStartElement("key");
				TKey key=(TKey)keySerializer.Deserialize(reader);
				reader.ReadEndElement();

				reader.ReadStartElement("value");
				TValue value=(TValue)valueSerializer.Deserialize(reader);
				reader.ReadEndElement();

				// Dictionary.Add throws on a repeated key, so a document containing a duplicate
				// key fails to load.
				Add(key,value);

				reader.ReadEndElement();
				// MoveToContent skips whitespace so the loop next sees either another item or the
				// wrapper's end tag.
				reader.MoveToContent();
			}
			// Consumes the wrapper's end tag, leaving the reader after the dictionary.
			reader.ReadEndElement();
		}

		public void WriteXml(XmlWriter writer)
		{
			XmlSerializer keySerializer=new XmlSerializer(typeof(TKey));
			XmlSerializer valueSerializer=new XmlSerializer(typeof(TValue));

			// Only item elements are written; the enclosing element comes from the caller,
			// matching ReadXml, which reads past it.
			foreach(TKey key in Keys)
			{
				writer.WriteStartElement("item");

				writer.WriteStartElement("key");
				keySerializer.Serialize(writer,key);
				writer.WriteEndElement();

				writer.WriteStartElement("value");
				TValue value=this[key];
				valueSerializer.Serialize(writer,value);
				writer.WriteEndElement();

				writer.WriteEndElement();
			}
		}
	}
}
