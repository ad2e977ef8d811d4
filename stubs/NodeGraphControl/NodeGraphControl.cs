// Stand-in for the NodeGraphControl node-graph library, which no registry serves: a small headless
// replacement without the editor view. It loads a graph from an XmlTreeNode (node elements named by the
// node's full type name, found in the loaded assemblies, then links between connectors), evaluates it by
// pulling values from the root node through linked inputs (uncached), and saves it back.
using System;
using System.Collections.Generic;
using System.Globalization;
using NodeGraphControl.Xml;

namespace NodeGraphControl
{
	public abstract class NodeGraphData
	{
	}

	// Result of a node that can't be evaluated (e.g. an input with no link).
	public class NodeGraphInvalidData : NodeGraphData
	{
		public List<NodeGraphNode> InvalidNodes = new List<NodeGraphNode>();
		public List<string> ErrorMessages = new List<string>();

		public NodeGraphInvalidData()
		{
		}

		public NodeGraphInvalidData(NodeGraphNode node, string message)
		{
			InvalidNodes.Add(node);
			ErrorMessages.Add(message);
		}

		public void Merge(NodeGraphInvalidData other)
		{
			InvalidNodes.AddRange(other.InvalidNodes);
			ErrorMessages.AddRange(other.ErrorMessages);
		}
	}

	public class NodeGraphListData : NodeGraphData
	{
		public List<NodeGraphData> Data = new List<NodeGraphData>();

		public void AddData(NodeGraphData data)
		{
			Data.Add(data);
		}
	}

	public enum ConnectorType
	{
		CONNECTOR_INPUT,
		CONNECTOR_OUTPUT
	}

	public class NodeGraphConnector
	{
		public string Name { get; private set; }
		public NodeGraphNode Parent { get; private set; }
		public ConnectorType Type { get; private set; }

		public NodeGraphConnector(string name, NodeGraphNode parent, ConnectorType type)
		{
			Name = name;
			Parent = parent;
			Type = type;
		}

		// An output gives its node's result; an input gives the result of the output linked to it.
		public NodeGraphData Process()
		{
			if (Type == ConnectorType.CONNECTOR_OUTPUT)
			{
				return Parent.Process();
			}
			NodeGraphLink link = Parent.Container.GetLink(this);
			if (link == null)
			{
				return new NodeGraphInvalidData(Parent, "Input '" + Name + "' is not linked");
			}
			return link.Output.Process();
		}
	}

	public class NodeGraphLink
	{
		public NodeGraphConnector Input { get; private set; }
		public NodeGraphConnector Output { get; private set; }

		public NodeGraphLink(NodeGraphConnector input, NodeGraphConnector output)
		{
			Input = input;
			Output = output;
		}
	}

	public class NodeGraphNode
	{
		protected string m_sName;
		public string Name { get { return m_sName; } set { m_sName = value; } }
		public int X { get; set; }
		public int Y { get; set; }
		public NodeGraphContainer Container { get; private set; }
		public List<NodeGraphConnector> Connectors { get; private set; }

		public NodeGraphNode(int p_X, int p_Y, NodeGraphContainer p_Container, bool p_CanBeSelected, bool p_CanBeDeleted)
		{
			X = p_X;
			Y = p_Y;
			Container = p_Container;
			Connectors = new List<NodeGraphConnector>();
			m_sName = GetType().Name;
		}

		public NodeGraphNode(XmlTreeNode p_TreeNode, NodeGraphContainer p_Container)
			: this(0, 0, p_Container, true, true)
		{
			m_sName = p_TreeNode.GetParameter("Name") ?? m_sName;
			X = int.Parse(p_TreeNode.GetParameter("X") ?? "0", CultureInfo.InvariantCulture);
			Y = int.Parse(p_TreeNode.GetParameter("Y") ?? "0", CultureInfo.InvariantCulture);
		}

		protected void AddConnector(string p_Name, NodeGraphNode p_Parent, ConnectorType p_Type, int p_Index)
		{
			Connectors.Add(new NodeGraphConnector(p_Name, p_Parent, p_Type));
		}

		// The values of the input connectors, in order.
		public NodeGraphListData GetInputData()
		{
			var result = new NodeGraphListData();
			foreach (NodeGraphConnector connector in Connectors)
			{
				if (connector.Type == ConnectorType.CONNECTOR_INPUT)
				{
					result.AddData(connector.Process());
				}
			}
			return result;
		}

