/*
 * Render transform whose nine float parameters (centre, rotation, scale, skew and translation) are
 * kept in dependency properties, so each can hold either a plain value or a data binding. Every
 * setter writes the dependency value and then calls GuiUtils.SetRenderTransformTreeDirty. Any
 * change, including those made by SetDefaults and the string setters, therefore raises that dirty
 * mark. The string setters are the XAML entry points: each first tries to install a binding and
 * otherwise parses an invariant-culture float. UpdateRenderTransform defers to the base class.
 */
using System;
using TalmeTia.Utilities;

namespace TalmeTia.Elements
{
    [System.Serializable]
    public class CompositeTransform : RenderTransform
    {
        /// <summary>
        /// Each property is registered under its own name with type float. The getters cast the
        /// stored object straight to float, and the setters only ever store float values.
        /// </summary>
        public static readonly DependencyProperty CenterXDependency = DependencyProperty.Register("CenterX", typeof(float), typeof(CompositeTransform));
        public static readonly DependencyProperty CenterYDependency = DependencyProperty.Register("CenterY", typeof(float), typeof(CompositeTransform));
        public static readonly DependencyProperty RotationDependency = DependencyProperty.Register("Rotation", typeof(float), typeof(CompositeTransform));
        public static readonly DependencyProperty ScaleXDependency = DependencyProperty.Register("ScaleX", typeof(float), typeof(CompositeTransform));
        public static readonly DependencyProperty ScaleYDependency = DependencyProperty.Register("ScaleY", typeof(float), typeof(CompositeTransform));
        public static readonly DependencyProperty SkewXDependency = DependencyProperty.Register("SkewX", typeof(float), typeof(CompositeTransform));
        public static readonly DependencyProperty SkewYDependency = DependencyProperty.Register("SkewY", typeof(float), typeof(CompositeTransform));
        public static readonly DependencyProperty TranslateXDependency = DependencyProperty.Register("TranslateX", typeof(float), typeof(CompositeTransform));
        public static readonly DependencyProperty TranslateYDependency = DependencyProperty.Register("TranslateY", typeof(float), typeof(CompositeTransform));

        public float CenterX
        {
            get { return (float)GetValue(CenterXDependency); }
            // There is no equality check, so assigning the same value again still marks the tree
            // dirty.
            set { SetValue(CenterXDependency, value); GuiUtils.SetRenderTransformTreeDirty(this); }
        }
        public float CenterY
        {
            get { return (float)GetValue(CenterYDependency); }
            set { SetValue(CenterYDependency, value); GuiUtils.SetRenderTransformTreeDirty(this); }
        }
        public float Rotation
        {
            get { return (float)GetValue(RotationDependency); }
            set { SetValue(RotationDependency, value); GuiUtils.SetRenderTransformTreeDirty(this); }
        }
        public float ScaleX
        {
            get { return (float)GetValue(ScaleXDependency); }
            set { SetValue(ScaleXDependency, value); GuiUtils.SetRenderTransformTreeDirty(this); }
        }
        public float ScaleY
        {
            get { return (float)GetValue(ScaleYDependency); }
            set { SetValue(ScaleYDependency, value); GuiUtils.SetRenderTransformTreeDirty(this); }
        }
        public float SkewX
        {
            get { return (float)GetValue(SkewXDependency); }
            set { SetValue(SkewXDependency, value); GuiUtils.SetRenderTransformTreeDirty(this); }
        }
        public float SkewY
        {
            get { return (float)GetValue(SkewYDependency); }
            set { SetValue(SkewYDependency, value); GuiUtils.SetRenderTransformTreeDirty(this); }
        }
        public float TranslateX
        {
            get { return (float)GetValue(TranslateXDependency); }
            set { SetValue(TranslateXDependency, value); GuiUtils.SetRenderTransformTreeDirty(this); }
        }
        public float TranslateY
        {
            get { return (float)GetValue(TranslateYDependency); }
            set { SetValue(TranslateYDependency, value); GuiUtils.SetRenderTransformTreeDirty(this); }
        }

