/*
 * Builds a polyline made only of straight segments and keeps them twice. One copy is the base
 * class's Segment list, filled through Convert; the other is its own PlainSegment list in the same
 * order. MakeWith joins consecutive points into segments. Segments hides the base property, so
 * callers typed as Polygon get straight segments.
 */
using System.Collections.Generic;
using System.Linq;

namespace _2dPrimitives
{
    /// <summary>
    /// Полигон.
    /// </summary>
    public class Polygon : PolyLine
    {
        /// <summary>
        /// Список сегментов, составляющих полигон.
        /// </summary>
        protected readonly List<PlainSegment> _plainSegments;

        /// <summary>
        /// Конструктор полигона.
        /// </summary>
        /// <param name="segments">последовательные отрезки</param>
        public Polygon(IEnumerable<PlainSegment> segments)
            : base(Convert(segments))
        {
            // The input is enumerated a second time, so this list matches the base list element
            // for element.
            _plainSegments = segments.ToList();
        }

        /// <summary>
        /// Создание полигона набора точек.
        /// </summary>
        /// <param name="points">точки полигона</param>
        /// <returns>Полигон</returns>
        public static Polygon MakeWith(IList<Point> points)
        {
            return new Polygon(MakeSegments(points));
        }

        protected static IList<PlainSegment> MakeSegments(IList<Point> points)
        {
            var amount = points.Count;
            // N points yield N - 1 segments. An empty list makes the capacity -1 and throws; a
            // single point gives no segments, which the base constructor rejects.
            var segments = new List<PlainSegment>(amount - 1);
            var previousPoint = points[0];
            for (int i = 1; i < amount; i++)
            {
                var currentPoint = points[i];
                var segment = new PlainSegment(previousPoint, currentPoint);

                segments.Add(segment);
                previousPoint = currentPoint;
            }

            return segments;
        }

        /// <summary>
        /// Отрезки полигона.
        /// </summary>
        public IList<PlainSegment> Segments
        {
            get { return _plainSegments.AsReadOnly(); }
        }

        /// <summary>
        /// Copies into a List&lt;Segment&gt; so the base constructor receives the same segments
        /// under the base type.
        /// </summary>
        internal static ICollection<Segment> Convert(IEnumerable<PlainSegment> plainSegments)
        {
            var segments = new List<Segment>();
            foreach (var element in plainSegments)
            {
                segments.Add(element);
            }

            return segments;
        }
    }
}
