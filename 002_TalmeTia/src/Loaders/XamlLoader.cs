/*
 * Builds a tree of Node objects from XAML read through an XmlReader. Load sets up a
 * XamlParseContext and calls Parse. Parse resolves each element name to a type in the executing
 * assembly, creates and configures it, then recurses into child elements. Names of the form
 * Parent.Member fill a field or property of the parent instead, and other unknown names are looked
 * up as custom control files in the solution's projects. Attributes and matching Style setters are
 * applied through reflected Set{Name}FromString methods. A TemplatedElement places its pool and
 * item count on the context so that a nested DataTemplate can fill that pool with copies of its
 * body.
 */
namespace TalmeTia.Loaders
{
	using System;
	using System.Xml;
	using System.IO;
	using System.Reflection;
	using System.Linq.Expressions;
	using System.Collections;
	using System.Collections.Generic;
	using TalmeTia.Elements;
	using TalmeTia.Utilities;

	public static class XamlLoader
	{
		public enum LogLevel
		{
			Info,
			Warning,
			Error,
		}

		public delegate void LoggingEventHandler(LogLevel level, string message);
		public static event LoggingEventHandler OnLogEvent;

		/// <summary>
		/// Forwards the message to OnLogEvent subscribers; with none attached, the message is
		/// dropped.
		/// </summary>
		public static void LogInfo(LogLevel level, string message)
		{
			if (OnLogEvent != null)
			{
				OnLogEvent(level, message);
			}
		}

		/// <summary>
		/// Running total of template copies parsed, increased by each DataTemplate's item count.
		/// </summary>
		private static int TotalNumTemplatesCreated = 0;
		/// <summary>
		/// Number of instances created for each resolved element type.
		/// </summary>
		private static Dictionary<Type, int> Counters = new Dictionary<Type, int>();

		/// <summary>
		/// Returns the first file, in project order, whose name matches the current element name,
		/// skipping records with no loaded project; returns null when none match.
		/// </summary>
		static Project.FileRecord FindCustomControlFile(XamlParseContext context)
		{
			Project.FileRecord result = null;
			foreach (ProjectRecord project in context.Solution.Projects)
			{
				if (project.Project != null)
				{
					result = project.Project.FindFile(context.CurrentElementName);
					if (result != null)
						break;
				}
			}
			return result;
		}
		
		/// <summary>
		/// Same search as FindCustomControlFile, but returns the file name combined with the
		/// directory of the project file that holds it, or null.
		/// </summary>
		static string FindCustomControlFilename(XamlParseContext context)
		{
			Project.FileRecord file = null;
			ProjectRecord projectWithFile = null;
			foreach (ProjectRecord project in context.Solution.Projects)
			{
				if (project.Project != null)
				{
					file = project.Project.FindFile(context.CurrentElementName);
					if (file != null) {
						projectWithFile = project;
						break;
					}
				}
			}
			if (file != null)
			{
				return Path.Combine(Path.GetDirectoryName(projectWithFile.Filename), file.Filename);
			}
			return null;
		}

		/// <summary>
		/// Calls a public method named Set&lt;Name&gt;FromString on the element's runtime type,
		/// passing the raw string; for example 'Grid.Row' becomes 'GridRow' and calls
		/// SetGridRowFromString. Throws when no such method exists.
		/// </summary>
		static void SetElementProperty(object element, string propertyName, string propertyValue)
		{
			// We support '.' in names, but they're not required.  Just allow them to be present and ignore them.
			while(propertyName.Contains("."))
			{
				int indexOfDot = propertyName.IndexOf(".");
				propertyName = propertyName.Remove(indexOfDot, 1);
			}

			string setPropertyMethodName = string.Format("Set{0}FromString", propertyName);
			MethodInfo method = element.GetType().GetMethod(setPropertyMethodName);
			if (method != null)
			{
				method.Invoke(element, new string[] { propertyValue });
			}
			else
			{
				throw new Exception("XAML specified unknown attribute '" + propertyName + "' on element type '" + element.GetType().Name + "'");
			}
		}

		/// <summary>
		/// Style setters run first and explicit attributes second, so when both name the same
		/// property, the attribute's call runs last.
		/// </summary>
		static void ConfigureElementAttributes(XamlParseContext context, Node node)
		{
			foreach (Style matchedStyle in context.Styles)
			{
				// Every style whose TargetType equals the element name, ignoring case, applies in
				// the order FindResourcesOfType listed it.
				if (string.Compare(matchedStyle.TargetType, context.CurrentElementName, ignoreCase: true) == 0)
				{
					foreach (Node styleChild in matchedStyle.Children)
					{
						Setter setter = styleChild as Setter;
						
						SetElementProperty(node, setter.Property, setter.Value);
					}
				}
			}

			foreach(XamlAttributeSet.AttributeRecord attribute in context.Attributes)
			{
				// Skips xmlns declarations, whether they appear as a prefixed namespace or as the
				// default attribute name.
				if (attribute.Namespace != "xmlns" && attribute.Name != "xmlns")
				{
					SetElementProperty(node, attribute.Name, attribute.Value);
				}
			}
		}
		
