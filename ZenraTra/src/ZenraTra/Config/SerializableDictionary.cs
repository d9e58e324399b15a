/*
 * Makes a Dictionary readable and writable by XmlSerializer: WriteXml emits one item element per
 * entry with key and value children, filled by static serializers shared by each closed generic
 * type, and ReadXml reads that same shape back into the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace ZenraTra.Config
{
	/// <summary>
	/// Dictionary that XmlSerializer can write and read, as a list of item elements
	/// each holding a key and a value element.
	/// </summary>
	[XmlRoot("dictionary")]
	public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
	{
		private static XmlSerializer xsKey = new XmlSerializer(typeof(TKey));
		private static XmlSerializer xsValue = new XmlSerializer(typeof(TValue));

		XmlSchema IXmlSerializable.GetSchema()
		{
			return null;
		}

		void IXmlSerializable.ReadXml(XmlReader xrdr)
		{
			bool bEmpty = xrdr.IsEmptyElement;
			// Read steps past the wrapper start tag; an empty wrapper has no end tag to read, so
			// the method must return here.
			xrdr.Read();
			if (bEmpty)
			{
				return;
			}
			xrdr.MoveToContent();
			while (xrdr.NodeType != XmlNodeType.EndElement)
			{
				xrdr.ReadStartElement("item");
				xrdr.ReadStartElement("key");
				TKey key = (TKey)xsKey.Deserialize(xrdr);
				xrdr.ReadEndElement();
				xrdr.ReadStartElement("value");
				TValue value = (TValue)xsValue.Deserialize(xrdr);
				xrdr.ReadEndElement();
				xrdr.ReadEndElement();
				// Assigning through the indexer means a repeated key keeps its last value instead
				// of throwing.
				this[key] = value;
				xrdr.MoveToContent();
			}
			xrdr.ReadEndElement();
		}

		void IXmlSerializable.WriteXml(XmlWriter xwrt)
		{
			foreach (KeyValuePair<TKey, TValue> kvp in this)
			{
				xwrt.WriteStartElement("item");
				xwrt.WriteStartElement("key");
				xsKey.Serialize(xwrt, kvp.Key);
				xwrt.WriteEndElement();
				xwrt.WriteStartElement("value");
				xsValue.Serialize(xwrt, kvp.Value);
				xwrt.WriteEndElement();
				xwrt.WriteEndElement();
			}
		}
	}
}
