/*
 * Lays out, hit-tests and draws a tree of UI elements, and keeps the dirty flags that decide which
 * subtrees need that work. Layout walks down the tree using a stack of rectangles in the layout
 * context, whose top entry is always the area the current element is placed in. It recomputes only
 * flagged branches, so the dirty helpers must mark both the changed subtree and its ancestors.
 * Input tests each element's children in reverse order before the element itself, and records the
 * element that handles a touch as its owner. Drawing pushes opacity, transform and scissor state,
 * derives each element's on-screen rectangle from the stacked transforms, and skips branches
 * outside the current scissor.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TalmeTia;
using TalmeTia.Common;
using TalmeTia.Elements;
using TalmeTia.Rendering;

namespace TalmeTia.Utilities
{
    public static class GuiUtils
    {
        /// <summary>
        /// Values are distinct bits, so SendInputEvent and HandleInputEvent can OR them into one
        /// int; callers test a result with a mask, e.g. 3 means both a handler and a blocker were
        /// hit.
        /// </summary>
        public enum InputEventResult
        {
            HitBlocker = 1,
            HitHandler = 2,
        }

        #region Debug Stats
        /// <summary>
        /// Debug counters, incremented by the layout and draw walks and cleared only by
        /// ResetCounters; they are shared static state across every tree these helpers process.
        /// </summary>
        public static int NumElementsVisited = 0;
        public static int NumElementsVisible = 0;
        public static int NumElementsThatClip = 0;
        public static int NumElementsWithRenderTransform = 0;
        public static int NumElementsScissored = 0;
        public static int NumElementsDrawn = 0;
        public static int NumUpdateElementsVisited = 0;
        public static int NumUpdateElementsUpdated = 0;
        #endregion

        #region Maths
        /// <summary>
        /// Linear interpolation: t of 0 gives a, t of 1 gives b, and t outside 0..1 extrapolates
        /// because it isn't clamped; Lerp(100, 200, 0.5) gives 150, which is how the draw methods
        /// turn a relative transform origin into a point inside the layout rectangle.
        /// </summary>
        public static float Lerp(float a, float b, float t)
        {
            return (a * (1.0f - t)) + (b * t);
        }

        /// <summary>
        /// Hermite curve between two edges: with edge0 0 and edge1 10, x 5 maps to 0.5 and then to
        /// 0.25 * 2 = 0.5, while x below edge0 or above edge1 returns 0 or 1.
        /// </summary>
        public static float SmoothStep(float edge0, float edge1, float x)
        {
            // Scale, bias and saturate x to 0..1 range
            x = Saturate((x - edge0) / (edge1 - edge0));
            // Evaluate polynomial
            return x * x * (3 - 2 * x);
        }

        public static float Clamp01(float v)
        {
            return Clamp(v, 0.0f, 1.0f);
        }

        public static float Saturate(float v)
        {
            return Clamp01(v);
        }

        /// <summary>
        /// Min is applied after max, so when min exceeds max the result is min; Clamp(5, 0, 1) is 1
        /// and Clamp(-2, 0, 1) is 0.
        /// </summary>
        public static float Clamp(float v, float min, float max)
        {
            return Math.Max(min, Math.Min(max, v));
        }



        #endregion

        #region Tree Helpers
        /// <summary>
        /// Starts at root itself, so the element is returned when its own name matches; the climb
        /// ends with null at the top or at the first parent that is not a UIElement, even if a node
        /// above that carries the name.
        /// </summary>
        public static Node FindNamedAncestor(UIElement root, string name)
        {
            if (root.Name == name)
                return root;
            if (root.Parent == null)
                return null;

            if (root.Parent is UIElement)
                return FindNamedAncestor(root.Parent as UIElement, name);

            return null;
        }

        /// <summary>
        /// Depth-first, pre-order search: the element is tested before its children and children in
        /// list order, so the first match on that path wins when names repeat; children that aren't
        /// UIElements are skipped along with everything beneath them.
        /// </summary>
        public static UIElement FindElement(UIElement root, string name)
        {
            if (root.Name == name)
                return root;

            foreach (Node node in root.Children)
            {
                UIElement uiNode = node as UIElement;
                if (uiNode != null)
                {
                    UIElement found = GuiUtils.FindElement(uiNode, name);
                    if (found != null)
                        return found;
                }
            }
            return null;
        }
        #endregion

        #region Layout
        /// <summary>
        /// On entry the top of context.RectangleStack must be the rectangle this element sits in,
        /// and the stack is left as it was on return. A clean element with clean children is
        /// skipped with its whole subtree, so changes only show after the dirty helpers have marked
        /// the path down to them.
        /// </summary>
        public static void UpdateLayout(GuiLayoutContext context, UIElement element)
        {
            NumUpdateElementsVisited++;

            if (element.IsLayoutDirty)
            {
                NumUpdateElementsUpdated++;
                bool pushed = false;


                // A Panel parent hands out a cell for this element based on its GridLayout; that
                // cell replaces the parent's rectangle as the area for sizing and alignment, and
                // it is popped at the end.
                Panel parentPanel = element.Parent as Panel;
                if (parentPanel != null)
                {
                    UIElement.GridData gridData = element.GridLayout;
                    Rectangle slotRect = parentPanel.GetTargetRectangle(context.RectangleStack.Peek(), gridData);
                    context.RectangleStack.Push(slotRect);
                    pushed = true;

                }

                Rectangle parentRect = context.RectangleStack.Peek();
                Rectangle layoutRect = new Rectangle();

                // A width of -1 or less means fill the parent minus the left and right margins
                // (indices 0 and 2); a parent 200 wide with margins 10 and 20 gives 170. Heights
                // use indices 1 and 3 the same way.
                if (element.Width > -1)
                    layoutRect.Width = element.Width;
                else
                    layoutRect.Width = (parentRect.Width - element.Margin[0] - element.Margin[2]);

                if (element.Height > -1)
                    layoutRect.Height = element.Height;
                else
                    layoutRect.Height = (parentRect.Height - element.Margin[1] - element.Margin[3]);

                // The element only measures itself when both sizes are positive; its own
                // UpdateLayout sees the tentative rectangle on the stack and returns the one that
                // is kept. Otherwise the rectangle keeps the computed size at position zero, and
                // alignment places it.
                if (layoutRect.Width > 0.0f && layoutRect.Height > 0.0f)
                {
                    context.RectangleStack.Push(layoutRect);        //a pushed rect goes for layout of children
                    layoutRect = element.UpdateLayout(context);
                    context.RectangleStack.Pop();
                }

                //horizontal alignment
                var halignType = element.HorizontalAlignment;
                switch (halignType)
                {
                    case UIElement.HorizontalAlignmentType.Center:
                        // With a filled width, the X returned by the element is taken as an offset
                        // from the parent's left edge plus the left margin. With a fixed width the
                        // box is centered and shifted by half the margin difference: parent at X 0
                        // and width 200, box 100, margins 10 and 30 gives -10 + 50 = 40.
                        if (element.Width < 0)
                            layoutRect.X += (parentRect.X + element.Margin[0]);
                        else
                            layoutRect.X = parentRect.X + (element.Margin[0] - element.Margin[2]) / 2.0f + (parentRect.Width - layoutRect.Width) / 2;
                        break;
                    case UIElement.HorizontalAlignmentType.Left:
                        layoutRect.X = parentRect.X + element.Margin[0];
                        break;
                    case UIElement.HorizontalAlignmentType.Right:
                        // Right alignment puts the right edge at the parent's right edge minus the
                        // right margin; Stretch below uses the parent's X and ignores the left
                        // margin.
                        layoutRect.X = parentRect.Right - layoutRect.Width - element.Margin[2];
                        break;
                    case UIElement.HorizontalAlignmentType.Stretch:
                        layoutRect.X = parentRect.X;
                        break;
                }

                //vertical alignment
                var valignType = element.VerticalAlignment;
                // Vertical placement mirrors the horizontal switch, with top and bottom margins at
                // indices 1 and 3.
                switch (valignType)
                {
                    case UIElement.VerticalAlignmentType.Center:
                        if (element.Height < 0)
                            layoutRect.Y += (parentRect.Y + element.Margin[1]);
                        else
                            layoutRect.Y = parentRect.Y + (element.Margin[1] - element.Margin[3]) / 2.0f + (parentRect.Height - layoutRect.Height) / 2;
                        break;
                    case UIElement.VerticalAlignmentType.Top:
                        layoutRect.Y = parentRect.Y + element.Margin[1];
                        break;
                    case UIElement.VerticalAlignmentType.Bottom:
                        layoutRect.Y = parentRect.Bottom - layoutRect.Height - element.Margin[3];
                        break;
                    case UIElement.VerticalAlignmentType.Stretch:
                        layoutRect.Y = parentRect.Y;
                        break;
                }

                // The stored rectangle becomes the parent area for the children, pushed next; the
                // two pops that follow undo this push and then the grid cell push, in reverse
                // order.
                element.SetLayout(layoutRect);

                context.RectangleStack.Push(layoutRect);   //make a new rect for children
                foreach (Node node in element.Children)
                {
                    UIElement child = node as UIElement;
                    if (child != null)
                        UpdateLayout(context, child);
                }


                context.RectangleStack.Pop();

                if (pushed)
                    context.RectangleStack.Pop();

                // Both flags are cleared because every child was just laid out in full against the
                // new rectangle.
                element.IsLayoutDirty = false;
                element.IsChildLayoutDirty = false;
            }
            else if (element.IsChildLayoutDirty)
            {
                // Only some descendants changed, so this element keeps its stored rectangle and
                // hands it to the children, which recurse and skip themselves if they are clean.
                context.RectangleStack.Push(element.LayoutRectangle);   //make a new rect for children
                foreach (Node node in element.Children)
                {
                    UIElement child = node as UIElement;
                    if (child != null)
                        UpdateLayout(context, child);
                }
                context.RectangleStack.Pop();

                element.IsChildLayoutDirty = false;
            }

        }
        #endregion

        #region Input
        /// <summary>
        /// Pre-order collection that includes element itself; a child that isn't a UIElement ends
        /// that branch.
        /// </summary>
        private static void CollectElements<T>(UIElement element, List<T> outputList)
            where T : UIElement
        {
            T correctType = element as T;
            if (correctType != null)
                outputList.Add(correctType);

            foreach (Node node in element.Children)
            {
                UIElement child = node as UIElement;
                if (child != null)
                    CollectElements<T>(child, outputList);
            }
        }

        /// <summary>
        /// Same pre-order as FindElement, matching on type, so the root wins if it is a T;
        /// default(T) is null here because T is a class.
        /// </summary>
        public static T FindFirstElementOfType<T>(UIElement root) where T : UIElement
        {
            if (root is T)
                return root as T;

            foreach (Node node in root.Children)
            {
                UIElement child = node as UIElement;
                if (child != null)
                {
                    T found = FindFirstElementOfType<T>(child);
                    if (found != null)
                        return found;
                }
            }
            return default(T);
        }

        /// <summary>
        /// Returns a new list on every call, empty rather than null when nothing matches.
        /// </summary>
        public static List<T> FindAllElementsOfType<T>(UIElement root) where T : UIElement
        {
            List<T> allElements = new List<T>();
            CollectElements(root, allElements);
            return allElements;
        }

        /// <summary>
        /// Returns the OR of InputEventResult bits for this subtree, or 0 when the touch misses or
        /// the element isn't visible. The test uses LayoutRectangle, so a point outside an
        /// element's layout box reaches neither it nor any of its children.
        /// </summary>
        private static int SendInputEvent(UIElement element, Touch touch, string[] buttonOverrideNames)
        {
            int result = 0;

            if (element.Visibility == UIElement.VisibilityType.Visible)
            {
                bool hitTestThisElement = element.LayoutRectangle.Contains(touch.Position);

                if (hitTestThisElement)
                {
                    // Test children first as it's the highest Z order.
                    // Iterate in reverse so things on top are tested first.
                    for (int childIndex = element.Children.Count - 1; childIndex >= 0; --childIndex)
                    {
                        UIElement uiNode = element.Children[childIndex] as UIElement;
                        if (uiNode != null)
                        {
                            // A child that only reports a blocker does not stop the loop, so
                            // siblings beneath it and this element still get the touch; only a
                            // handler hit returns at once.
                            int childResults = SendInputEvent(uiNode, touch, buttonOverrideNames);
                            result |= childResults;

                            if ((result & (int)InputEventResult.HitHandler) != 0)
                                return result;
                        }
                    }

                    // This element hasn't been claimed for a touch yet, or we claimed it.
                    if (touch.Owner == null || touch.Owner == element)
                    {
                        // Runs only when no other element owns the touch; an element that isn't
                        // hit-test visible still passes the touch to its children above but never
                        // handles or blocks it itself.
                        if (element.IsHitTestVisible)
                        {
                            // Test the touches against this element now.
                            // If it passes the hit test, do it now.
                            bool touchHandled = false;

                            // With an override list, only elements named in it, plus any
                            // ScrollingListScrollController, get the handler call; a filtered
                            // element can still report a blocker below.
                            if (buttonOverrideNames != null && !buttonOverrideNames.Contains<string>(element.Name) && !(element is ScrollingListScrollController))
                            {
                                // do not send input to elements that are not in our button list
                            }
                            else
                            {
                                switch (touch.CurrentState)
                                {
                                    case Touch.State.Started:
                                        if (element.OnTouchDown(touch))
                                            touchHandled = true;
                                        break;
                                    case Touch.State.Moving:
                                        if (element.OnTouchMove(touch))
                                            touchHandled = true;
                                        break;
                                    case Touch.State.Finished:
                                        // On this hit-tested path the up event always passes true
                                        // as the second argument.
                                        if (element.OnTouchUp(touch, true))
                                            touchHandled = true;
                                        break;
                                }
                            }

                            // Handling claims the touch, so HandleInputEvent sends its later moves
                            // straight to this element.
                            if (touchHandled)
                            {
                                result |= (int)InputEventResult.HitHandler;
                                touch.Owner = element;
                            }

                            //if this element swallows touches, or is a window element. Windows swallow
                            //input no matter what so that the UI hierarchy stays modal.
                            if (element.BlocksTouches())
                            {
                                result |= (int)InputEventResult.HitBlocker;
                            }
                        }
                    }
                }
            }

            return result;
        }

        public static int HandleInputEvent(UIElement element, Touch touch, string[] buttonOverrideNames)
        {
            if (touch.Owner != null && (touch.CurrentState != Touch.State.Finished))
            {
                // Only moves take the shortcut; a start or end event for an owned touch still goes
                // through the hit-test walk, where only the owner can handle it, and then only if
                // the point lies inside its layout rectangle and those of its ancestors.
                if (touch.CurrentState == Touch.State.Moving)
                {
                    UIElement uiElement = touch.Owner as UIElement;
                    uiElement.OnTouchMove(touch);
                    return (int)InputEventResult.HitHandler | (int)InputEventResult.HitBlocker;  //dont test against siblings
                }
            }

            return SendInputEvent(element, touch, buttonOverrideNames);
        }
        #endregion

        #region Visual Tree
        /// <summary>
        /// Walks a VisualTreeElement tree, whose children may differ from the node's own Children,
        /// with the same steps as DrawElement minus the button override. OpacityStack and
        /// ScissorStack must hold a base entry, since both are peeked before anything is pushed.
        /// </summary>
        public static void DrawVisualTreeElement(GuiRendererContext context, VisualTreeElement visualElement)
        {
            NumElementsVisited++;

            UIElement element = visualElement.Node;

            if (!element.BlocksDraw)
            {
                if (element.Visibility == UIElement.VisibilityType.Visible)
                {
                    NumElementsVisible++;

                    // Opacities multiply down the tree: parent 0.5 and element 0.8 give 0.4 for
                    // this element and as the base for its children.
                    context.OpacityStack.Push(element.Opacity * context.OpacityStack.Peek());


                    //renderTransform
                    if (element.RenderTransform != null)
                    {
                        if (element.RenderTransform.IsRenderTransformDirty)
                            element.RenderTransform.UpdateRenderTransform();

                        CompositeTransform trans = element.RenderTransform as CompositeTransform;
                        if (trans != null)
                        {
                            // The origin is relative to the layout box: an origin X of 0.5 on a
                            // box from 100 to 200 puts the pivot at 150.
                            float originX = Lerp(element.LayoutRectangle.Left, element.LayoutRectangle.Right, element.RenderTransformOrigin.X);
                            float originY = Lerp(element.LayoutRectangle.Top, element.LayoutRectangle.Bottom, element.RenderTransformOrigin.Y);


                            //needed for hit testing, to undo transformed parent rects (we need to apply backwards when hit testing).
                            GuiRendererContext.RenderTransformRecord record = new GuiRendererContext.RenderTransformRecord(
                                originX,
                                originY,
                                trans.TranslateX,
                                trans.TranslateY,
                                trans.ScaleX,
                                trans.ScaleY,
                                trans.Rotation);
                            context.RenderTransformStack.Push(record);


                            context.PlatformRenderer.PushRenderTransform(trans, originX, originY);
                            NumElementsWithRenderTransform++;
                        }
                    }


                    // Runs after this element's own transform is pushed, so RenderRectangle
                    // includes it as well as every ancestor's.
                    ApplyRenderTransform(element, context.RenderTransformStack);



                    if (element.ClipToBounds)
                    {
                        context.PlatformRenderer.PushScissorRectangle(element.LayoutRectangle);
                        NumElementsThatClip++;
                    }

                    // Culling compares the transformed RenderRectangle with the scissor top; a
                    // miss skips Draw and the whole branch, since children are only drawn inside
                    // it.
                    Rectangle scissorRect = context.ScissorStack.Peek();
                    if (GuiMaths.Intersects(ref element.RenderRectangle, ref scissorRect))
                    {
                        NumElementsDrawn++;

                        element.Draw(context);

                        foreach (VisualTreeElement child in visualElement.Children)
                            DrawVisualTreeElement(context, child);
                    }
                    else
                    {
                        NumElementsScissored++;
                    }


                    //renderTransform
                    if (element.RenderTransform is CompositeTransform)
                    {
                        // Pops run in reverse order of the pushes, restoring transform, then
                        // scissor, then opacity for the next sibling.
                        context.PlatformRenderer.PopRenderTransform();
                        context.RenderTransformStack.Pop();
                    }


                    if (element.ClipToBounds)
                        context.PlatformRenderer.PopScissorRectangle();

                    context.OpacityStack.Pop();
                }
            }
        }

        /// <summary>
        /// Clears every debug counter; nothing else resets them.
        /// </summary>
        public static void ResetCounters()
        {
            NumUpdateElementsVisited = 0;
            NumUpdateElementsUpdated = 0;
            NumElementsDrawn = 0;
            NumElementsScissored = 0;
            NumElementsWithRenderTransform = 0;
            NumElementsThatClip = 0;
            NumElementsVisible = 0;
            NumElementsVisited = 0;

        }
        #endregion


        #region Drawing

        /// <summary>
        /// Draws element and then its Node children in list order, so later children draw over
        /// earlier ones, matching the reverse order input uses to test the topmost first. Same
        /// stack preconditions as DrawVisualTreeElement.
        /// </summary>
        public static void DrawElement(GuiRendererContext context, UIElement element, string[] buttonOverrideNames)
        {
            NumElementsVisited++;

            if (!element.BlocksDraw)
            {
                if (element.Visibility == UIElement.VisibilityType.Visible)
                {
                    NumElementsVisible++;
                    RenderTransform originalAnimatedTransform = null;
                    bool transformOverridden = false;

                    if (buttonOverrideNames != null)
                    {
                        // Only elements whose exact type is Button match, not subclasses; their
                        // transform is swapped for the context's shared override transform and put
                        // back after the children are drawn.
                        if (element.GetType() == typeof(Button) && buttonOverrideNames.Contains(element.Name))
                        {
                            originalAnimatedTransform = element.RenderTransform;
                            element.RenderTransform = context.ButtonOverrideAnimatedTransform;
                            transformOverridden = true;
                        }
                    }

                    context.OpacityStack.Push(element.Opacity * context.OpacityStack.Peek());


                    //renderTransform
                    if (element.RenderTransform != null)
                    {
                        if (element.RenderTransform.IsRenderTransformDirty)
                            element.RenderTransform.UpdateRenderTransform();

                        var trans = element.RenderTransform as CompositeTransform;
                        if (trans == null)
                        {
                            // A transform that isn't a CompositeTransform throws before any
                            // transform state is pushed for it, so the check that follows is
                            // always true.
                            throw new Exception("Transform is not a composite");
                        }

                        if (trans != null)
                        {
                            float originX = Lerp(element.LayoutRectangle.Left, element.LayoutRectangle.Right, element.RenderTransformOrigin.X);
                            float originY = Lerp(element.LayoutRectangle.Top, element.LayoutRectangle.Bottom, element.RenderTransformOrigin.Y);


                            //needed for hit testing, to undo transformed parent rects (we need to apply backwards when hit testing).
                            var record = new GuiRendererContext.RenderTransformRecord(
                                originX,
                                originY,
                                trans.TranslateX,
                                trans.TranslateY,
                                trans.ScaleX,
                                trans.ScaleY,
                                trans.Rotation);
                            context.RenderTransformStack.Push(record);


                            context.PlatformRenderer.PushRenderTransform(trans, originX, originY);
                            NumElementsWithRenderTransform++;
                        }
                    }


                    ApplyRenderTransform(element, context.RenderTransformStack);



                    if (element.ClipToBounds)
                    {
                        context.PlatformRenderer.PushScissorRectangle(element.LayoutRectangle);
                        NumElementsThatClip++;
                    }

                    Rectangle scissorRect = context.ScissorStack.Peek();
                    if (GuiMaths.Intersects(ref element.RenderRectangle, ref scissorRect))
                    {
                        NumElementsDrawn++;

                        element.Draw(context);

                        foreach (Node node in element.Children)
                        {
                            UIElement child = node as UIElement;
                            if (child != null)
                                DrawElement(context, child, buttonOverrideNames);
                        }
                    }
                    else
                    {
                        NumElementsScissored++;
                    }


                    //renderTransform
                    if (element.RenderTransform != null)
                    {
                        context.PlatformRenderer.PopRenderTransform();
                        context.RenderTransformStack.Pop();
                    }


                    if (element.ClipToBounds)
                        context.PlatformRenderer.PopScissorRectangle();


                    // The element's own transform comes back after its pops have run, so the swap
                    // lasts for this one draw.
                    if (transformOverridden)
                    {
                        element.RenderTransform = originalAnimatedTransform;
                    }

                    context.OpacityStack.Pop();
                }
            }
        }
        #endregion

        #region Resources and binding
        /// <summary>
        /// Every node in the tree resolves its bindings against the same root.
        /// </summary>
        public static void ResolveInternalElementBindings(UIElement root)
        {
            ResolveInternalElementBindings(root, root);
        }

        /// <summary>
        /// Unlike the layout and draw walks, this one continues through children that aren't
        /// UIElements; only UIElements resolve bindings.
        /// </summary>
        public static void ResolveInternalElementBindings(Node node, UIElement root)
        {
            UIElement element = node as UIElement;
            if (element != null)
                element.ResolveElementBindings(root);

            foreach (Node child in node.Children)
            {
                ResolveInternalElementBindings(child, root);
            }
        }

        /// <summary>
        /// Checks the node's own resources first, then each ancestor's, returning the nearest
        /// match; parents of any Node type are climbed, and null comes back when nothing up to the
        /// top has the name.
        /// </summary>
        public static Node FindResource(Node node, string name)
        {
            Node resourceFound = null;

            //if we are a ui element and have a resource section there could be something in it
            UIElement element = node as UIElement;
            if (element != null && element.Resources != null)
                resourceFound = element.Resources.FindElement(name);

            if (resourceFound == null && node.Parent != null)
                resourceFound = FindResource(node.Parent, name);

            return resourceFound;
        }

        /// <summary>
        /// Appends matches from the node and every ancestor, nearest first, into the caller's list
        /// without clearing it or removing duplicates.
        /// </summary>
        public static void FindResourcesOfType(Node node, Type t, List<Node> resources)
        {
            //if we are a ui element and have a resource section there could be something in it
            UIElement element = node as UIElement;
            if (element != null && element.Resources != null)
                element.Resources.FindElementsOfType(t, resources);

            if (node.Parent != null)
                FindResourcesOfType(node.Parent, t, resources);
        }

        /// <summary>
        /// Generic form of the walk above, with the same order and appending.
        /// </summary>
        public static void FindResourcesOfType<T>(Node node, List<T> resources) where T : Node
        {
            //if we are a ui element and have a resource section there could be something in it
            UIElement element = node as UIElement;
            if (element != null && element.Resources != null)
                element.Resources.FindElementsOfType(resources);

            if (node.Parent != null)
                FindResourcesOfType(node.Parent, resources);
        }

        #endregion

        /// <summary>
        /// Parent before children: each node's AfterClone runs before those of its descendants.
        /// </summary>
        public static void AfterClone(Node node)
        {
            node.AfterClone();
            foreach (Node child in node.Children)
            {
                GuiUtils.AfterClone(child);
            }
        }

        /// <summary>
        /// Marks the element and its whole subtree dirty and drops draw caches so cached drawing is
        /// rebuilt. Ancestors aren't flagged, and UpdateLayout only descends through flagged
        /// elements, so on its own a change below a clean parent isn't laid out; SetLayoutTreeDirty
        /// adds the ancestor flags.
        /// </summary>
        public static void SetLayoutDirty(UIElement element)
        {
            element.IsLayoutDirty = true;

            IDrawCacher cacher = element as IDrawCacher;
            if (cacher != null)
                cacher.ResetDrawCache();

            foreach (Node node in element.Children)
            {
                UIElement child = node as UIElement;
                if (child != null)
                    SetLayoutDirty(child);
            }
        }

        /// <summary>
        /// Sets the flag on the element and every UIElement ancestor up to the first non-UIElement
        /// parent, building the path UpdateLayout follows down.
        /// </summary>
        public static void SetChildLayoutDirty(UIElement element)
        {
            element.IsChildLayoutDirty = true;

            if (element.Parent != null)
            {
                UIElement parentUI = element.Parent as UIElement;
                if (parentUI != null)
                    SetChildLayoutDirty(parentUI);
            }
        }

        /// <summary>
        /// The subtree gets a full relayout, while the ancestors are only passed through and keep
        /// their rectangles.
        /// </summary>
        public static void SetLayoutTreeDirty(UIElement element)
        {
            SetLayoutDirty(element);

            if (element.Parent != null)
            {
                UIElement parentUI = element.Parent as UIElement;

                if (parentUI != null)
                    SetChildLayoutDirty(parentUI);
            }
        }

        /// <summary>
        /// An element that is itself a RenderTransform marks itself and drops its draw cache; any
        /// other element marks its attached transform. The draw walks then recompute dirty
        /// transforms before pushing them.
        /// </summary>
        public static void SetRenderTransformTreeDirty(UIElement element)
        {
            if (element is RenderTransform)
            {
                (element as RenderTransform).IsRenderTransformDirty = true;
                IDrawCacher cacher = element as IDrawCacher;
                if (cacher != null)
                    cacher.ResetDrawCache();
            }
            else if (element.RenderTransform != null)
            {
                element.RenderTransform.IsRenderTransformDirty = true;
            }


            foreach (Node node in element.Children)
            {
                UIElement child = node as UIElement;
                if (child != null)
                    SetRenderTransformTreeDirty(child);
            }
        }

        /// <summary>
        /// Runs the shared updater callbacks once each. Pending entries are moved into the active
        /// list before the loop, so this method never changes the list while iterating it.
        /// </summary>
        public static void ProcessElementUpdaters(float timeDelta)
        {

            if (UIElement.NewUpdaters.Count > 0)
            {
                UIElement.Updaters.AddRange(UIElement.NewUpdaters);
                UIElement.NewUpdaters.Clear();
            }


            if (UIElement.Updaters.Count > 0)
            {
                List<UIElement.UpdaterRecord> finishedRecords = new List<UIElement.UpdaterRecord>();
                foreach (var record in UIElement.Updaters)
                {
                    // A callback returning true is finished; removal waits until after the loop
                    // because removing from a List inside its foreach throws.
                    if (record.Updater(timeDelta, record.Context))
                        finishedRecords.Add(record);
                }

                foreach (var record in finishedRecords)
                {
                    UIElement.Updaters.Remove(record);
                }
            }
        }

        public static void UpdateVisualTree(UIElement element)
        {
        }

        /// <summary>
        /// Post-order: children are disposed before their parent.
        /// </summary>
        public static void Dispose(Node node)
        {
            foreach (Node child in node.Children)
            {
                Dispose(child);
            }

            node.Dispose();
        }

        /// <summary>
        /// Rebuilds RenderRectangle from LayoutRectangle on every call, so transforms never
        /// accumulate across frames. The stack enumerates from the top, applying the innermost
        /// transform first and the outermost last. Only translation and scale change the rectangle,
        /// so it stays axis-aligned.
        /// </summary>
        public static void ApplyRenderTransform(Node node, Stack<GuiRendererContext.RenderTransformRecord> transformStack)
        {
            UIElement uiNode = node as UIElement;
            if (uiNode != null)
            {
                uiNode.RenderRectangle = uiNode.LayoutRectangle;

                foreach (var transform in transformStack)
                {
                    // Per record: move into origin-relative coordinates, scale each edge,
                    // translate, then move back. With X 100, width 50, origin 100, no translation
                    // and scale 2, the span 0..50 becomes 0..100 and then 100..200.
                    uiNode.RenderRectangle.X -= transform.OriginX;
                    uiNode.RenderRectangle.Y -= transform.OriginY;

                    float newLeft = uiNode.RenderRectangle.Left * transform.ScaleX;
                    float newRight = uiNode.RenderRectangle.Right * transform.ScaleX;

                    float newTop = uiNode.RenderRectangle.Top * transform.ScaleY;
                    float newBottom = uiNode.RenderRectangle.Bottom * transform.ScaleY;

                    uiNode.RenderRectangle.X = newLeft;
                    uiNode.RenderRectangle.Y = newTop;
                    uiNode.RenderRectangle.Width = newRight - newLeft;
                    uiNode.RenderRectangle.Height = newBottom - newTop;

                    uiNode.RenderRectangle.X += transform.TranslateX;
                    uiNode.RenderRectangle.Y += transform.TranslateY;

                    uiNode.RenderRectangle.X += transform.OriginX;
                    uiNode.RenderRectangle.Y += transform.OriginY;


                }
            }
        }
    }
}
