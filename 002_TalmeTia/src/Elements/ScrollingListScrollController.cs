/*
 * Turns vertical touch drags into scrolling of a ScrollingList. Touch down resets the list's
 * motion and starts tracking. Each move pushes its Y delta into the list's item offset. Touch up
 * does one of three things: cancels a near-stationary touch, flings with the last delta, or stops
 * and bakes the offset. Every handler calls into ParentList, which only the one-argument
 * constructor sets.
 */
using System;

using TalmeTia.Common;

namespace TalmeTia.Elements
{
    [System.Serializable]
    public class ScrollingListScrollController : UIElement
    {
        public ScrollingListScrollController() { }

        public ScrollingListScrollController(ScrollingList parentList)
        {
            this.ParentList = parentList;
            ProcessingTouches = false;
        }

        /// <summary>
        /// A release whose total travel is under this value is treated as a tap rather than a drag.
        /// </summary>
        private const float TouchClickThreshold = 5;
        private float TotalMovement;
        
        private float TouchLastPosition;
        private DateTime LastMoveTime;
        private float LastDelta;
        
        private ScrollingList ParentList;
        private bool ProcessingTouches;

        public override bool OnTouchUp(Touch touch, bool touchOver)
        {
            if (this.ProcessingTouches)
            {
                // Stop all processing of items etc, if there wasn't a big enough movement, just cancel most things
                if (this.TotalMovement < TouchClickThreshold)
                {
                    // The touch loses its owner and false is returned, unlike every other path
                    // here, which return true. Any offset the small moves already applied stays on
                    // the list.
                    touch.Owner = null;
                    return false;
                }

                // Execute fling motion etc here

                if ((DateTime.Now - LastMoveTime).TotalSeconds < 0.25)
                {
                    // Fling tragectory
                    ParentList.ApplyReleaseMotions(LastDelta);
                }
                else
                {
                    // Stop the list and revert to tossing
                    ParentList.ResetMovements();
                    // Reached when the last move is at least 0.25 s old. Motion is reset and the
                    // current offset is baked in instead of being flung.
                    ParentList.BakeItemsOffset();
                }
            }

            ProcessingTouches = false;

            return true;
        }

        public override bool OnTouchDown(Touch touch)
        {
            this.ParentList.ResetMovements();
            this.TouchLastPosition = touch.Position.Y;
            this.TotalMovement = 0;
            ProcessingTouches = true;
            return true;
        }

        public override bool OnTouchMove(Touch touch)
        {
            if (ProcessingTouches)
            {
                LastDelta = touch.Position.Y - this.TouchLastPosition;
                // Travel is summed as absolute values. Moves of +3 then -4 give TotalMovement 7,
                // which counts as a drag even though the net movement is -1.
                this.TotalMovement += Math.Abs(LastDelta);
                this.TouchLastPosition = touch.Position.Y;

                ParentList.IncrementItemsOffset(LastDelta);
                LastMoveTime = DateTime.Now;
            }
            return true;
        }
    }
}
