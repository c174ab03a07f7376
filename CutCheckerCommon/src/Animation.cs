/*
 * Holds an animation as a fixed, ordered array of frames, each pairing an image with how long it
 * stays on screen. Instances are built inside the assembly, mostly by AnimationHandler, and Empty
 * gives one shared instance with no frames.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CutChecker.Common
{
    public class Animation
    {
        internal const double MillisecondsPerSecond = 1000.0d;

        private static readonly Animation _emptyAnimation;
        private readonly Frame[] _frames;

        static Animation()
        {
            _emptyAnimation = new Animation(new Frame[0]);
        }

        internal Animation(IEnumerable<Frame> frames)
        {
            if (frames == null)
            {
                throw new ArgumentNullException("frames");
            }

            // ToArray copies the sequence, so later changes to the caller's list do not reach the
            // animation.
            _frames = frames.ToArray();
        }

        public static Animation Empty { get { return _emptyAnimation; } }

        public ICollection<Frame> Frames { get { return _frames; } }

        /// <summary>
        /// Frame is a struct, so SetExposure changes only the copy it is called on; a frame read
        /// from a list must be written back for the change to stick.
        /// </summary>
        public struct Frame
        {
            private readonly Image _image;
            private TimeSpan _exposure;

            internal Frame(Image image, TimeSpan exposure)
            {
                _image = image;
                _exposure = exposure;
            }

            public Image Image { get { return _image; } }
            public TimeSpan Exposure { get { return _exposure; } }

            internal void SetExposure(TimeSpan exposure)
            {
                _exposure = exposure;
            }
        }
    }


}
