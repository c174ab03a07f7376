using System;

namespace _2dPrimitives
{
    /// <summary>
    /// Прямая полилиния.
    /// </summary>
    public class PlainSegment : Segment
    {
        /// <param name="a">Начальная точка</param>
        /// <param name="b">Конечная точка</param>
        public PlainSegment(Point a, Point b)
        {
            A = a;
            B = b;
        }

        /// <summary>
        /// Точка в полилинии в соответствии с позицей.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">позиция больше длины полилинии</exception>
        public override Point this[ushort position]
        {
            get
            {
                if (position > Length)
                {
                    throw new ArgumentOutOfRangeException();
                }

                // Position is a fraction of the rounded length; position 0 is the start point, also
                // on a segment of length 0.
                var multiplyer = position == 0 ? 0 : (double)position/Length;

                // Interpolated coordinates are rounded back onto the integer grid of Point.
                ushort x = (ushort)Math.Round(multiplyer * (B.X - A.X) + A.X);
                ushort y = (ushort)Math.Round(multiplyer * (B.Y - A.Y) + A.Y);
                return new Point(x, y);
            }
        }

        /// <summary>
        /// Длина полилинии.
        /// </summary>
        public override ushort Length
        {
            get
            {
                var dX = A.X - B.X;
                var dY = A.Y - B.Y;
                // The rounded Euclidean length, summed in double and capped at the ushort range.
                // Example: (0,0) to (3,4) gives 5.
                return (ushort) Math.Min(Math.Round(Math.Sqrt((double)dX * dX + (double)dY * dY)), ushort.MaxValue);
            }
        }
    }
}
