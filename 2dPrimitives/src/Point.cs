/*
 * An immutable point with ushort coordinates and value equality on both coordinates, plus one
 * shared static point at the largest coordinates. The == operator and both Equals methods compare
 * the same two fields.
 */
using System;

namespace _2dPrimitives
{
    /// <summary>
    /// Точка в <see cref="Field"/>
    /// </summary>
    public struct Point : IEquatable<Point>
    {
        private readonly ushort _x;
        private readonly ushort _y;
        /// <summary>
        /// Both coordinates are ushort.MaxValue, 65535.
        /// </summary>
        private static readonly Point _outOfField = new Point(ushort.MaxValue, ushort.MaxValue);

        /// <param name="x">Координата точки по оси абсцисс.</param>
        /// <param name="y">Координата точки по оси ординат.</param>
        public Point(ushort x, ushort y)
        {
            _x = x;
            _y = y;
        }

        public ushort X { get { return _x; } }
        public ushort Y { get { return _y; } }
        
        /// <summary>
        /// Точка, заведомо выходящая за пределы <see cref="Field" />.
        /// </summary>
        public static Point OutOfField
        {
            get { return _outOfField; }
        }

        public static bool operator ==(Point a, Point b)
        {
            return a._x == b._x && a._y == b._y;
        }

        public static bool operator !=(Point a, Point b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;

            if (!(obj is Point)) return false;
            
            // A boxed point is compared through the typed Equals, so this path agrees with ==.
            return ((Point)obj).Equals(this);
        }

        public bool Equals(Point other)
        {
            return _x == other._x && _y == other._y;
        }

        public override int GetHashCode()
        {
            // XOR gives equal points equal hashes but collides for swapped coordinates: (1,2) and
            // (2,1) both hash to 3.
            return _x ^ _y;
        }

        public override string ToString()
        {
            return String.Format("{0}:{1}", _x, _y);
        }
    }
}
