/*
 * Extends Dictionary with IXmlSerializable so XmlSerializer can store it. WriteXml emits each pair
 * as item, key and value elements, each part written by a serializer for its own type, and ReadXml
 * walks the same layout back into the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
namespace PriroRio
{
	[XmlRoot("dictionary")]
	public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
	{
		public XmlSchema GetSchema()
		{
			return null;
		}
		public void ReadXml(XmlReader reader)
		{
			try
			{
				XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
				XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));
				// Read once before Read moves past the wrapper element; a self-closing element
				// such as <dictionary/> leaves the dictionary unchanged and has no end tag to
				// consume.
				bool isEmptyElement = reader.IsEmptyElement;
				reader.Read();
				if (isEmptyElement)
				{
					return;
				}
				// MoveToContent after each item skips whitespace so NodeType lands on the next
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
					// A duplicate key throws here and the catch passes it on, like any other
					// malformed item.
					base.Add(key, value);
					reader.ReadEndElement();
					reader.MoveToContent();
				}
				reader.ReadEndElement();
			}
			catch (Exception ex)
			{
				Debug.WriteLine(ex.ToString());
				throw;
			}
		}
		public void WriteXml(XmlWriter writer)
		{
			try
			{
				XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
				XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));
				// The wrapper element is written by the calling serializer, so only items are
				// emitted here.
				foreach (TKey key in base.Keys)
				{
					writer.WriteStartElement("item");
					writer.WriteStartElement("key");
					keySerializer.Serialize(writer, key);
					writer.WriteEndElement();
					writer.WriteStartElement("value");
					TValue value = base[key];
					valueSerializer.Serialize(writer, value);
					writer.WriteEndElement();
					writer.WriteEndElement();
				}
			}
			catch (Exception ex)
			{
				Debug.WriteLine(ex.ToString());
				throw;
			}
		}
	}
}
