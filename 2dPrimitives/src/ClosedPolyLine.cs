using System;
using System.Collections.Generic;
using System.Linq;

namespace _2dPrimitives
{
    /// <summary>
    /// Многоугольник - его <see cref="A"/> и <see cref="B"/> равны друг другу.
    /// </summary>
    public class ClosedPolyLine : PolyLine
    {
        /// <summary>
        /// Конструктор многоугольника.
        /// </summary>
        /// <param name="segments">последовательные отрезки</param>
        /// <exception cref="System.ArgumentException">последняя точка последнего отрезка не равна первой точке первого</exception>
        public ClosedPolyLine(IEnumerable<Segment> segments)
            : base(segments)
        {
            // The base constructor has already rejected an empty list, so First and Last are
            // defined.
            var segment1 = _segments.First();
            var segmentN = _segments.Last();

            if (!segment1.A.Equals(segmentN.B))
            {
                throw new ArgumentException
                ("Многоугольник, заданный сегментами, должен быть замкнутым.", "segments");
            }
        }

        /// <summary>
        /// Конструктор многоугольника, замыкающего последнюю точку полилинии с первой.
        /// </summary>
        /// <param name="polyLine">Полилиния</param>
        /// <returns><see cref="ClosedPolyLine"/></returns>
        public static ClosedPolyLine MakeWith(PolyLine polyLine)
        {
            IList<Segment> segments;

            // An already closed polyline reuses its segment list as is; otherwise a copy gets the
            // closing segment, leaving the input untouched.
            if (polyLine.A.Equals(polyLine.B))
            {
                segments = polyLine.Segments;
            }
            else
            {
                segments = new List<Segment>(polyLine.Segments);
                // The closing segment runs from the end back to the start, so the last B equals
                // the first A and the constructor check passes.
                var closingSegment = new PlainSegment(polyLine.B, polyLine.A);
                segments.Add(closingSegment);
            }

            return new ClosedPolyLine(segments);
        }

        /// <summary>
        /// Точка, в которую приходит полилиния.
        /// </summary>
        public override Point B
        {
            // Closure makes the end point equal to the start, so B returns A instead of reading
            // the last segment.
            get { return A; }
        }
    }
}