		/// <summary>
		/// Parses the element at the reader's position and returns its node. Returns null when the
		/// element is skipped or only fills a member of parent.
		/// </summary>
		static Node Parse(XamlParseContext context, UIElement parent)
		{
			Node result = null;
			FieldInfo field = null;
			PropertyInfo prop = null;
			IList newList = null;
			bool contextPushedTemplatePool = false;

			// Styles are gathered again for each element from the resources reachable from parent,
			// so the list never carries over from a sibling.
			context.Styles.Clear();
			if (parent != null)
			{
				GuiUtils.FindResourcesOfType<Style>(parent, context.Styles);
			}
			
			string elemName = context.CurrentElementName.ToLower();
			
			string nsAssemblyPath = context.Namespaces.GetNamespaceAssemblyPath(context.CurrentElementNamespace);
			// Type lookup ignores case, so <button> and <Button> both resolve to the same class in
			// the namespace mapped from the element's XML namespace.
			Type foundType = Assembly.GetExecutingAssembly().GetType(nsAssemblyPath + "." + elemName, false, true);

			if (foundType != null)
			{
				result = Activator.CreateInstance(foundType) as Node;
				
				if (!Counters.ContainsKey(foundType))
				{
					Counters[foundType] = 0;
				}
				Counters[foundType] = Counters[foundType] + 1;
				
				if (result != null)
				{
					UIElement uiElement = result as UIElement;
					
					result.Parent = parent;
					// Defaults are set before attributes are applied, so XAML values overwrite
					// them.
					result.SetDefaults();
					
					if (uiElement != null)
					{
						uiElement.XamlTypeName = context.CurrentElementName;
					}
					
					ConfigureElementAttributes(context, result);

					// A templated element publishes its pool and MaxItems on the context for the
					// DataTemplate below it; a second one nested while a pool is set throws.
					if (result is TemplatedElement)
					{
						if (context.TemplatePool != null)
						{
							throw new Exception("Feck... didn't expect this to happen");
						}
						context.TemplateMaxItems = (result as TemplatedElement).MaxItems;
						context.TemplatePool = (result as TemplatedElement).TemplateObjectCache;
						contextPushedTemplatePool = true;
					}
				}
			}
			else
			{
				bool skip = true;
				// A name such as ListBox.Items, whose prefix equals the parent's XAML name, refers
				// to a public field or property of the parent; the field is used when both exist.
				if (parent != null && context.CurrentElementName.StartsWith(parent.XamlTypeName + "."))
				{
					string fieldOrPropertyName = context.CurrentElementName.Substring(context.CurrentElementName.IndexOf('.') + 1);

					field = parent.GetType().GetField(fieldOrPropertyName);
					prop = parent.GetType().GetProperty(fieldOrPropertyName);
					
					skip = false;
					
					if (field != null)
					{
						skip = false;

						// A list-typed member gets a fresh instance of its type, and each child
						// element is later added to it; other members receive the single child
						// directly.
						if (field.FieldType.GetInterface("IList") != null)
						{
							newList = Activator.CreateInstance(field.FieldType) as IList;
							
							if (newList is UIElement)
							{
								(newList as UIElement).SetDefaults();
							}
							
							field.SetValue(parent, newList);
						}
					}
					else if (prop != null)
					{
						skip = false;
						
						if (prop.PropertyType.GetInterface("IList") != null)
						{
							newList = Activator.CreateInstance(prop.PropertyType) as IList;
							
							prop.SetValue(parent, newList, null);
						}
					}
				}
				else
				{
					// The name is treated as a custom control whose file is loaded as a separate
					// document with its own context, then styled by this element's attributes.
					string filename = FindCustomControlFilename(context);
					
					if (!string.IsNullOrEmpty(filename))
					{
						// Found a custom GUI file.
						Project.FileRecord file = FindCustomControlFile(context);

						result = Load(context.Solution, context.Project, XmlReader.Create(new StringReader(file.Data)), parent);
						result.Parent = parent;
						ConfigureElementAttributes(context, result);

						skip = false;
					}
				}
				// Unresolved elements are skipped together with their whole subtree.
				if (skip)
				{
					context.Reader.Skip();
					result = null;
				}
			}

			if (!context.Reader.IsEmptyElement)
			{
				if ((result != null) || (prop != null) || (field != null))
				{
					XmlReader oldReader = context.Reader;
					int numBranchesToParse = 1;
					string templateCache = null;
					
					// For a DataTemplate, the outer XML of its first child element is captured
					// once, and the reader moves to the template's end tag. The captured body is
					// then parsed TemplateMaxItems times; for example, with MaxItems of 5, five
					// copies are built and added to the pool.
					if (result is DataTemplate)
					{
						numBranchesToParse = context.TemplateMaxItems;
						TotalNumTemplatesCreated += numBranchesToParse;

						context.Reader.Read();
						
						while(context.Reader.NodeType != XmlNodeType.Element)
						{
							context.Reader.Read();
						}
						templateCache = context.Reader.ReadOuterXml();
						
						while(context.Reader.NodeType != XmlNodeType.EndElement)
						{
							context.Reader.Read();
						}
					}
					
					for (int branchIndex = 0; branchIndex < numBranchesToParse; ++branchIndex)
					{
						if (templateCache != null)
						{
							// Each copy reads the cached XML from its own fragment reader, so the
							// copies are independent node trees.
							context.Reader = XmlReader.Create(new StringReader(templateCache), new XmlReaderSettings { ConformanceLevel = ConformanceLevel.Fragment });
						}
						
						while (context.Read(false))
						{
							if (context.Reader.NodeType == XmlNodeType.Element)
							{
								// Children nest under the new node when it is a UIElement,
								// otherwise under the current parent, so Parent.Member names still
								// resolve.
								Node child = Parse(context, (result is UIElement) ? result as UIElement : parent);
								if (child != null)
								{
									if ((prop != null) || (field != null))
									{
										if (newList != null)
										{
											newList.Add(child);
										}
										else
										{
											if (prop != null)
											{
												prop.SetValue(parent, child, null);
											}
											else
											{
												field.SetValue(parent, child);
											}

											// A single-valued member child is also kept in
											// parent.Children, but set to Collapsed.
											parent.Children.Add(child);

											if (child is UIElement)
											{
												(child as UIElement).Visibility = UIElement.VisibilityType.Collapsed;
											}
										}
									}
									else if (result is DataTemplate)
									{
										context.TemplatePool.Add(child);
										
										// The first copy becomes the prototype that NodeFactory
										// clones once the prebuilt copies run out.
										if (branchIndex == 0)
										{
											context.TemplatePool.NodeFactory = new Cloner(child);
										}
									}
									else
									{
										result.Children.Add(child);
									}
								}
							}
							else if (context.Reader.NodeType == XmlNodeType.EndElement)
							{
								// An end tag must close this element, ignoring case; any other end
								// tag throws.
								if (string.Compare(context.CurrentElementName, elemName, ignoreCase: true) == 0)
								{
									break;
								}
								else
								{
									throw new Exception("Ballz");
								}
							}
						}
					}
					
					if (templateCache != null)
					{
						// Restores the outer reader after the copies were read from their own
						// readers.
						context.Reader = oldReader;
					}
				}
			}

			// Clears the template state only at the element that set it, so siblings that follow
			// start without a pool.
			if (contextPushedTemplatePool)
			{
				context.TemplatePool = null;
				context.TemplateMaxItems = -1;
			}
			
			return result;
		}

