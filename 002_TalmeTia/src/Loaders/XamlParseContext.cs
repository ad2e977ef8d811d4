using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using TalmeTia.Common;
using TalmeTia.Elements;

namespace TalmeTia.Loaders
{
	public class XamlParseContext
	{
		/// <summary>
		/// Contains attributes for the current element.
		/// </summary>
		public XamlAttributeSet Attributes
		{
			get;
			set;
		}

		/// <summary>
		/// Contains namespaces for the current element.
		/// </summary>
		public XamlNamespaceSet Namespaces
		{
			get;
			set;
		}

		public XmlReader Reader
		{
			get;
			set;
		}

		/// <summary>
		/// The parsing stream
		/// </summary>
		public Stream Stream
		{
			get;
			set;
		}

		/// <summary>
		/// Contains data about the solution currently being loaded.
		/// </summary>
		public Solution Solution
		{
			get;
			set;
		}

		/// <summary>
		/// Contains data about the project currently being loaded.
		/// </summary>
		public Project Project
		{
			get;
			set;
		}

		/// <summary>
		/// A list of loaded styles.
		/// </summary>
		public List<Style> Styles
		{
			get;
			set;
		}

		public string CurrentElementName
		{
			get;
			set;
		}

		public string CurrentElementNamespace
		{
			get;
			set;
		}

		public int TemplateMaxItems
		{
			get;
			set;
		}

		internal Pool TemplatePool
		{
			get;
			set;
		}

		public XamlParseContext()
		{
			//Add the default gui namespace
			this.Attributes = new XamlAttributeSet();
			this.Namespaces = new XamlNamespaceSet();
			Styles = new List<Style>();
		}

		/// <summary>
		/// Reads data and strips out stuff we don't need to worry about.
		/// </summary>
		/// <param name="findElement"></param>
		/// <returns></returns>
		public bool Read(bool findElement)
		{
			bool result = Reader.Read();

			while (Reader.NodeType == XmlNodeType.Whitespace)
			{
				result = Reader.Read();
			}

			if (findElement)
			{
				while (result && Reader.NodeType != XmlNodeType.Element)
				{
					result = Reader.Read();
				}
			}

			CurrentElementName = Reader.Name;

			if (CurrentElementName.Contains(":"))
			{

				CurrentElementNamespace = CurrentElementName.Substring(0, CurrentElementName.IndexOf(":"));
				CurrentElementName = CurrentElementName.Substring(CurrentElementName.IndexOf(":") + 1);

			}
			else
			{
				CurrentElementNamespace = "";
			}

			if (result && Reader.NodeType == XmlNodeType.Element)//skip EndElement and Whitespace
			{
				Attributes.Read(Reader);
				Namespaces.Read(Reader);
			}

			return result;
		}
	}

}
