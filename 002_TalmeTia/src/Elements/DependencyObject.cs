/*
 * Gives each element its own table of dependency entries, keyed by property name. The constructor
 * builds the table from the public static DependencyProperty fields on the runtime type and its
 * base types, and caches that field list per type. Values are read and written through this table.
 * SetValue forwards each new value to any objects registered as notifiers, which is how
 * element-to-element bindings carry values. Data-context changes arrive by property name through
 * UpdateDependencyBindingValue, which converts the value and writes it through the owner's CLR
 * property or field by reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Reflection;
using TalmeTia.Common;
using TalmeTia.Utilities;

namespace TalmeTia.Elements
{
    [Serializable]
    public class DependencyObject : Node
    {
        /// <summary>
        /// Per-property record: the current value, a reflected accessor for writing, an optional
        /// data binding (source property name, optional source element name, converter) and the
        /// objects to forward new values to.
        /// </summary>
        [Serializable]
        class DependencyInfo
        {
            public DependencyProperty Property;

            /// <summary>
            /// Holds either a PropertyInfo or a FieldInfo. SetValue and GetDestinationType test for
            /// PropertyInfo first and otherwise treat it as a FieldInfo.
            /// </summary>
            public object DestinationAccessorInfo;

            public object Value;

            public String BindingName;

            public String SourceElementName;

            public IValueConverter ValueConverter;

            /// <summary>
            /// Each pair is a target object and the dependency property on it that receives this
            /// entry's value whenever DependencyObject.SetValue runs for this entry.
            /// </summary>
            public List<Tuple<DependencyObject, DependencyProperty>> Notifiers;

            /// <summary>
            /// Used by Deserialize; leaves every field at its default.
            /// </summary>
            public DependencyInfo()
            {
            }

            public DependencyInfo(DependencyProperty property)
            {
                Property = property;
                // Looks up a public property with the registered name on the registering type,
                // falling back to a public field. For Image's "Source" registration this finds the
                // Image.Source property.
                DestinationAccessorInfo = property.OwnerType.GetProperty(property.Name);
                if (DestinationAccessorInfo == null)
                {
                    DestinationAccessorInfo = property.OwnerType.GetField(property.Name);
                }
                Value = null;
                BindingName = null;
                SourceElementName = null;
                ValueConverter = null;

                Notifiers = new List<Tuple<DependencyObject, DependencyProperty>>();
            }

            public void Serialize(BinaryWriter writer)
            {
            }

            public void Deserialize(BinaryReader reader)
            {
            }

            /// <summary>
            /// Writing through a property runs its setter, so wrapper properties such as
            /// Image.Source also call DependencyObject.SetValue and run their own side effects.
            /// </summary>
            public void SetValue(DependencyObject target, object value)
            {
                PropertyInfo accProp = DestinationAccessorInfo as PropertyInfo;
                FieldInfo accField = DestinationAccessorInfo as FieldInfo;
                if (accProp != null)
                {
                    accProp.SetValue(target, value, null);
                }
                else
                {
                    accField.SetValue(target, value);
                }
            }

            /// <summary>
            /// Returns the CLR type of the accessor, which UpdateDependencyBindingValue uses to
            /// choose a conversion.
            /// </summary>
            public Type GetDestinationType()
            {
                PropertyInfo accProp = DestinationAccessorInfo as PropertyInfo;
                FieldInfo accField = DestinationAccessorInfo as FieldInfo;

                if (accProp != null)
                {
                    return accProp.PropertyType;
                }
                else
                {
                    return accField.FieldType;
                }
            }
        }

        /// <summary>
        /// Shared by all instances. Maps each runtime type to the DependencyProperty objects
        /// collected from it and its bases, so the reflection scan runs only for the first instance
        /// of each type.
        /// </summary>
        static Dictionary<Type, List<DependencyProperty>> DependencyPropertyCache
            = new Dictionary<Type, List<DependencyProperty>>();

        /// <summary>
        /// Keyed by DependencyProperty.Name. GetValue and SetValue index it directly and throw
        /// KeyNotFoundException for a property not registered anywhere on this type's chain.
        /// </summary>
        Dictionary<String, DependencyInfo> DependencyInfos;

        public DependencyObject()
        {
            DependencyInfos = new Dictionary<string, DependencyInfo>();

            Type t = GetType();
            List<DependencyProperty> bindableProps = null;
            if (!DependencyPropertyCache.TryGetValue(t, out bindableProps))
            {
                bindableProps = new List<DependencyProperty>();
                DependencyPropertyCache[t] = bindableProps;

                // Walks up the inheritance chain because Type.GetFields() without FlattenHierarchy
                // does not return static fields declared on base types. For Image this collects
                // SourceProperty and TagProperty first, then the UIElement properties.
                while (t != null)
                {
                    FieldInfo[] fields = t.GetFields();
                    foreach (FieldInfo field in fields)
                    {
                        if (field.IsStatic && field.FieldType == typeof(DependencyProperty))
                        {
                            DependencyProperty p = (DependencyProperty)field.GetValue(null);
                            bindableProps.Add(p);
                        }
                    }

                    t = t.BaseType;
                }
            }

            // CreateDependencyInfo ignores repeated names. When a derived type and a base type
            // register the same name, the derived one wins because it is collected first.
            foreach (DependencyProperty p in bindableProps)
            {
                CreateDependencyInfo(p);
            }
        }

        /// <summary>
        /// Writes the entry count, then for each entry its name followed by whatever
        /// DependencyInfo.Serialize writes. Deserialize reads in the same order, so the two must
        /// change together.
        /// </summary>
        public override void Serialize(BinaryWriter writer)
        {
            base.Serialize(writer);

            writer.Write(DependencyInfos.Count);
            foreach (KeyValuePair<String, DependencyInfo> pair in DependencyInfos)
            {
                writer.Write(pair.Key);
                pair.Value.Serialize(writer);
            }
        }

        /// <summary>
        /// Replaces the table built by the constructor with entries recreated from the stream. Each
        /// entry is made with the parameterless DependencyInfo constructor and filled by
        /// DependencyInfo.Deserialize.
        /// </summary>
        public override void Deserialize(BinaryReader reader)
        {
            base.Deserialize(reader);

            DependencyInfos.Clear();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                string key = reader.ReadString();
                DependencyInfo val = new DependencyInfo();
                val.Deserialize(reader);
                DependencyInfos[key] = val;
            }
        }

        /// <summary>
        /// Returns true when an entry exists under this property name, whether or not a binding is
        /// set on it. AnyDependencyBindingsRegistered is the check for an actual binding.
        /// </summary>
        public bool HasBinding(String name)
        {
            foreach (KeyValuePair<String, DependencyInfo> pair in DependencyInfos)
            {
                if (pair.Key == name)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True once any entry has a BindingName. UIElement.BindDataContext subscribes to a
        /// context's change events only when this is true.
        /// </summary>
        public bool AnyDependencyBindingsRegistered()
        {
            foreach (KeyValuePair<String, DependencyInfo> pair in DependencyInfos)
            {
                if (pair.Value.BindingName != null)
                {
                    return true;
                }
            }
            return false;
        }

        public object GetValue(DependencyProperty dependencyProperty)
        {
            return DependencyInfos[dependencyProperty.Name].Value;
        }

        /// <summary>
        /// Stores the value, then pushes it to each notifier target. Those targets run their own
        /// SetValue, so values cascade along chains of element bindings.
        /// </summary>
        public void SetValue(DependencyProperty dependencyProperty, object value)
        {
            DependencyInfo info = DependencyInfos[dependencyProperty.Name];
            info.Value = value;
            foreach (Tuple<DependencyObject, DependencyProperty> note in info.Notifiers)
            {
                note.Item1.SetValue(note.Item2, value);
            }
        }

        /// <summary>
        /// Records a binding without applying a value. bindingName is the data-context property
        /// name that UpdateDependencyBindingValue matches later. A non-null elementName marks the
        /// entry for ResolveElementBindings, which then treats bindingName as a property of that
        /// element.
        /// </summary>
        public void SetDependencyBinding(DependencyProperty dependencyProperty, String bindingName, String elementName, IValueConverter valueConverter)
        {
            DependencyInfos[dependencyProperty.Name].BindingName = bindingName;
            DependencyInfos[dependencyProperty.Name].SourceElementName = elementName;
            DependencyInfos[dependencyProperty.Name].ValueConverter = valueConverter;
        }

        /// <summary>
        /// Adds a new entry only if the name is absent, so existing values, bindings and notifiers
        /// are kept.
        /// </summary>
        public void CreateDependencyInfo(DependencyProperty dependencyProperty)
        {
            if (!DependencyInfos.ContainsKey(dependencyProperty.Name))
            {
                DependencyInfos[dependencyProperty.Name] = new DependencyInfo(dependencyProperty);
            }
        }

        /// <summary>
        /// For each entry that names a source element, finds that element under root. If the
        /// element's type has a public static field named BindingName plus "Property" holding a
        /// DependencyProperty (BindingName "Opacity" needs OpacityProperty), it asks that element
        /// to notify this object. SourceElementName is cleared only on success, so entries whose
        /// element or property was not found are tried again on a later call.
        /// </summary>
        public void ResolveElementBindings(UIElement root)
        {
            foreach (KeyValuePair<String, DependencyInfo> pair in DependencyInfos)
            {
                if (pair.Value.SourceElementName != null)
                {
                    UIElement target = GuiUtils.FindElement(root, pair.Value.SourceElementName);
                    if (target != null)
                    {
                        // The null-conditional call yields null instead of throwing when no such
                        // field exists.
                        DependencyProperty prop = target.GetType().GetField(pair.Value.BindingName + "Property")?.GetValue(null) as DependencyProperty;
                        if (prop != null)
                        {
                            target.BindElementProperty(pair.Value.BindingName, this, pair.Value.Property);
                            pair.Value.SourceElementName = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Registers targetObject as a notifier of this object's entry named propertyName, and
        /// copies the current value across at once if it is non-null. An unknown name is ignored.
        /// </summary>
        public void BindElementProperty(String propertyName, DependencyObject targetObject, DependencyProperty targetProperty)
        {
            DependencyInfo info = null;
            if (DependencyInfos.TryGetValue(propertyName, out info))
            {
                info.Notifiers.Add(new Tuple<DependencyObject, DependencyProperty>(targetObject, targetProperty));
                if (info.Value != null)
                {
                    targetObject.SetValue(targetProperty, info.Value);
                }
            }
        }

        /// <summary>
        /// Applies a data-context change to every entry whose BindingName matches. A converter,
        /// when set, receives the value and the destination type. Otherwise IEnumerable and Object
        /// destinations take the value as it is, and any other type goes through
        /// Convert.ChangeType: an int 1 bound to the float Opacity becomes 1.0f. A value ChangeType
        /// cannot convert throws from here.
        /// </summary>
        public void UpdateDependencyBindingValue(String propertyName, object value)
        {
            foreach (DependencyInfo info in DependencyInfos.Values)
            {
                if (String.Compare(propertyName, info.BindingName) == 0)
                {
                    Type destinationType = info.GetDestinationType();
                    if (info.ValueConverter != null)
                    {
                        object convertedValue = info.ValueConverter.Convert(value, destinationType);
                        // Writes through the reflected accessor rather than the entry's Value, so
                        // the owner's setter logic runs.
                        info.SetValue(this, convertedValue);
                    }
                    else if (destinationType == typeof(System.Collections.IEnumerable))
                    {
                        info.SetValue(this, value as System.Collections.IEnumerable);
                    }
                    else if (destinationType == typeof(Object))
                    {
                        info.SetValue(this, value);
                    }
                    else
                    {
                        object convertedValue = Convert.ChangeType(value, destinationType);
                        info.SetValue(this, convertedValue);
                    }
                }
            }
        }

    }
}
