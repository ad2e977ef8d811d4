using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace TalmeTia.Loaders
{
	/// <summary>
	/// Represents a namespace in a Xaml document
	/// </summary>
	public class XamlNamespaceSet : Dictionary<string, XamlNamespaceSet.NamespaceRecord>
	{
		public class NamespaceRecord
		{
			public string Name
			{
				get;
				set;
			}

			public string AssemblyPath
			{
				get;
				set;
			}
		}


		public XamlNamespaceSet()
		{
			//Set defaults for the GUI assembly.
			this.Add("", new NamespaceRecord()
			{
				Name = "",
				AssemblyPath = "TalmeTia.Elements"
			});
		}


		/// <summary>
		/// Reads namespaces from the xaml document.
		/// </summary>
		/// <param name="reader"></param>
		public void Read(XmlReader reader)
		{
			for (int i = 0; i < reader.AttributeCount; i++)
			{
				reader.MoveToAttribute(i);
				string attributeName = reader.Name;
				string attributeValue = reader.Value;
				string attributeNamespace = null;

				if (attributeName.Contains(":"))
				{
					attributeNamespace = attributeName.Substring(0, attributeName.IndexOf(':'));
					attributeName = attributeName.Substring(attributeName.IndexOf(':') + 1);

					if (string.Compare(attributeNamespace, "xmlns", true) == 0)
					{

						//Trim using off path if it exists.
						if (attributeValue.StartsWith("using:"))
						{
							attributeValue = attributeValue.Substring(6);
						}

						this[attributeName] = new NamespaceRecord()
								{
									Name = attributeName,
									AssemblyPath = attributeValue
								};
					}
				}
			}
			reader.MoveToElement();
		}

		/// <summary>
		/// Returns the assembly path for the given namespace name.
		/// </summary>
		/// <param name="namespaceName"></param>
		/// <returns></returns>
		public string GetNamespaceAssemblyPath(string namespaceName)
		{
			string path = null;
			NamespaceRecord r;
			if (this.TryGetValue(namespaceName, out r))
			{
				path = r.AssemblyPath;
			}
			return path;
		}
	}

}