		public virtual NodeGraphData Process()
		{
			return new NodeGraphInvalidData(this, "Node does not process");
		}

		// The element for this node, attached to p_Parent by the caller.
		public virtual XmlTreeNode SerializeToXML(XmlTreeNode p_Parent)
		{
			var node = new XmlTreeNode(GetType().FullName);
			node.AddParameter("Name", Name);
			node.AddParameter("X", X.ToString(CultureInfo.InvariantCulture));
			node.AddParameter("Y", Y.ToString(CultureInfo.InvariantCulture));
			return node;
		}
	}

	// One graph: its nodes and the links from output connectors to input connectors. A link names each
	// end by the node's position in the node list and the connector's position in that node's Connectors.
	public class NodeGraphContainer
	{
		public List<NodeGraphNode> Nodes { get; private set; }
		public List<NodeGraphLink> Links { get; private set; }

		public NodeGraphContainer()
		{
			Nodes = new List<NodeGraphNode>();
			Links = new List<NodeGraphLink>();
		}

		public NodeGraphContainer(XmlTreeNode p_TreeNode)
			: this()
		{
			foreach (XmlTreeNode element in Child(p_TreeNode, "NodeGraphNodeCollection"))
			{
				Type type = FindType(element.m_nodeName);
				Nodes.Add((NodeGraphNode)Activator.CreateInstance(type, element, this));
			}
			foreach (XmlTreeNode element in Child(p_TreeNode, "NodeGraphLinkCollection"))
			{
				NodeGraphConnector input = Connector(element, "InputNodeId", "InputNodeConnectorIdx");
				NodeGraphConnector output = Connector(element, "OutputNodeId", "OutputNodeConnectorIdx");
				Links.Add(new NodeGraphLink(input, output));
			}
		}

		private static IEnumerable<XmlTreeNode> Child(XmlTreeNode parent, string name)
		{
			XmlTreeNode child = parent.m_childNodes.Find(c => c.m_nodeName == name);
			return child != null ? child.m_childNodes : new List<XmlTreeNode>();
		}

		private NodeGraphConnector Connector(XmlTreeNode element, string nodeAttribute, string indexAttribute)
		{
			NodeGraphNode node = Nodes[int.Parse(element.GetParameter(nodeAttribute), CultureInfo.InvariantCulture)];
			return node.Connectors[int.Parse(element.GetParameter(indexAttribute), CultureInfo.InvariantCulture)];
		}

		// Node types live in the program that uses the library, so they are looked up by name in every
		// loaded assembly.
		private static Type FindType(string name)
		{
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type type = assembly.GetType(name);
				if (type != null)
				{
					return type;
				}
			}
			throw new TypeLoadException("Unknown node type " + name);
		}

		public NodeGraphNode GetNamedNode(string p_Name)
		{
			return Nodes.Find(n => n.Name == p_Name);
		}

		public NodeGraphLink GetLink(NodeGraphConnector input)
		{
			return Links.Find(l => l.Input == input);
		}

		public XmlTreeNode SerializeToXML(XmlTreeNode p_Parent)
		{
			var result = new XmlTreeNode("NodeGraphContainer");
			var nodes = new XmlTreeNode("NodeGraphNodeCollection");
			var links = new XmlTreeNode("NodeGraphLinkCollection");
			result.AddChild(nodes);
			result.AddChild(links);
			foreach (NodeGraphNode node in Nodes)
			{
				nodes.AddChild(node.SerializeToXML(nodes));
			}
			foreach (NodeGraphLink link in Links)
			{
				var element = new XmlTreeNode("Link");
				element.AddParameter("InputNodeId", Nodes.IndexOf(link.Input.Parent).ToString(CultureInfo.InvariantCulture));
				element.AddParameter("InputNodeConnectorIdx", link.Input.Parent.Connectors.IndexOf(link.Input).ToString(CultureInfo.InvariantCulture));
				element.AddParameter("OutputNodeId", Nodes.IndexOf(link.Output.Parent).ToString(CultureInfo.InvariantCulture));
				element.AddParameter("OutputNodeConnectorIdx", link.Output.Parent.Connectors.IndexOf(link.Output).ToString(CultureInfo.InvariantCulture));
				links.AddChild(element);
			}
			return result;
		}
	}
}