		public static UIElement Load(Solution solution, Project project, XmlReader reader, UIElement parent)
		{
			XamlParseContext context = new XamlParseContext();
			context.Solution = solution;
			context.Project = project;
			context.Reader = reader;
			// Read(true) positions the reader on the root element before Parse.
			context.Read(true);
			
			UIElement uiElement = Parse(context, parent) as UIElement;
			// Bindings between elements are resolved only after the whole tree exists.
			GuiUtils.ResolveInternalElementBindings(uiElement);
			return uiElement;
		}

		public static UIElement Load(Solution solution, Project project, Stream stream, UIElement parent)
		{
			// Disposing the XmlReader leaves the stream open, so the caller still owns the stream.
			using (XmlReader reader = XmlReader.Create(stream))
			{
				return Load(solution, project, reader, parent);
			}
		}

		public static UIElement Load(Solution solution, Project project, string filename, UIElement parent)
		{
			// Unify path separators.
			filename = filename.Replace('\\', Path.DirectorySeparatorChar);
			filename = filename.Replace('/', Path.DirectorySeparatorChar);
			
			using (Stream stream = FileSystem.OpenReadStream(filename))
			{
				return Load(solution, project, stream, parent);
			}
		}

		/// <summary>
		/// Loads a top-level document with no parent, so no styles are inherited.
		/// </summary>
		public static UIElement Load(Solution solution, Project project, string filename)
		{
			return Load(solution, project, filename, null);
		}
		
	}
}
