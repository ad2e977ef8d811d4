using System;
using System.Collections.Generic;
using Syriren.Renderer.GraphicalEntities;

namespace Syriren.Simulation
{
    internal class InstanceDynamics
    {
        internal enum Channel 
        { 
            PositionX, 
            PositionY,
            SizeX,
            SizeY,
            Alpha,
            Rotation,
            MaxChannels
        };
        private float[] ReferenceValues = new float[(int)Channel.MaxChannels];
     
        /// <summary>
        /// Creates a new instance dynamics system for this
        /// instance
        /// </summary>
        /// <param name="gei">The instance</param>
        public InstanceDynamics(GraphicalEntityInstance gei)
        {
            mInstance = gei;
            StoreReferenceValues();
        }

        /// <summary>
        /// Stores the current channel values as a reference point for
        /// the dynamic values.
        /// </summary>
        internal void StoreReferenceValues()
        {
            for (int i = 0; i < (int)Channel.MaxChannels; i++ )
            {
                ReferenceValues[i] = GetChannel((Channel)i);
            }
        }

        //Add a new channel for us to operatate on.
        public void AddChannel(BaseMovement newmove, Channel channel)
        {
            MovePair mp = new MovePair() { movement = Utils.Clone(newmove), channel = channel };
            mMovements.Add(mp);
        }
        private GraphicalEntityInstance mInstance { get; set; }

        #region Get/Set Channel Methods
        private float GetChannel(Channel channel)
        {
            switch (channel)
            {
                case Channel.PositionX:
                    return mInstance.RuntimeLocation.X;
                case Channel.PositionY:
                    return mInstance.RuntimeLocation.Y;
                case Channel.SizeX:
                    return mInstance.Size.X;
                case Channel.SizeY:
                    return mInstance.Size.Y;
                case Channel.Alpha:
                    return mInstance.Alpha;
                case Channel.Rotation:
                    return mInstance.RuntimeRotation;
            }
            return 0f;
        }
        private void SetChannel(Channel channel, float value)
        {
            switch (channel)
            {
                case Channel.PositionX:
                    {
                        mInstance.RuntimeLocation.X = value;
                        break;
                    }
                case Channel.PositionY:
                    {
                        mInstance.RuntimeLocation.Y = value;
                        break;
                    }
                case Channel.Alpha:
                    {
                        mInstance.Alpha = value;
                        break;
                    }
                case Channel.Rotation:
                    {
                        mInstance.RuntimeRotation = value;
                        break;
                    }
                case Channel.SizeX:
                    {
                        var pos = mInstance.Size;
                        pos.X = value;
                        mInstance.Size = pos;
                        break;
                    }
                case Channel.SizeY:
                    {
                        var pos = mInstance.Size;
                        pos.Y = value;
                        mInstance.Size = pos;
                        break;
                    }
            }
        }
        #endregion
        //Update this entity
        public void Update(double secondsElapsed)
        {
            //Remember, if you change any settings, the bounds are not recalculated until the draw call.
            
            //Clears in output array
            Array.Clear(_tempValues, 0, _tempValues.Length);

            //Accumulate our movements.
            foreach (var item in mMovements)
            {
                _tempValues[(int)item.channel] += item.movement.Move(secondsElapsed);
            }

            //Add our accumulated movements to the channels
            for (int i = 0; i < (int)Channel.MaxChannels; i++ )
            {
                SetChannel((Channel)i, ReferenceValues[i] + _tempValues[i]);
            }
        }
        //USAGE:
        //Can be called multiple times while animation is in progress.
        //ie If we are past the intended position of the object we can loop the animation by setting the start values again
        public void SetChannelRefValue(float value, Channel channel)
        {
            ReferenceValues[(int)channel] = value;
            //If we adjusting the reference value we must make an update to the reference channel
            //so the graphics dont hang around for one loop.
            SetChannel(channel, value);
        }
        public float GetChannelRefValue(float value, Channel channel)
        {
            return ReferenceValues[(int)channel];
        }

        [Serializable]
        internal abstract class BaseMovement
        {
            //Positive values are going DOWN
            protected float value;
            public abstract float Move(double elapsedSeconds);
			internal void Initialise(float startvalue)
			{
				value=startvalue;
			}
        }
        [Serializable]
        internal class OffsetMovement : BaseMovement
        {
            internal OffsetMovement(float d)
            {
                this.value = d;
            }
            public override float Move(double elapsedSeconds)
            {
                return value;
            }
        }
        [Serializable]
        internal class LinearMovement : BaseMovement
        {
            //Positive values are going DOWN
            private float delta;
            internal LinearMovement(float d)
            {
                this.delta = d;
            }
            public override float Move(double elapsedSeconds)
            {
                value += delta * (float)elapsedSeconds;
                return value;
            }
        }
        //Accelerate in a linear direction
        [Serializable]
        internal class AcceleratingMovement : BaseMovement
        {
            //Positive values are going DOWN
            private float delta;
            private float time;
            private float offset;
            internal AcceleratingMovement(float d)
            {
                this.delta = d;
                time = 0.0f;
                offset = 0.0f;
            }
            public override float Move(double elapsedSeconds)
            {
                time += (float)elapsedSeconds;
                value=offset+(0.5f*delta*(time*time));
                return value;
            }
        }
        [Serializable]
        internal class SineMovement : BaseMovement
        {
    
            private float offset;
            private float amplitude;
            private float frequency;
            private double time;
            internal SineMovement(float amp, float freq, float startoffset=0)
            {
                offset = 0;
                amplitude = amp;
                frequency = freq;
                time = startoffset;
            }
            public override float Move(double elapsedSeconds)
            {
                time += elapsedSeconds;
                offset=(float)Math.Sin(time / frequency*2.0*Math.PI); 
                offset*=amplitude;
                return value+offset;
            }
        }
        private class MovePair
        {
            internal BaseMovement movement { get; set; }
            internal Channel channel { get; set; }
        }
        private List<MovePair> mMovements = new List<MovePair>();
  
        //Temporary values for each channel.
        private float[] _tempValues = new float[(int)Channel.MaxChannels];
    }
    
}
