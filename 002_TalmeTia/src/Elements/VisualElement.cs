/*
 * Adds nothing to UIElement; Image derives from it as a drawable element.
 */
using System;
using TalmeTia.Common;

namespace TalmeTia.Elements
{
    [Serializable]
    public class VisualElement : UIElement
    {
    }
}
