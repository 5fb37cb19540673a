// Stand-in for Mono's SmallXmlParser (Mono.Xml): the same SAX-style callbacks, fed by the
// framework's System.Xml.XmlReader.
using System.IO;
using System.Xml;

namespace Mono.Xml
{
	public class SmallXmlParser
	{
		public interface IAttrList { }

		public interface IContentHandler
		{
			void OnStartParsing(SmallXmlParser parser);
			void OnEndParsing(SmallXmlParser parser);
			void OnStartElement(string name, IAttrList attrs);
			void OnEndElement(string name);
			void OnProcessingInstruction(string name, string text);
			void OnChars(string text);
			void OnIgnorableWhitespace(string text);
		}

		class AttrList : IAttrList { }

		public void Parse(TextReader input, IContentHandler handler)
		{
			handler.OnStartParsing(this);
			using (XmlReader reader = XmlReader.Create(input, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore }))
			{
				while (reader.Read())
				{
					switch (reader.NodeType)
					{
						case XmlNodeType.Element:
							// The attribute list is always empty in this stub, unlike Mono's
							// parser, which hands the element's attributes to OnStartElement.
							handler.OnStartElement(reader.Name, new AttrList());
							if (reader.IsEmptyElement) handler.OnEndElement(reader.Name);
							break;
						case XmlNodeType.EndElement: handler.OnEndElement(reader.Name); break;
						case XmlNodeType.Text:
						case XmlNodeType.CDATA: handler.OnChars(reader.Value); break;
						case XmlNodeType.Whitespace:
						case XmlNodeType.SignificantWhitespace: handler.OnIgnorableWhitespace(reader.Value); break;
						case XmlNodeType.ProcessingInstruction: handler.OnProcessingInstruction(reader.Name, reader.Value); break;
					}
				}
			}
			handler.OnEndParsing(this);
		}
	}
}
