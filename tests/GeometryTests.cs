/*
 * Tests the 2D primitives and the Comparator and ManipulationValidator measures. It covers polygon
 * construction, length and sampling by distance. It also covers squared distances between points,
 * segments and polygons, whether a point lies in a closed polygon, and the rejection of bad
 * segment lists. Congruity values are squared distances, so a 3-pixel offset gives 9.
 */
using System;
using System.Collections.Generic;
using _2dPrimitives;
using CutChecker.Common;
using Xunit;

namespace Tests
{
    public class GeometryTests
    {
        /// <summary>
        /// Shorthand for building a point from unsigned 16-bit coordinates.
        /// </summary>
        private static Point P(ushort x, ushort y) { return new Point(x, y); }

        [Fact]
        public void PolygonsFromPointsAreSampledAndCompared()
        {
            var open = Polygon.MakeWith(new List<Point> { P(0, 0), P(30, 0), P(30, 40) });
            Assert.Equal(2, open.Segments.Count);
            // The two segments are 30 and 40 long, which add up to 70.
            Assert.Equal(70, open.Length);
            // Indexing is by distance along the path: 30 reaches (30,0), and the remaining 10
            // climb the second segment to (30,10).
            Assert.Equal(P(30, 10), open[40]);
            // A segment of length 0 gives its start point; a long one is measured without overflow.
            Assert.Equal(P(7, 9), new PlainSegment(P(7, 9), P(7, 9))[0]);
            // Each squared axis is 1.6e9 and their sum, 3.2e9, is past the 32-bit signed limit.
            // The root, 56568.5, rounds to 56569.
            Assert.Equal(56569, new PlainSegment(P(0, 0), P(40000, 40000)).Length);

            var closed = ClosedPolygon.MakeWith(new List<Point> { P(0, 0), P(30, 0), P(30, 40) });
            Assert.Equal(3, closed.Segments.Count);
            // The third segment closes the ring back to the first point.
            Assert.Equal(closed.Segments[0].A, closed.Segments[2].B);
            // A list that already repeats its first point gets no extra segment.
            Assert.Equal(3, ClosedPolygon.MakeWith(new List<Point> { P(0, 0), P(30, 0), P(30, 40), P(0, 0) }).Segments.Count);
        }

        [Fact]
        public void CongruityOfPointsAndLines()
        {
            // 3 squared plus 4 squared gives 25.
            Assert.Equal(25, Comparator.CheckCongruity(P(0, 0), P(3, 4)));
            // Against a plain segment the sampled points give the squared distance.
            Assert.Equal(9, Comparator.CheckCongruity(new PlainSegment(P(0, 0), P(10, 0)), P(5, 3)));
            // Against a polygon the squared distance to its segments is taken.
            var line = Polygon.MakeWith(new List<Point> { P(0, 0), P(100, 0) });
            Assert.Equal(9, Comparator.CheckCongruity(line, P(50, 3)), 6);
            // (103,4) lies past the end point (100,0), so the distance is taken to that end: 3
            // squared plus 4 squared is 25.
            Assert.Equal(25, Comparator.CheckCongruity(line, P(103, 4)), 6);
        }

        [Fact]
        public void PolygonCongruityGrowsWithTheDistance()
        {
            var reference = Polygon.MakeWith(new List<Point> { P(100, 500), P(900, 500) });
            var same = Polygon.MakeWith(new List<Point> { P(100, 500), P(900, 500) });
            var near = Polygon.MakeWith(new List<Point> { P(100, 510), P(900, 510) });
            var far = Polygon.MakeWith(new List<Point> { P(100, 700), P(900, 700) });
            Assert.Equal(0, Comparator.CheckPolygonsCongruity(same, reference), 6);
            // Every sample is 10 away from the reference, which gives 10 squared.
            Assert.Equal(100, Comparator.CheckPolygonsCongruity(near, reference), 6);
            Assert.True(ManipulationValidator.GetCongruityLines(reference, near) < ManipulationValidator.GetCongruityLines(reference, far));
            // Without direction a reversed line is as good as the forward one.
            var reversed = Polygon.MakeWith(new List<Point> { P(900, 500), P(100, 500) });
            Assert.Equal(0, ManipulationValidator.GetCongruityLines(reference, reversed), 6);
            // The fourth argument makes direction count, so the reversed line no longer matches.
            Assert.True(ManipulationValidator.GetCongruityLines(reference, reversed, null, true) > 0);
        }

        [Fact]
        public void PointInsideClosedPolygon()
        {
            var square = ClosedPolygon.MakeWith(new List<Point> { P(100, 100), P(300, 100), P(300, 300), P(100, 300) });
            Assert.True(Comparator.IsPointIncluded(square, P(200, 200)));
            Assert.False(Comparator.IsPointIncluded(square, P(400, 200)));
            Assert.False(Comparator.IsPointIncluded(square, P(50, 50)));

            var concave = ClosedPolygon.MakeWith(new List<Point> { P(0, 0), P(300, 0), P(300, 300), P(200, 300), P(200, 100), P(100, 100), P(100, 300), P(0, 300) });
            Assert.True(Comparator.IsPointIncluded(concave, P(50, 200)));
            // (150,200) lies in the notch between x 100 and 200, which opens from y 100 up to the
            // edge at 300.
            Assert.False(Comparator.IsPointIncluded(concave, P(150, 200)));

            var bowTie = ClosedPolygon.MakeWith(new List<Point> { P(0, 0), P(100, 100), P(100, 0), P(0, 100) });
            // The two crossing edges make the polygon self-intersecting. The test expects
            // ArgumentException rather than an inside or outside answer.
            Assert.Throws<ArgumentException>(() => Comparator.IsPointIncluded(bowTie, P(50, 20)));
        }

        [Fact]
        public void EmptyAndUnclosedSegmentListsAreRejected()
        {
            Assert.Throws<ArgumentException>(() => new Polygon(new PlainSegment[0]));
            // A single segment from (0,0) to (10,0) does not end where it starts, so it cannot
            // form a closed polygon.
            Assert.Throws<ArgumentException>(() => new ClosedPolygon(new[] { new PlainSegment(P(0, 0), P(10, 0)) }));
        }
    }
}
