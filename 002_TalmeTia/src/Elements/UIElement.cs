/*
 * Base element for the GUI tree. It holds the shared layout, appearance and grid-placement fields,
 * the string setters that fill them from attribute text, and binary serialization of those fields.
 * Opacity, Visibility and Foreground are dependency properties kept in DependencyObject's table;
 * the rest are plain fields. Assigning DataContext pushes a context down to descendant elements
 * that have no explicit context of their own, and subscribes each element that has data bindings
 * to the context's PropertyChanged events, so changes flow into UpdateDependencyBindingValue.
 * Subclasses override UpdateLayout, Draw and the touch handlers, and updater callbacks are queued
 * in shared static lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using TalmeTia.Common;
using TalmeTia.Loaders;
using TalmeTia.Utilities;
using TalmeTia.Rendering;
using TalmeTia.Management;

namespace TalmeTia.Elements
{
    [Serializable]
    public class UIElement : DependencyObject
    {
        /// <summary>
        /// Static and shared by every element. AfterClone recreates either list if it is null.
        /// </summary>
        [NonSerialized]
        public static List<UpdaterRecord> Updaters = new List<UpdaterRecord>();

        [NonSerialized]
        public static List<UpdaterRecord> NewUpdaters = new List<UpdaterRecord>();

        /// <summary>
        /// Pairs an updater callback with an object stored alongside it.
        /// </summary>
        public class UpdaterRecord
        {
            public Func<float, Object, bool> Updater { get; set; }
            public Object Context { get; set; }
        }

        public enum VisibilityType
        {
            Visible = 0,
            Collapsed = 1
        }

        public enum HorizontalAlignmentType
        {
            Left = 0,
            Right = 1,
            Stretch = 2,
            Center = 3
        }

        public enum VerticalAlignmentType
        {
            Top = 0,
            Bottom = 1,
            Stretch = 2,
            Center = 3
        }

        /// <summary>
        /// -1 marks a field as unset. The constructor starts all four at -1, and IsValid is true
        /// once any one of them differs.
        /// </summary>
        [Serializable]
        public class GridData
        {
            public int GridRow;
            public int GridColumn;
            public int GridRowSpan;
            public int GridColumnSpan;

            public GridData()
            {
                GridRow = -1;
                GridColumn = -1;
                GridRowSpan = -1;
                GridColumnSpan = -1;
            }

            public bool IsValid()
            {
                return GridRow != -1 || GridColumn != -1 || GridRowSpan != -1 || GridColumnSpan != -1;
            }
        };

        public static readonly DependencyProperty OpacityProperty
            = DependencyProperty.Register("Opacity", typeof(float), typeof(UIElement));

        public static readonly DependencyProperty VisibilityProperty
            = DependencyProperty.Register("Visibility", typeof(VisibilityType), typeof(UIElement));

        public static readonly DependencyProperty ForegroundProperty
            = DependencyProperty.Register("Foreground", typeof(Colour), typeof(UIElement));

        /// <summary>
        /// 'new' hides an inherited Name member. Serialize writes this field, and
        /// BinaryWriter.Write(string) throws on null, so Name, Key and XamlTypeName must be
        /// non-null when serializing.
        /// </summary>
        public new String Name;
        public String Key;
        public float Width;
        public float Height;

        public Colour Foreground
        {
            get { return (Colour)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }

        public Colour Background;

        public float Opacity
        {
            get { return (float)GetValue(OpacityProperty); }
            set { SetValue(OpacityProperty, value); }
        }

        /// <summary>
        /// Four values, indexed 0 to 3 by Serialize and Deserialize, so the array needs at least
        /// four elements when serialized.
        /// </summary>
        public float[] Margin;

        public VisibilityType Visibility
        {
            get { return (VisibilityType)GetValue(VisibilityProperty); }
            set { SetValue(VisibilityProperty, value); }
        }

        public virtual bool BlocksDraw { get { return false; } }

        public bool IsHitTestVisible;

        public Vector RenderTransformOrigin;

        public RenderTransform RenderTransform;

        public bool ClipToBounds;

        public ResourceDictionary Resources;

        public VerticalAlignmentType VerticalAlignment;

        public HorizontalAlignmentType HorizontalAlignment;

        public GridData GridLayout;

        /// <summary>
        /// Set by SetLayout; not serialized.
        /// </summary>
        [NonSerialized]
        public Rectangle LayoutRectangle;

        [NonSerialized]
        public Rectangle RenderRectangle;

        [NonSerialized]
        public bool IsLayoutDirty;

        [NonSerialized]
        public bool IsChildLayoutDirty;

        public String XamlTypeName;

        [NonSerialized]
        private object ExplicitDataContext;

        [NonSerialized]
        private object ImplicitDataContext;


        /// <summary>
        /// The field order here is the stream format and must match Deserialize exactly. It writes
        /// strings, sizes, four margins, colour channels as floats, enums as single bytes, then
        /// grid data, Resources and RenderTransform, each of the last three preceded by a presence
        /// flag. Dependency properties such as Opacity are not written here; they belong to the
        /// table the base call handles.
        /// </summary>
        public override void Serialize(BinaryWriter writer)
        {
            base.Serialize(writer);

            writer.Write(Name);
            writer.Write(Key);
            writer.Write(Width);
            writer.Write(Height);
            writer.Write(Margin[0]);
            writer.Write(Margin[1]);
            writer.Write(Margin[2]);
            writer.Write(Margin[3]);
            writer.Write(Background.R);
            writer.Write(Background.G);
            writer.Write(Background.B);
            writer.Write(Background.A);
            writer.Write(IsHitTestVisible);
            writer.Write(RenderTransformOrigin.X);
            writer.Write(RenderTransformOrigin.Y);
            writer.Write(ClipToBounds);
            writer.Write((byte)HorizontalAlignment);
            writer.Write((byte)VerticalAlignment);
            writer.Write(XamlTypeName);
            writer.Write(GridLayout != null);
            if (GridLayout != null)
            {
                writer.Write(GridLayout.GridColumn);
                writer.Write(GridLayout.GridColumnSpan);
                writer.Write(GridLayout.GridRow);
                writer.Write(GridLayout.GridRowSpan);
            }
            writer.Write(Resources != null);
            if (Resources != null)
            {
                SuperSerializer.SerializeTree(Resources, writer);
            }
            writer.Write(RenderTransform != null);
            if (RenderTransform != null)
            {
                SuperSerializer.SerializeTree(RenderTransform, writer);
            }
        }

        /// <summary>
        /// Reads in the same order as Serialize. Margin is allocated first because the stream
        /// always carries four values. Grid data, Resources and RenderTransform are assigned only
        /// when their flag is set; otherwise they keep their current values.
        /// </summary>
        public override void Deserialize(BinaryReader reader)
        {
            base.Deserialize(reader);

            Margin = new float[4];
            Name = reader.ReadString();
            Key = reader.ReadString();
            Width = reader.ReadSingle();
            Height = reader.ReadSingle();
            Margin[0] = reader.ReadSingle();
            Margin[1] = reader.ReadSingle();
            Margin[2] = reader.ReadSingle();
            Margin[3] = reader.ReadSingle();
            Background.R = reader.ReadSingle();
            Background.G = reader.ReadSingle();
            Background.B = reader.ReadSingle();
            Background.A = reader.ReadSingle();
            IsHitTestVisible = reader.ReadBoolean();
            RenderTransformOrigin.X = reader.ReadSingle();
            RenderTransformOrigin.Y = reader.ReadSingle();
            ClipToBounds = reader.ReadBoolean();
            HorizontalAlignment = (HorizontalAlignmentType)reader.ReadByte();
            VerticalAlignment = (VerticalAlignmentType)reader.ReadByte();
            XamlTypeName = reader.ReadString();
            bool hasGridData = reader.ReadBoolean();
            if (hasGridData)
            {
                GridLayout = new GridData();
                GridLayout.GridColumn = reader.ReadInt32();
                GridLayout.GridColumnSpan = reader.ReadInt32();
                GridLayout.GridRow = reader.ReadInt32();
                GridLayout.GridRowSpan = reader.ReadInt32();
            }
            bool hasResources = reader.ReadBoolean();
            if (hasResources)
            {
                Resources = SuperSerializer.DeserializeTree(reader) as ResourceDictionary;
            }
            bool hasRenderTransform = reader.ReadBoolean();
            if (hasRenderTransform)
            {
                RenderTransform = SuperSerializer.DeserializeTree(reader) as RenderTransform;
            }
        }

        /// <summary>
        /// The getter returns the effective context, which may come from an ancestor. The setter
        /// unbinds the current context, binds the new value to this element and its descendants,
        /// then records it as explicit.
        /// </summary>
        public object DataContext
        {
            get
            {
                return ImplicitDataContext;
            }
            set
            {
                if (ImplicitDataContext != null)
                {
                    BindDataContext(null, true);
                }
                if (value != null)
                {
                    BindDataContext(value, true);
                    // This runs after BindDataContext has subscribed the handlers, so any
                    // PropertyChanged events that OnPropertyChanged raises for each public
                    // property name reach them.
                    DataContextBase dcb = value as DataContextBase;
                    if (dcb != null)
                    {
                        PropertyInfo[] props = value.GetType().GetProperties();
                        foreach (PropertyInfo prop in props)
                        {
                            dcb.OnPropertyChanged(prop.Name);
                        }
                    }
                }
                // Stored last. During the BindDataContext calls above the old explicit value is
                // still set, which does not block them because they pass bindExplicit true.
                ExplicitDataContext = value;
            }
        }

        /// <summary>
        /// Foreground, Opacity and Visibility are assigned through SetValue, which works because
        /// the constructor has already created their dependency entries.
        /// </summary>
        public override void SetDefaults()
        {
            base.SetDefaults();

            XamlTypeName = "";
            Name = "";
            Key = "";
            Width = -1.0f;
            Height = -1.0f;
            Foreground = Colour.Black;
            Background = Colour.Transparent;
            Opacity = 1.0f;
            GridLayout = null;
            VerticalAlignment = VerticalAlignmentType.Center;
            HorizontalAlignment = HorizontalAlignmentType.Center;
            Margin = new float[4];
            RenderTransformOrigin = new Vector(0.5f, 0.5f);
            ClipToBounds = false;
            IsLayoutDirty = true;
            Visibility = VisibilityType.Visible;
            IsHitTestVisible = true;
        }

        public void SetNameFromString(String str)
        {
            Name = str;
        }

        public void SetKeyFromString(String str)
        {
            Key = str;
        }

        public void SetWidthFromString(String str)
        {
            Width = XamlStringParseHelpers.ParseFloat(str, Width);
        }

        public void SetHeightFromString(String str)
        {
            Height = XamlStringParseHelpers.ParseFloat(str, Height);
        }

        public void SetForegroundFromString(String str)
        {
            if (!XamlStringParseHelpers.ParseBinding(str, this, ForegroundProperty))
            {
                Foreground = XamlStringParseHelpers.ParseColour(str, Foreground);
            }
        }

        public void SetBackgroundFromString(String str)
        {
            Background = XamlStringParseHelpers.ParseColour(str, Background);
        }

        public void SetOpacityFromString(String str)
        {
            if (!XamlStringParseHelpers.ParseBinding(str, this, OpacityProperty))
            {
                Opacity = XamlStringParseHelpers.ParseFloat(str, Opacity);
            }
        }

        public void SetClipToBoundsFromString(String str)
        {
            ClipToBounds = XamlStringParseHelpers.ParseBool(str, ClipToBounds);
        }

        public void SetIsHitTestVisibleFromString(String str)
        {
            IsHitTestVisible = XamlStringParseHelpers.ParseBool(str, IsHitTestVisible);
        }

        /// <summary>
        /// Creates GridData on first use, so any of the grid setters can run first. -1 is the unset
        /// marker GridData uses.
        /// </summary>
        public void SetRowFromString(String str)
        {
            if (GridLayout == null)
            {
                GridLayout = new GridData();
            }
            GridLayout.GridRow = XamlStringParseHelpers.ParseInt(str, -1);
        }

        /// <summary>
        /// Same effect as SetRowFromString; the other Grid* setters below pair up with their short
        /// forms in the same way.
        /// </summary>
        public void SetGridRowFromString(String str)
        {
            SetRowFromString(str);
        }

        public void SetRowSpanFromString(String str)
        {
            if (GridLayout == null)
            {
                GridLayout = new GridData();
            }
            GridLayout.GridRowSpan = XamlStringParseHelpers.ParseInt(str, -1);
        }

        public void SetGridRowSpanFromString(String str)
        {
            SetRowSpanFromString(str);
        }

        public void SetColumnSpanFromString(String str)
        {
            if (GridLayout == null)
            {
                GridLayout = new GridData();
            }
            GridLayout.GridColumnSpan = XamlStringParseHelpers.ParseInt(str, -1);
        }

        public void SetGridColumnSpanFromString(String str)
        {
            SetColumnSpanFromString(str);
        }

        public void SetColumnFromString(String str)
        {
            if (GridLayout == null)
            {
                GridLayout = new GridData();
            }
            GridLayout.GridColumn = XamlStringParseHelpers.ParseInt(str, -1);
        }

        public void SetGridColumnFromString(String str)
        {
            SetColumnFromString(str);
        }

        public void SetVisibilityFromString(String str)
        {
            if (!XamlStringParseHelpers.ParseBinding(str, this, VisibilityProperty))
            {
                Visibility = XamlStringParseHelpers.ParseEnum<VisibilityType>(str, Visibility);
            }
        }

        public void SetHorizontalAlignmentFromString(String str)
        {
            HorizontalAlignment = XamlStringParseHelpers.ParseEnum<HorizontalAlignmentType>(str, HorizontalAlignment);
        }

        public void SetVerticalAlignmentFromString(String str)
        {
            VerticalAlignment = XamlStringParseHelpers.ParseEnum<VerticalAlignmentType>(str, VerticalAlignment);
        }

        public void SetMarginFromString(String str)
        {
            Margin = XamlStringParseHelpers.ParseVector(str, Margin);
        }

        /// <summary>
        /// Splits on commas and parses the first two parts, using 0 for any missing part: "0.5, 1"
        /// gives (0.5, 1) and "0.3" gives (0.3, 0). Both components are assigned on every path,
        /// which C# requires before the uninitialised struct v can be copied.
        /// </summary>
        public void SetRenderTransformOriginFromString(String str)
        {
            Vector v;
            String[] vals = str.Split(',');
            if (vals.Length > 0)
            {
                v.X = XamlStringParseHelpers.ParseFloat(vals[0].Trim(), 0.0f);
            }
            else
            {
                v.X = 0.0f;
            }
            if (vals.Length > 1)
            {
                v.Y = XamlStringParseHelpers.ParseFloat(vals[1].Trim(), 0.0f);
            }
            else
            {
                v.Y = 0.0f;
            }
            RenderTransformOrigin = v;
        }

        public void SetBorderThicknessFromString(String str)
        {

        }

        public void SetPaddingFromString(String str)
        {

        }

        /// <summary>
        /// Recreates the static updater lists if they are null and marks the copy's layout dirty so
        /// it is laid out again.
        /// </summary>
        public override void AfterClone()
        {
            if (Updaters == null)
            {
                Updaters = new List<UpdaterRecord>();
            }
            if (NewUpdaters == null)
            {
                NewUpdaters = new List<UpdaterRecord>();
            }
            IsLayoutDirty = true;
        }

        public virtual void Draw(GuiRendererContext context) { }

        /// <summary>
        /// The default layout takes the whole rectangle on top of the stack; Image overrides this
        /// to size itself within that rectangle.
        /// </summary>
        public virtual Rectangle UpdateLayout(GuiLayoutContext context)
        {
            return context.RectangleStack.Peek();
        }

        public virtual void SetLayout(Rectangle rectangle)
        {
            LayoutRectangle = rectangle;
        }

        /// <summary>
        /// Unsubscribes from the previous context, stores the new one, and subscribes only if this
        /// element has a data binding. It then recurses into UIElement children with bindExplicit
        /// false, so a child with its own explicit context keeps it, and so does that child's whole
        /// subtree.
        /// </summary>
        private void BindDataContext(object context, bool bindExplicit)
        {
            if (ExplicitDataContext == null || bindExplicit)
            {
                System.ComponentModel.INotifyPropertyChanged lastDC = ImplicitDataContext as System.ComponentModel.INotifyPropertyChanged;
                if (lastDC != null)
                {
                    lastDC.PropertyChanged -= BindingHandler;
                }
                ImplicitDataContext = context;
                System.ComponentModel.INotifyPropertyChanged newDC = ImplicitDataContext as System.ComponentModel.INotifyPropertyChanged;
                if (newDC != null && AnyDependencyBindingsRegistered())
                {
                    newDC.PropertyChanged += BindingHandler;
                }

                foreach (Node child in Children)
                {
                    UIElement e = child as UIElement;
                    if (e != null)
                    {
                        e.BindDataContext(context, false);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the changed property from the current context by reflection and forwards non-null
        /// values. If the property changes to null, or the name is not a public property, bound
        /// targets are left untouched.
        /// </summary>
        private void BindingHandler(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            PropertyInfo prop = ImplicitDataContext.GetType().GetProperty(e.PropertyName);
            if (prop != null)
            {
                object value = prop.GetValue(ImplicitDataContext, null);
                if (value != null)
                {
                    UpdateDependencyBindingValue(e.PropertyName, value);
                }
            }
        }

        public virtual bool OnTouchDown(Touch touch)
        {
            //returns whether or not the event was handled
            return false;
        }

        public virtual bool OnTouchMove(Touch touch)
        {
            //returns whether or not the event was handled
            return false;
        }

        public virtual bool OnTouchUp(Touch touch, bool touchOver)
        {
            //returns whether or not the event was handled
            return false;
        }

        public virtual bool BlocksTouches()
        {
            return true;
        }

        /// <summary>
        /// Adds the record to the static NewUpdaters list shared by all elements; the registering
        /// element itself is not recorded.
        /// </summary>
        public void RegisterUpdater(Func<float,Object,bool> updaterFunction, Object context)
        {
            NewUpdaters.Add(new UpdaterRecord { Updater = updaterFunction, Context = context });
        }
    };
}
