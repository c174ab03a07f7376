/*
 * Builds an Animation from the image files of a directory and caches it. Every frame gets a common
 * exposure derived from a frame rate, a per-file table of exposures in milliseconds can replace it
 * for named files, and an optional last-frame exposure overrides the final frame. The Animation
 * property loads on first read, while Load always rebuilds and replaces the cached result. A file
 * that cannot be turned into a frame stops the load with a DataException naming that file, leaving
 * the cached animation as it was.
 */
using System;
using System.Collections.Generic;

using FSCommon;

namespace CutChecker.Common
{
    public class AnimationHandler
    {
        private readonly IDirectory _framesDirectory;

        /// <summary>
        /// Frames per second; a rate of 25 gives each frame 1000 / 25 = 40 ms.
        /// </summary>
        private readonly double _commonFrameRate;
        /// <summary>
        /// Keys are file names as given by IFile.Name, and values are exposures in milliseconds,
        /// not frame rates.
        /// </summary>
        private readonly IDictionary<string, double> _framesExposure;
        /// <summary>
        /// In milliseconds; null leaves the last frame as computed.
        /// </summary>
        private double? _lastFrameExposure;

        private Animation _animation;

        public AnimationHandler(IDirectory framesDirectory, double frameRate)
        {
            _framesDirectory = framesDirectory;
            _commonFrameRate = frameRate;
        }

        public AnimationHandler(IDirectory framesDirectory, double frameRate, double? lastFrameExposure)
            :this(framesDirectory, frameRate)
        {
            _lastFrameExposure = lastFrameExposure;
        }

        public AnimationHandler(IDirectory framesDirectory, IDictionary<string, double> framesExposure, double defaultFrameRate, double? lastFrameExposure)
            : this(framesDirectory, defaultFrameRate, lastFrameExposure)
        {
            _framesExposure = framesExposure;
        }

        public Animation Animation
        {
            get
            {
                if (_animation == null)
                {
                    Load();
                }

                return _animation;
            }
        }

        public Animation Load()
        {
            var files = _framesDirectory.Files;

            // A frame rate of zero makes this division infinite, which TimeSpan.FromMilliseconds
            // rejects with an exception.
            var commonExposure = TimeSpan.FromMilliseconds(Animation.MillisecondsPerSecond / _commonFrameRate);
            var frames = new List<Animation.Frame>();

            // An empty table behaves like no table, and every frame takes the common exposure.
            if (_framesExposure != null && _framesExposure.Count != 0)
            {
                // Frames keep the order in which the directory lists its files.
                foreach (var frameFile in files)
                {
                    TimeSpan exposure = commonExposure;
                    double unitedExposure;
                    if (_framesExposure.TryGetValue(frameFile.Name, out unitedExposure))
                    {
                        // Example: at a rate of 25 with the entry "f3" mapped to 200, frame f3
                        // shows for 200 ms and the others for 40 ms.
                        exposure = TimeSpan.FromMilliseconds(unitedExposure); 
                    }

                    try
                    {
                        var image = new Image(frameFile);
                        var frame = new Animation.Frame(image, exposure);

                        frames.Add(frame);
                    }
                    catch (Exception ex)
                    {
                        throw new DataException(String.Format("Не удалось загрузить кадр анимации. '{0}'.", frameFile.Name), ex);
                    }
                }
            }
            else
            {
                foreach (var frameFile in files)
                {
                    try
                    {
                        var image = new Image(frameFile);
                        var frame = new Animation.Frame(image, commonExposure);

                        frames.Add(frame);
                    }
                    catch (Exception ex)
                    {
                        throw new DataException(String.Format("Не удалось загрузить кадр анимации. '{0}'.", frameFile.Name), ex);
                    }
                }
            }

            // With no frames at all there is no last frame to change.
            if (_lastFrameExposure.HasValue && frames.Count != 0)
            {
                var lastFrameIndex = frames.Count - 1;
                // The struct copy is changed and then stored back at the same index; without the
                // write-back the list would keep the old exposure.
                Animation.Frame lastFrame = frames[lastFrameIndex];
                TimeSpan exposure = TimeSpan.FromMilliseconds(_lastFrameExposure.Value);
                lastFrame.SetExposure(exposure);
                frames[lastFrameIndex] = lastFrame;
            }

            _animation = new Animation(frames);

            return _animation;
        }
    }
}
