using System;
using System.Collections.Generic;
using System.Linq;

namespace _2dPrimitives
{
    /// <summary>
    /// Полигон с первой и последней точками, соединенными сегментом.
    /// </summary>
    public class ClosedPolygon : Polygon
    {
        /// <summary>
        /// Конструктор замкнутого полигона.
        /// </summary>
        /// <param name="segments">последовательные отрезки</param>
        /// <exception cref="System.ArgumentException">последняя точка последнего отрезка не равна первой точке первого</exception>
        public ClosedPolygon(IEnumerable<PlainSegment> segments)
            : base(segments)
        {
            // The base constructor has already copied the segments and rejected an empty list, so
            // First and Last cannot throw here.
            var segment1 = _plainSegments.First();
            var segmentN = _plainSegments.Last();

            // Only an exact coordinate match counts as closed; a gap of one unit makes the
            // constructor throw.
            if (!segment1.A.Equals(segmentN.B))
            {
                throw new ArgumentException
                ("Полигон, заданный отрезками, должен быть замкнутым.", "segments");
            }
        }

        /// <summary>
        /// Конструктор замкнутого полигона, замыкающего точки полигона последнюю с первой.
        /// </summary>
        /// <param name="points">точки полигона</param>
        /// <returns>Полигон</returns>
        public static ClosedPolygon MakeWith(IList<Point> points)
        {
            // MakeSegments needs at least one point; a single point gives no segments and the base
            // constructor then throws.
            var segments = MakeSegments(points);

            var firstPoint = points[0];
            var lastPoint = points[points.Count - 1];
            // A closing segment is added only when the ends differ, so a list that already repeats
            // its first point does not get a zero-length extra segment.
            if (!firstPoint.Equals(lastPoint))
            {
                var closingSegment = new PlainSegment(lastPoint, firstPoint);
                segments.Add(closingSegment);
            }

            return new ClosedPolygon(segments);
        }

        /// <summary>
        /// Отрезки полигона.
        /// </summary>
        public new IList<PlainSegment> Segments
        {
            // Hides the base property with the same read-only view; callers holding a Polygon
            // reference get the base one.
            get { return _plainSegments.AsReadOnly(); }
        }
    }
}
