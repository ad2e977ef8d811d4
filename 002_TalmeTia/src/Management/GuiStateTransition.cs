/*
 * Animates an opacity value and an offset value from their start to their end over TransitionTime.
 * StartTransition resets the clock. Each Update advances the clock, eases the progress through
 * SmoothStep and interpolates whichever values actually change. It returns true once the time is
 * up, and at that point both current values snap to their end values.
 */
using TalmeTia.Utilities;
using TalmeTia.Rendering;

namespace TalmeTia.Management
{
    public class GuiStateTransition
    {
        public float TransitionTime
        { get; set; }

        public float StartOpacity
        { get; set; }

        public float EndOpacity
        { get; set; }

        public float StartOffset
        { get; set; }

        public float EndOffset
        { get; set; }

        public float CurrentOffset
        { get; set; }

        public float CurrentOpacity
        { get; set; }

        /// <summary>
        /// Elapsed time since StartTransition. Update never resets it, so StartTransition must run
        /// before the transition is reused.
        /// </summary>
        private float CurrentTime
        { get; set; }

        public bool HasOpacity
        {
            get { return StartOpacity != EndOpacity; }
        }

        public bool HasOffset
        {
            get { return StartOffset != EndOffset; }
        }

        public void StartTransition()
        {
            CurrentTime = 0.0f;
        }

        /// <summary>
        /// With TransitionTime 0.5, after updates totalling 0.25, t is 0.5 and passes through
        /// SmoothStep before Lerp. Once the total reaches 0.5, Update returns true. A value whose
        /// start equals its end is not interpolated, only set at the finish.
        /// </summary>
        public bool Update(float timeDelta)
        {
            CurrentTime += timeDelta;
            float t = GuiUtils.Clamp01(CurrentTime / TransitionTime);

            if (HasOpacity)
            {
                CurrentOpacity = GuiUtils.Lerp(StartOpacity, EndOpacity, GuiUtils.SmoothStep(0.0f, 1.0f, t));
            }
            if (HasOffset)
            {
                CurrentOffset = GuiUtils.Lerp(StartOffset, EndOffset, GuiUtils.SmoothStep(0.0f, 1.0f, t));
            }

            bool finished = CurrentTime >= TransitionTime;
            if (finished)
            {
                CurrentOpacity = EndOpacity;
                CurrentOffset = EndOffset;
            }

            return finished;
        }
    }
}