        /// <summary>
        /// Resets to the identity transform: both scales are 1 and everything else is 0. Each
        /// assignment goes through its property setter, so after the base defaults this marks the
        /// transform tree dirty nine times.
        /// </summary>
        public override void SetDefaults()
        {
            base.SetDefaults();
            this.CenterX = 0;
            this.CenterY = 0;
            this.Rotation = 0;
            this.ScaleX = 1;
            this.ScaleY = 1;
            this.SkewX = 0;
            this.SkewY = 0;
            this.TranslateX = 0;
            this.TranslateY = 0;
        }

        /// <summary>
        /// All nine string setters follow this shape. For "{Binding Angle}", ParseBinding installs
        /// a binding and the current value is left alone. For "1.5" it returns false and the
        /// property becomes 1.5. For "abc", parsing fails and the current value is kept.
        /// </summary>
        public void SetCenterXFromString(string str)
        {
            // A binding string without a path, such as "{Binding ElementName=box}", makes
            // ParseBinding return false. The string then falls through to ParseFloat, which cannot
            // parse it and keeps the current value.
            if (!Loaders.XamlStringParseHelpers.ParseBinding(str, this, CenterXDependency))
            {
                // The current value is passed as the fallback, so unparseable text leaves the
                // property unchanged. The setter still runs, so the tree is still marked dirty.
                this.CenterX = Loaders.XamlStringParseHelpers.ParseFloat(str, this.CenterX);
            }
        }
        public void SetCenterYFromString(string str)
        {
            if (!Loaders.XamlStringParseHelpers.ParseBinding(str, this, CenterYDependency))
            {
                this.CenterY = Loaders.XamlStringParseHelpers.ParseFloat(str, this.CenterY);
            }
        }
        public void SetRotationFromString(string str)
        {
            if (!Loaders.XamlStringParseHelpers.ParseBinding(str, this, RotationDependency))
            {
                this.Rotation = Loaders.XamlStringParseHelpers.ParseFloat(str, this.Rotation);
            }
        }
        public void SetScaleXFromString(string str)
        {
            if (!Loaders.XamlStringParseHelpers.ParseBinding(str, this, ScaleXDependency))
            {
                this.ScaleX = Loaders.XamlStringParseHelpers.ParseFloat(str, this.ScaleX);
            }
        }
        public void SetScaleYFromString(string str)
        {
            if (!Loaders.XamlStringParseHelpers.ParseBinding(str, this, ScaleYDependency))
            {
                this.ScaleY = Loaders.XamlStringParseHelpers.ParseFloat(str, this.ScaleY);
            }
        }
        public void SetSkewXFromString(string str)
        {
            if (!Loaders.XamlStringParseHelpers.ParseBinding(str, this, SkewXDependency))
            {
                this.SkewX = Loaders.XamlStringParseHelpers.ParseFloat(str, this.SkewX);
            }
        }
        public void SetSkewYFromString(string str)
        {
            if (!Loaders.XamlStringParseHelpers.ParseBinding(str, this, SkewYDependency))
            {
                this.SkewY = Loaders.XamlStringParseHelpers.ParseFloat(str, this.SkewY);
            }
        }
        public void SetTranslateXFromString(string str)
        {
            if (!Loaders.XamlStringParseHelpers.ParseBinding(str, this, TranslateXDependency))
            {
                this.TranslateX = Loaders.XamlStringParseHelpers.ParseFloat(str, this.TranslateX);
            }
        }
        public void SetTranslateYFromString(string str)
        {
            if (!Loaders.XamlStringParseHelpers.ParseBinding(str, this, TranslateYDependency))
            {
                this.TranslateY = Loaders.XamlStringParseHelpers.ParseFloat(str, this.TranslateY);
            }
        }

        public override void UpdateRenderTransform()
        {
            base.UpdateRenderTransform();
        }

    }
}
