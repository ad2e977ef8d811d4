/*
 * Node of a tree that mirrors UIElements, holding its element, a parent link and a child list that
 * starts empty.
 */
using System;
using System.Collections.Generic;
using TalmeTia.Elements;

namespace TalmeTia.Rendering
{
    [Serializable]
    public class VisualTreeElement
    {
        public List<VisualTreeElement> Children;
        public UIElement Node;
        public VisualTreeElement Parent;

        public VisualTreeElement()
        {
            Children = new List<VisualTreeElement>();
        }
    }
}
