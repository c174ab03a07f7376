using System;
using System.Collections.Generic;
using System.Linq;

namespace _2dPrimitives
{
    /// <summary>
    /// Полилиния.
    /// </summary>
    public class PolyLine : Line
    {
        protected readonly List<Segment> _segments;

        /// <summary>
        /// Конструктор полилинии.
        /// </summary>
        /// <param name="segments">последовательные отрезки</param>
        /// <exception cref="ArgumentException">пустой список парамеров</exception>
        public PolyLine(IEnumerable<Segment> segments)
        {
            // The sequence is copied once; an empty one is rejected so A, B and the indexer always
            // have a segment.
            _segments = segments.ToList();
            if (_segments.Count == 0)
            {
                throw new ArgumentException();
            }
        }

        public override Point A
        {
            get
            {
                var startPoint = _segments.First().A;
                return startPoint;
            }
        }

        /// <summary>
        /// Точка, в которую приходит полилиния.
        /// </summary>
        public override Point B
        {
            get
            {
                var endPont = _segments.Last().B;
                return endPont;
            }
        }

        /// <summary>
        /// Точка в полилинии в соответствии с позицей.
        /// </summary>
        public override Point this[ushort position]
        {
            get
            {
                if (position > Length)
                {
                    throw new ArgumentException();
                }

                ushort positionInSegment;
                var segment = GetSegment(position, out positionInSegment);

                return segment[positionInSegment];
            }
        }

        /// <summary>
        /// Длина полилинии.
        /// </summary>
        public override ushort Length
        {
            get
            {
                var length = _segments.Sum(segment => segment.Length);
                // The sum is an int, so lines longer than the ushort range are rejected instead of
                // wrapping.
                if (length > ushort.MaxValue)
                {
                    throw new InvalidCastException();
                }

                return (ushort)length;
            }
        }

        /// <summary>
        /// Отрезки полилинии.
        /// </summary>
        public virtual IList<Segment> Segments
        {
            get { return _segments.AsReadOnly(); }
        }

        /// <param name="position">Позиция точки в полилинии в соответствии с позицей.</param>
        /// <param name="positionInSegment">Позиция точки в соответствующем ей отрезке.</param>
        /// <returns>Отрезок, соответствующий позиции</returns>
        /// <exception cref="System.Exception">Внутренняя ошибка</exception>
        private Segment GetSegment(ushort position, out ushort positionInSegment)
        {
            var totalLength = 0;
            var positionShift = 0;
            positionInSegment = 0;
            foreach (var segment in _segments)
            {
                totalLength += segment.Length;
                // Shared boundary positions go to the earlier segment, where they are its end
                // point. Example: lengths 5 and 5, position 5 returns the first segment at offset
                // 5.
                if (totalLength >= position)
                {
                    positionInSegment = (ushort)(position - positionShift);
                    return segment;
                }

                positionShift = totalLength;
            }

            // Reached only if the position is past the total, which the indexer's range check
            // rules out.
            throw new Exception();
        }
    }
}
