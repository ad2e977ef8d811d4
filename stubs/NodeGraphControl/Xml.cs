// Stand-in for NodeGraphControl.Xml, the node-graph library's XML tree (see NodeGraphControl.cs):
// elements with attributes and children, read from a stream and written to a file.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace NodeGraphControl.Xml
{
	public class XmlTreeNode
	{
		public string m_nodeName;
		public List<XmlTreeNode> m_childNodes = new List<XmlTreeNode>();
		public Dictionary<string, string> m_attributes = new Dictionary<string, string>();

		public XmlTreeNode(string p_Name)
		{
			m_nodeName = p_Name;
		}

		// null when the attribute is absent
		public string GetParameter(string p_Name)
		{
			string value;
			return m_attributes.TryGetValue(p_Name, out value) ? value : null;
		}

		public void AddParameter(string p_Name, string p_Value)
		{
			m_attributes[p_Name] = p_Value;
		}

		public void AddChild(XmlTreeNode p_Child)
		{
			m_childNodes.Add(p_Child);
		}
	}

	public class XmlTree
	{
		public XmlTreeNode m_rootNode;

		public XmlTree(string p_RootName)
		{
			m_rootNode = new XmlTreeNode(p_RootName);
		}

		public void LoadXML(Stream p_Stream)
		{
			m_rootNode = Read(XDocument.Load(p_Stream).Root);
		}

		public void SaveXML(string p_Path)
		{
			new XDocument(Write(m_rootNode)).Save(p_Path);
		}

		private static XmlTreeNode Read(XElement element)
		{
			var node = new XmlTreeNode(element.Name.LocalName);
			foreach (XAttribute attribute in element.Attributes())
			{
				node.AddParameter(attribute.Name.LocalName, attribute.Value);
			}
			foreach (XElement child in element.Elements())
			{
				node.AddChild(Read(child));
			}
			return node;
		}

		private static XElement Write(XmlTreeNode node)
		{
			return new XElement(node.m_nodeName,
				node.m_attributes.Select(a => new XAttribute(a.Key, a.Value)),
				node.m_childNodes.Select(Write));
		}
	}
}
