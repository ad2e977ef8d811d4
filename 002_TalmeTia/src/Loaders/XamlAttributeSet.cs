/*
 * Snapshot of one XML element's attributes, read once from an XmlReader and then queried by local
 * name with typed conversions. Values come back as strings, reflected Parse results, enums or
 * colours, or are turned into data bindings on a DependencyObject. Most getters fall back to a
 * caller-given default when the attribute is absent or cannot be converted. Lookups ignore the
 * namespace prefix and return the first attribute with a matching name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TalmeTia.Utilities;
using TalmeTia.Common;
using System.Xml;
using TalmeTia.Elements;

namespace TalmeTia.Loaders
{
    public class XamlAttributeSet : List<XamlAttributeSet.AttributeRecord>
    {
        public void Read(XmlReader reader)
        {
            // Clearing first lets one set be reused across elements without carrying old
            // attributes over.
            this.Clear();

            for (int a = 0; a < reader.AttributeCount; a++)
            {
                reader.MoveToAttribute(a);
                string name = reader.Name;
                string value = reader.Value;
                string ns = null;
                // The name is split at the first colon: "x:Name" is stored as Namespace "x", Name
                // "Name". Namespace declarations are read too, so "xmlns:x" becomes Namespace
                // "xmlns", Name "x".
                if (name.Contains(":")) { ns = name.Substring(0, name.IndexOf(':')); name = name.Substring(name.IndexOf(':') + 1); }
                Add(new AttributeRecord { Name = name, Namespace = ns, Value = value });
            }
            // Moves the reader from the last attribute back to the element node, so the caller's
            // reading continues from the element.
            reader.MoveToElement();
        }

        public class AttributeRecord
        {
            public string Name { get; set; }
            public string Namespace { get; set; }
            public string Value { get; set; }
        }

        public AttributeRecord GetAttribute(string name)
        {
            foreach (AttributeRecord rec in this)
            {
                // Compares the local name only, case-sensitively. "x:Key" and "Key" both match
                // "Key", and the earlier one in the element wins.
                if (rec.Name == name)
                {
                    return rec;
                }
            }
            return null;
        }

        public string GetAttributeValue(string name, string defaultValue)
        {
            foreach (AttributeRecord rec in this)
            {
                if (rec.Name == name)
                {
                    return rec.Value;
                }
            }
            return defaultValue;
        }

        public T GetAttributeValue<T>(string name, T defaultValue)
        {
            T retVal = defaultValue;

            string val = GetAttributeValue(name, null);
            if (val != null)
            {
                // The literal "auto", in any case, yields the default, so Width="Auto" returns
                // defaultValue.
                if (String.Compare("auto", val, true) == 0) { return defaultValue; }

                Type t = typeof(T);

                // Types with a public static Parse(string), such as float or int, go through it by
                // reflection, and any exception it throws is swallowed so the default is kept.
                // Types without one, such as string, go through Convert.ChangeType instead.
                MethodInfo parseMethod = t.GetMethod("Parse", new Type[] { typeof(string) });
                if (parseMethod != null)
                {
                    try
                    {
                        retVal = (T)parseMethod.Invoke(null, new object[] { val });
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    retVal = (T)Convert.ChangeType(val, typeof(T));
                }
            }

            return retVal;
        }
	
	

        public bool GetBindingAttribute(string name, DependencyObject parent, DependencyProperty dependencyProperty)
	    {
            bool ret = false;
            // This goes through the generic getter, so an attribute whose value is "auto" reads as
            // null and produces no binding.
            string val = GetAttributeValue<string>(name, null);

            if (val != null && val.StartsWith("{Binding", StringComparison.InvariantCultureIgnoreCase))
            {
                // Substring(8) drops "{Binding". Take "{Binding Path=Value,
                // Converter={StaticResource Conv}}": trimming the trailing braces and splitting on
                // commas gives "Path=Value" and "Converter={StaticResource Conv". The first part
                // holds '=', so there is no positional path and the loop starts at 0.
                string strAfterBinding = val.Substring(8).Trim();
                string[] split = strAfterBinding.Trim(new char[] { '}' }).Split(new char[] { ',' });
                // A leading part without '=' is the positional path, as "Name" is in "{Binding
                // Name, ElementName=box}". In that case the loop starts at 1.
                string bindingPath = split[0].Contains('=') ? null : split[0].Trim();
                string bindingElementName = null;
                IValueConverter converter = null;

                for (int a = (bindingPath == null) ? 0 : 1; a < split.Length; a++)
                {
                    string block = split[a].Trim();
                    string[] sb = block.Split(new char[] { '=' });
                    string key = sb[0].Trim();
                    string value = sb[1].Trim();

                    // Keys are case-insensitive and unknown keys are ignored. A later Path
                    // replaces a positional one.
                    switch (key.ToLower())
                    {
                        case "elementname":
                            {
                                bindingElementName = value;
                            } break;
                        case "path":
                            {
                                if (value.Contains('.')) { throw new Exception("TODO: Implement complex path data bindings"); }
                                bindingPath = value;
                            } break;
                        case "converter":
                            {
                                // In the trace above, "{StaticResource Conv" loses its brace and
                                // splits on the space into "StaticResource" and "Conv". "Conv" is
                                // looked up from the parent element and must be an
                                // IValueConverter, or an exception is thrown.
                                value = value.Trim(new char[] { '{' });
                                string[] converterSplit = value.Split(new char[] { ' ' });
                                if (converterSplit.Length != 2) { throw new Exception("Format problem in converter specification"); }
                                switch (converterSplit[0].ToLower())
                                {
                                    case "staticresource":
                                        {
                                            Node n = GuiUtils.FindResource(parent, converterSplit[1]);
                                            if (n == null || !(n is IValueConverter)) { throw new Exception("Value converter problems :("); }
                                            converter = n as IValueConverter;
                                        } break;
                                    default:
                                        {
                                            throw new Exception("unhandled converter resource type found");
                                        }
                                }
                            } break;
                    }
                }

                // With no path, as in "{Binding ElementName=box}", nothing is bound and false is
                // returned. Unlike XamlStringParseHelpers.ParseBinding, this method does not call
                // CreateDependencyInfo first.
                if (bindingPath != null)
                {
                    // do some binding
                    parent.SetDependencyBinding(dependencyProperty, bindingPath, bindingElementName, converter);
                    ret = true;
                }
            }
            return ret;
        }

	    public T GetEnumAttribute<T>(string name, T defaultValue)
	    {
            T retVal = defaultValue;

            string val = GetAttributeValue(name, null);
            if (val != null)
            {
                try
                {
                    // Enum.Parse here is case-sensitive and also accepts numeric values and
                    // comma-separated flag names. Any failure returns the default.
                    retVal = (T)Enum.Parse(typeof(T), val);
                }
                catch (Exception)
                {
                    retVal = defaultValue;
                }
            }
            return retVal;
	    }
	
	    public Colour GetColourAttribute(string name, Colour defaultValue)
	    {
            Colour retVal = defaultValue;

            string val = GetAttributeValue(name, null);
            if (val != null)
            {
                // Check for hex string first
                if (val[0] == '#')
                {
                    // Strip out the # sign and then parse it as hex ><
                    uint hexVal;
                    // The text after '#' is parsed as an unsigned hex number and passed to
                    // Colour.Set. A bad hex string leaves the default.
                    if (uint.TryParse(val.Substring(1), System.Globalization.NumberStyles.HexNumber, null, out hexVal))
                    {
                        retVal.Set(hexVal);
                    }
                }
                else
                {
                    // Look for a color definition
                    Type type = typeof(Colour);
                    // Any other value is taken as the exact, case-sensitive name of a public field
                    // on Colour and read as a static field. Unknown names keep the default.
                    FieldInfo fieldInfo = type.GetField(val);
                    if (fieldInfo != null)
                    {
                        retVal = (Colour)fieldInfo.GetValue(null);
                    }
                }
            }
            return retVal;
	    }
    }
}
