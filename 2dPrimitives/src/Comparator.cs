/*
 * Measures how far received points, lines and polygons lie from reference shapes, and tests
 * whether a point lies inside a closed polygon. Each distance comes from the point-to-point
 * squared distance or from a point-to-segment distance. The polygon comparisons take the minimum
 * of these over all segments, then square and average it. The inclusion test turns segment
 * directions into turning angles at each vertex and checks that they add up to a full turn. It
 * then combines a side test at each vertex with a parity count of crossings on the way to that
 * vertex.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace _2dPrimitives
{
    /// <summary>
    /// Класс-сравниватель фигур
    /// </summary>
    public static class Comparator
    {
        /// <summary>
        /// 2*Pi
        /// </summary>
        private const double doublePi = 2 * Math.PI;

        /// <summary>
        /// Допустимое отклонение близких сравнений.
        /// </summary>
        private const double acceptableDeviation = 0.0001;

        /// <summary>
        /// Сравнение двух точек по квадрату расстояния между ними..
        /// </summary>
        public static double CheckCongruity(Point a, Point b)
        {
            // Subtracting ushort values gives int, so negative differences are kept; the casts
            // below square them in double so large coordinates cannot overflow. Example: (0,0) and
            // (3,4) give 9 + 16 = 25, the squared distance, not 5.
            var dX = a.X - b.X;
            var dY = a.Y - b.Y;

            var result = (double)dX*dX + (double)dY*dY;

            return result;
        }
        
        /// <summary>
        /// Сравнение полилинии с точкой по квадрату минимального расстояния среди попарных сравнений.
        /// </summary>
        public static double CheckCongruity(Line referenceLine, Point receivedPoint)
        {
            ushort length = referenceLine.Length;
            // Length + 1 samples, for positions 0 through Length inclusive, so a zero-length line
            // still yields its one point.
            var refPoints = new Point[length + 1];

            for (ushort i = 0; i <= length; i++)
            {
                refPoints[i] = referenceLine[i];
            }

            double result;
            // A Polygon is measured against its segments, which is exact; other lines use only the
            // sampled points. Both give the squared distance.
            var refPolygon = referenceLine as Polygon;
            if (refPolygon != null)
            {
                result = Math.Pow(GetMinDistance(receivedPoint, refPolygon), 2);
            }
            else
            {
                result = GetMinDistance(refPoints, receivedPoint);
            }

            return result;
        }

        [Obsolete]
        public static double CheckCongruity(Line referenceLine, Line receivedLine)
        {
            ushort length = referenceLine.Length;
            var refPoints = new Point[length + 1];

            for (ushort i = 0; i <= length; i++)
            {
                refPoints[i] = referenceLine[i];
            }

            var receivedLineLength = receivedLine.Length;
            var result = 0.0;
            for (ushort i = 0; i <= receivedLineLength; i++)
            {
                var point = receivedLine[i];
                // Each received sample adds its smallest squared distance to any reference sample.
                result += GetMinDistance(refPoints, point);
            }

            // The mean over the Length + 1 sampled points.
            return result / (receivedLineLength + 1);
        }

        /// <summary>
        /// Сравнение полигонов по квадрату минимального расстояния среди попарных сравнений.
        /// </summary>
        public static double CheckPolygonsCongruity(Polygon receivedPolygon, Polygon referencePolygon)
        {
            var result = 0.0;
            var number = 0;

            foreach (var receivedSegment in receivedPolygon.Segments)
            {
                var pointA = receivedSegment.A;
                var dX = receivedSegment.B.X - pointA.X;
                var dY = receivedSegment.B.Y - pointA.Y;

                // One step for each started 40 units of segment length. A length of 100 gives
                // ceil(2.5) = 3 steps, so samples fall at the start and at one and two thirds of
                // the way along.
                var divider = (ushort)Math.Ceiling(Math.Sqrt((double)dX * dX + (double)dY * dY) / 40);

                // Steps stay in double so that each sample below is rounded only once.
                var dx = dX / (double)divider;
                var dy = dY / (double)divider;

                // The segment start is always sampled; its end is left to the next segment's
                // start.
                var minDistance = GetMinDistance(pointA, referencePolygon);
                result += Math.Pow(minDistance, 2);
                number += 1;

                for (int i = 1; i < divider; i++)
                {
                    // Interior samples i = 1 to divider - 1 are rounded to whole coordinates to
                    // form a Point.
                    var x = (ushort)Math.Round(i * dx + pointA.X);
                    var y = (ushort)Math.Round(i*dy+pointA.Y);
                    minDistance = GetMinDistance(new Point(x, y), referencePolygon);
                    result += Math.Pow(minDistance, 2);

                    number += 1;
                }

            }

            // Only an open polygon needs its final end point added; a closed polygon's last end
            // equals the first start, which is already sampled.
            if (!(receivedPolygon is ClosedPolygon))
            {
                var lastNumber = receivedPolygon.Segments.Count - 1;
                var minDistance = GetMinDistance(receivedPolygon.Segments[lastNumber].B, referencePolygon);
                result += Math.Pow(minDistance, 2);
                number += 1;
            }

            // The mean squared distance over all samples taken.
            return result / number;
        }

        public static bool IsPointIncluded(ClosedPolygon polygon, Point receivedPoint)
        {
            // One absolute direction per segment, from its A to its B.
            var angles = new List<double>(polygon.Segments.Count);

            foreach (var segment in polygon.Segments)
            {
                double angle = GetAbsoluteAngle(segment.A, segment.B);
                angles.Add(angle);
            }

            var openingAngle = angles[0];
            var relativeAngles = new List<double>();
            var corners = new List<Corner>();

            // Corner i sits at the start of segment i and holds the turn from the previous
            // segment's direction to its own, between -π and π.
            for (int i = 1; i < angles.Count; i++)
            {
                var closingAngle = angles[i];
                var corner = new Corner(openingAngle, closingAngle, polygon.Segments[i].A);
                openingAngle = closingAngle;

                corners.Add(corner);
                relativeAngles.Add(corner.Angle);
            }

            // The wrap-around corner at the first vertex, turning from the last segment's
            // direction back to the first.
            var lastCorner = new Corner(openingAngle, angles[0], polygon.Segments[0].A);
            corners.Add(lastCorner);
            relativeAngles.Add(lastCorner.Angle);

            var sum = relativeAngles.Sum();
            // The turns of a simple closed outline add up to a full 2π, so any sum further than
            // 0.0001 from ±2π is rejected as self-intersecting. Example: a square traversed with
            // four turns of π/2 sums to 2π.
            if (Math.Abs(Math.Abs(sum) - doublePi) > acceptableDeviation)
            {
                throw new ArgumentException("Полигон самопересекающийся.", "polygon");
            }
            // A positive total turn is what counts as clockwise here; OnInternalSide flips its
            // comparison on this flag.
            var isClockwise = Math.Sign(sum) == 1;

            var tests = new List<bool>();
            for (int i = 0; i < angles.Count; i++)
            {
                var beamsPair = corners[i];
                var insideness = beamsPair.OnInternalSide(receivedPoint, isClockwise);

                // Counts the segments crossed strictly on the way from the received point to this
                // corner's vertex; touching at a vertex or collinear overlap counts as zero.
                var intersections =
                    polygon
                        .Segments
                        .Count(segment => HasIntersect(receivedPoint, beamsPair.Point, segment));

                // Equality binds tighter than ^, so this is insideness XOR an odd crossing count:
                // a corner passes when exactly one of the two holds.
                var test = insideness ^ (intersections % 2) != 0;
                tests.Add(test);
            }

            // The point counts as included only if every corner passes.
            return tests.All(test => test);
        }

        private static double GetMinDistance(Point[] referencePoints, Point receivedPoint)
        {
            // This is the minimum of squared distances, not distances. Min throws on an empty
            // array; callers pass Length + 1 samples, which is always at least one.
            var discrepancyRatios = referencePoints.Select(referencePoint => CheckCongruity(referencePoint, receivedPoint));
            var result = discrepancyRatios.Min();
            return result;
        }

        private static double GetMinDistance(Point point, Polygon polygon)
        {
            // Unsquared distance to the nearest segment; callers square it.
            var distances = polygon.Segments.Select(segment => GetMinDistance(segment, point));
            var result = distances.Min();
            return result;
        }

        private static double GetMinDistance(PlainSegment plainSegment, Point point)
        {
            // Starts from the nearer endpoint's distance, which stays the answer when the
            // perpendicular foot falls outside the segment.
            var distanceToA = Math.Sqrt(CheckCongruity(plainSegment.A, point));
            var distanceToB = Math.Sqrt(CheckCongruity(plainSegment.B, point));
            double result;
            Point closerPoint;
            Point fartherPoint;
            if (distanceToA <= distanceToB)
            {
                closerPoint = plainSegment.A;
                fartherPoint = plainSegment.B;
                result = distanceToA;
            }
            else
            {
                closerPoint = plainSegment.B;
                fartherPoint = plainSegment.A;
                result = distanceToB;
            }

            // A zero-length segment has no direction, so only the endpoint distance applies.
            if (!plainSegment.A.Equals(plainSegment.B))
            {
                var absoluteSegmentAngle = GetAbsoluteAngle(fartherPoint, closerPoint);
                var absoluteClosestAngle = GetAbsoluteAngle(closerPoint, point);
                var relativeAngle = GetRelativeAngle(absoluteSegmentAngle, absoluteClosestAngle);

                // The turn from the farther-to-closer direction to the closer-endpoint-to-point
                // direction exceeds π/2 only when the point lies back over the segment. In that
                // case the perpendicular distance to the segment's line is used. Example: A(0,0),
                // B(10,0), point (3,4): A is closer at 5, the turn is about -2.21, and the cross
                // product gives |10·4 − 0·3| / 10 = 4.
                if (Math.Abs(relativeAngle) > Math.PI/2)
                {
                    double ax = plainSegment.A.X;
                    double ay = plainSegment.A.Y;
                    double bx = plainSegment.B.X;
                    double by = plainSegment.B.Y;
                    double cx = point.X;
                    double cy = point.Y;

                    result = Math.Abs((bx - ax)*(cy - ay) - (by - ay)*(cx - ax))/Math.Sqrt(Math.Pow(bx - ax, 2) + Math.Pow(by - ay, 2));
                }
            }
            
            return result;
        }

        private static double GetAbsoluteAngle(Point a, Point b)
        {
            // Direction from a to b by Math.Atan2, in radians from -π to π.
            var result = Math.Atan2(b.Y - a.Y, b.X - a.X);
            return result;
        }

        private static double GetRelativeAngle(double a, double b)
        {
            // Wraps the turn from a to b into the range -π to π. Example: a = 3 and b = -3 give
            // -6, which wraps to about 0.283.
            var difference = b - a;
            double result;

            if (difference > Math.PI)
            {
                result = difference - doublePi;
            }
            else if (difference < -Math.PI)
            {
                result = difference + doublePi;
            }
            else
            {
                result = difference;
            }

            return result;
        }

        private static bool HasIntersect(Point startPoint, Point endPoint, PlainSegment segmet)
        {
            double ax = startPoint.X;
            double ay = startPoint.Y;
            double bx = endPoint.X;
            double by = endPoint.Y;
            double cx = segmet.A.X;
            double cy = segmet.A.Y;
            double dx = segmet.B.X;
            double dy = segmet.B.Y;
            var v1 = (dx - cx) * (ay - cy) - (dy - cy) * (ax - cx);
            var v2 = (dx - cx) * (by - cy) - (dy - cy) * (bx - cx);
            var v3 = (bx - ax) * (cy - ay) - (by - ay) * (cx - ax);
            var v4 = (bx - ax) * (dy - ay) - (by - ay) * (dx - ax);
            // True only for a proper crossing, where each segment's endpoints lie strictly on
            // opposite sides of the other's line; shared endpoints and collinear overlap give
            // false.
            return ((v1 * v2) < 0) && ((v3 * v4) < 0);
        }

        /// <summary>
        /// A polygon vertex, with the direction of its incoming segment and the signed turn to its
        /// outgoing segment.
        /// </summary>
        private class Corner
        {
            private readonly Point _point;
            private readonly double _openingSegmentAngle;
            private readonly double _angleValue;

            /// <summary>
            /// Конструктор угла.
            /// </summary>
            /// <param name="openingSegmentAngle">Абсолютный угол, соответсвующий открывающему отрезку</param>
            /// <param name="closerSegmentAngle">Абсолютный угол, соответсвующий закрывающему отрезку</param>
            /// <param name="cornerPoint">Точка угла (вершина)</param>
            public Corner(double openingSegmentAngle, double closerSegmentAngle, Point cornerPoint)
            {
                _point = cornerPoint;
                _openingSegmentAngle = openingSegmentAngle;

                _angleValue = GetRelativeAngle(_openingSegmentAngle, closerSegmentAngle);
            }

            public Point Point
            {
                get { return _point; }
            }

            public double Angle
            {
                get { return _angleValue; }
            }

            public bool OnInternalSide(Point receivedPoint, bool isClockwise)
            {
                var receivetPointAngle = GetAbsoluteAngle(_point, receivedPoint);
                // The direction from the vertex to the point is measured as a turn from the
                // incoming direction. It is then compared with the corner's own turn, on the side
                // chosen by isClockwise.
                var relativePointAngle = GetRelativeAngle(_openingSegmentAngle, receivetPointAngle);

                bool result;
                if (!isClockwise)
                {
                    result = relativePointAngle <= _angleValue;
                }
                else
                {
                    result = relativePointAngle >= _angleValue;
                }

                return result;
            }
        }
    }
}
