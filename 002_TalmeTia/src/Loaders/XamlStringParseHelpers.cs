/*
 * Converts raw XAML attribute strings into floats, ints, bools, four-component vectors, colours
 * and enums; each returns the caller's default when the text does not parse. ParseBinding instead
 * recognises "{Binding ...}" markup, attaches a data binding to the given dependency property and
 * reports whether it did so. CompositeTransform's string setters call ParseBinding before falling
 * back to ParseFloat.
 */
using System;
using System.Linq;
using System.Reflection;
using TalmeTia.Utilities;
using TalmeTia.Common;
using TalmeTia.Elements;

namespace TalmeTia.Loaders
{
    public static class XamlStringParseHelpers
    {
        public static float ParseFloat(string str, float def)
        {
            float ret = def;
            // Uses the invariant culture, so "1.5" parses the same everywhere and "1,5" fails and
            // yields def. NumberStyles.Float allows surrounding whitespace, a sign, a decimal
            // point and an exponent.
            if (!float.TryParse(str, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out ret)) { ret = def; }
            return ret;
        }
        public static int ParseInt(string str, int def)
        {
            int ret = def;
            // Unlike ParseFloat, this uses int.TryParse's default style and the current culture.
            if (!int.TryParse(str, out ret)) { ret = def; }
            return ret;
        }
        public static bool ParseBool(string str, bool def)
        {
            bool ret = def;
            // Accepts "true" or "false" in any case, with surrounding whitespace; anything else
            // gives def.
            if (!bool.TryParse(str, out ret)) { ret = def; }
            return ret;
        }
        public static float[] ParseVector(string str, float[] def)
        {
            // def must hold at least four values. The result is a fresh copy, so def itself is
            // never changed.
            float[] ret = new float[] { def[0], def[1], def[2], def[3] };
            string[] split = str.Split(new char[] { ',' });
            switch (split.Length)
            {
                case 1:
                    {
                        // One value fills all four slots: "5" gives [5,5,5,5].
                        ret[0] = ret[1] = ret[2] = ret[3] = ParseFloat(split[0].Trim(), def[0]);
                    } break;
                case 2:
                    {
                        // Two values alternate: "1,2" gives [1,2,1,2], with slots 0 and 2 taken
                        // from the first value and slots 1 and 3 from the second.
                        ret[0] = ret[2] = ParseFloat(split[0].Trim(), def[0]);
                        ret[1] = ret[3] = ParseFloat(split[1].Trim(), def[1]);
                    } break;
                case 3:
                    {
                        ret[0] = ret[1] = ret[2] = ret[3] = 0;
                    } break;
                case 4:
                    {
                        // Four values map one to one. No Trim is needed because NumberStyles.Float
                        // allows the spaces left by the split. Five or more values match no case,
                        // and the copy of def is returned.
                        ret[0] = ParseFloat(split[0], def[0]);
                        ret[1] = ParseFloat(split[1], def[1]);
                        ret[2] = ParseFloat(split[2], def[2]);
                        ret[3] = ParseFloat(split[3], def[3]);
                    } break;
            }
            return ret;
        }

        public static Colour ParseColour(string str, Colour def)
        {
            // Uses the same lookup as XamlAttributeSet.GetColourAttribute. Hex text after '#' goes
            // to Colour.Set, and any other text is read as the name of a public static field on
            // Colour; failures keep def.
            Colour retVal = def;

            // Check for hex string first
            if (str[0] == '#')
            {
                // Strip out the # sign and then parse it as hex ><
                uint hexVal;
                if (uint.TryParse(str.Substring(1), System.Globalization.NumberStyles.HexNumber, null, out hexVal))
                {
                    retVal.Set(hexVal);
                }
            }
            else
            {
                // Look for a color definition
                Type type = typeof(Colour);
                FieldInfo fieldInfo = type.GetField(str);
                if (fieldInfo != null)
                {
                    retVal = (Colour)fieldInfo.GetValue(null);
                }
            }

            return retVal;
        }
        public static T ParseEnum<T>(string str, T def)
        {
            T retVal = def;
            try
            {
                // Takes a case-sensitive enum name or a numeric value; any exception returns def.
                retVal = (T)Enum.Parse(typeof(T), str);
            }
            catch (Exception)
            {
                retVal = def;
            }
            return retVal;
        }

        public static bool ParseBinding(string str, DependencyObject dependencyObject, DependencyProperty dependencyProperty)
        {
            bool retVal = false;

            if(str.StartsWith("{Binding", StringComparison.InvariantCultureIgnoreCase))
            {
                // Parses the same way as XamlAttributeSet.GetBindingAttribute: "{Binding Name,
                // ElementName=box}" yields path "Name" and element name "box". A bare "{Binding}"
                // leaves an empty but non-null path, so it still binds with path "" and returns
                // true.
                string strAfterBinding = str.Substring(8).Trim();
                string[] split = strAfterBinding.Trim(new char[] { '}' }).Split(new char[] { ',' });
                string bindingPath = split[0].Contains('=') ? null : split[0].Trim();
                // This runs for every "{Binding" string before the path is known, so it happens
                // even when no binding ends up being set.
                dependencyObject.CreateDependencyInfo(dependencyProperty);

                string bindingElementName = null;
                IValueConverter converter = null;

                for(int a = (bindingPath == null) ? 0 : 1; a < split.Length; a++)
                {
                    string block = split[a].Trim();
                    string[] sb = block.Split( new char[] {'='});
                    string key = sb[0].Trim();
                    string value = sb[1].Trim();

                    switch(key.ToLower())
                    {
                        case "elementname":
                        {
                            bindingElementName = value;
                        } break;
                        case "path":
                        {
                            if(value.Contains('.')) { throw new Exception("TODO: Implement complex path data bindings"); }
                            bindingPath = value;
                        } break;
                        case "converter":
                        {
                            value = value.Trim(new char[] { '{' });
                            string[] converterSplit = value.Split(new char[] { ' ' });
                            // A converter must be written as "{StaticResource name}" with one
                            // space. Other forms and other resource kinds throw.
                            if (converterSplit.Length != 2) { throw new Exception("Format problem in converter specification"); }
                            switch (converterSplit[0].ToLower())
                            {
                                case "staticresource":
                                {
                                    // The resource is looked up starting from the object being
                                    // bound. A missing resource, or one that is not an
                                    // IValueConverter, throws.
                                    Node n = GuiUtils.FindResource(dependencyObject, converterSplit[1]);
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

                if(bindingPath != null)
                {
                    // do some binding
                    dependencyObject.SetDependencyBinding(dependencyProperty, bindingPath, bindingElementName, converter);
                    retVal = true;
                }
            }
            return retVal;
        }
    }
}
