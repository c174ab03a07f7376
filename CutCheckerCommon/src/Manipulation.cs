/*
 * Models the hands-on steps of an operation, where the user clicks or draws over a background
 * after an optional animation, and scores the result. Each concrete action reports its target
 * through GetTarget, as points for clicks on points and as lines or contours for the others. Each
 * also carries an accuracy threshold that may be left unset and filled in later from
 * operation-wide defaults. ManipulationValidator turns a received point or line into a score by
 * weighting separate comparisons made by Comparator, with LineAccuracyRatio and
 * ClosedLineAccuracyRatio supplying the weights.
 */
using System;
using System.Collections.Generic;
using _2dPrimitives;

namespace CutChecker.Common
{
    public class ClickPointAction : Manipulation
    {
        public ClickPointAction(string id, string textHelp, Instrument[] acceptableInstruments, Point[] targetPoints, double? accuracyThreshold, Background background, Animation animation)
            : base(id, textHelp, ActionType.ClickPointAction, acceptableInstruments, accuracyThreshold, background, animation)
        {
            TargetPoints = targetPoints;
        }

        /// <summary>
        /// Точки для проверки. 
        /// </summary>
        public Point[] TargetPoints { get; private set; }

        /// <summary>
        /// Fills only points and leaves lines null, so callers must check which of the two outputs
        /// is set.
        /// </summary>
        public override void GetTarget(out IEnumerable<Line> lines, out IEnumerable<Point> points)
        {
            lines = null;
            points = TargetPoints;
        }
    }

    public abstract class Manipulation : Action
    {
        /// <summary>
        /// Null means no threshold was given; SurgeryData.Convert fills it for point clicks, line
        /// drawing and contour drawing.
        /// </summary>
        private double? _accuracyThreshold;

        /// <summary>
        /// Each subclass shown sets exactly one output and nulls the other.
        /// </summary>
        public abstract void GetTarget(out IEnumerable<Line> lines, out IEnumerable<Point> points);

        protected Manipulation(string id, string textHelp, ActionType type, Instrument[] acceptableInstruments, double? accuracyThreshold, Background background)
            : base(id, textHelp, type)
        {
            AcceptableInstruments = acceptableInstruments;
            _accuracyThreshold = accuracyThreshold;
            Background = background;
        }

        protected Manipulation(string id, string textHelp, ActionType type, Instrument[] acceptableInstruments, double? accuracyThreshold, Background background, Animation animation)
            : this(id, textHelp, type, acceptableInstruments, accuracyThreshold, background)
        {
            Animation = animation;
        }

        /// <summary>
        /// Набор инструментов для выполнения этого действия.
        /// </summary>
        public Instrument[] AcceptableInstruments { get; private set; }

        /// <summary>
        /// Точность выполнения.
        /// </summary>
        public double AccuracyThreshold { get { return _accuracyThreshold.Value; } }

        /// <summary>
        /// Фон для этого действия.
        /// В порядке отрисовки будет раньше, чем анимация.
        /// </summary>
        public Background Background { get; private set; }

        /// <summary>
        /// Проигрывает анимацию перед выполнением этого действия.
        /// Отображение начинать без мигания.
        /// После окончания анимации запускать таймер.
        /// </summary>
        public Animation Animation { get; private set; }

        /// <summary>
        /// Check this before reading AccuracyThreshold: with no value set, reading the nullable's
        /// Value throws InvalidOperationException.
        /// </summary>
        public bool IsAccuracyThresholdSet { get { return _accuracyThreshold.HasValue; } }

        /// <summary>
        /// Internal so that code in the assembly, such as SurgeryData.Convert, can supply a default
        /// after construction; it overwrites any earlier value.
        /// </summary>
        internal void SetAccuracyThreshold(double accuracyThreshold)
        {
            _accuracyThreshold = accuracyThreshold;
        }
    }

    public class ClickAreaAction : Manipulation
    {
        /// <summary>
        /// Passes 0 as the threshold, so IsAccuracyThresholdSet is already true and no
        /// operation-wide default replaces it.
        /// </summary>
        public ClickAreaAction(string id, string textHelp, Instrument[] acceptableInstruments, ClosedPolygon[] targetContours, Background background, Animation animation)
            : base(id, textHelp, ActionType.ClickAreaAction, acceptableInstruments, 0d, background, animation)
        {
            TargetContours = targetContours;
        }

        /// <summary>
        /// Контуры областей для проверки.
        /// </summary>
        public ClosedPolygon[] TargetContours { get; private set; }

        public override void GetTarget(out IEnumerable<Line> lines, out IEnumerable<Point> points)
        {
            // Contours are returned as lines, and points is null.
            lines = TargetContours;
            points = null;
        }
    }

    public class DrawAreaAction : Manipulation
    {
        public DrawAreaAction(string id, string textHelp, Instrument[] acceptableInstruments, ClosedPolygon[] targetContours, ClosedLineAccuracyRatio contourAccuracyRatio, double? accuracyThreshold, Background background, Animation animation)
            : base(id, textHelp, ActionType.DrawAreaAction, acceptableInstruments, accuracyThreshold, background, animation)
        {
            TargetContours = targetContours;
            ContourAccuracyRatio = contourAccuracyRatio;
        }

        /// <summary>
        /// Контуры для проверки.
        /// </summary>
        public ClosedPolygon[] TargetContours { get; private set; }

        public ClosedLineAccuracyRatio ContourAccuracyRatio { get; private set; }

        public override void GetTarget(out IEnumerable<Line> lines, out IEnumerable<Point> points)
        {
            lines = TargetContours;
            points = null;
        }
    }

    public class DrawLineAction : Manipulation
    {
        /// <summary>
        /// verifyDirection is kept as IsDirectionImportant, which matches the parameter of the same
        /// name in GetCongruityLines.
        /// </summary>
        public DrawLineAction(string id, string textHelp, Instrument[] acceptableInstruments, Polygon[] targetLines, bool verifyDirection, LineAccuracyRatio lineAccuracyRatio, double? accuracyThreshold, Background background, Animation animation)
            : base(id, textHelp, ActionType.DrawLineAction, acceptableInstruments, accuracyThreshold, background, animation)
        {
            TargetLines = targetLines;
            IsDirectionImportant = verifyDirection;
            LineAccuracyRatio = lineAccuracyRatio;
        }

        /// <summary>
        /// Линии для проверки.
        /// </summary>
        public Polygon[] TargetLines { get; private set; }

        public bool IsDirectionImportant { get; private set; }

        public LineAccuracyRatio LineAccuracyRatio { get; private set; }

        public override void GetTarget(out IEnumerable<Line> lines, out IEnumerable<Point> points)
        {
            lines = TargetLines;
            points = null;
        }
    }

    public static class ManipulationValidator
    {
        public static double GetClickPrecision(Point referencePoint, Point receivedPoint)
        {
            return Comparator.CheckCongruity(referencePoint, receivedPoint);
        }

        public static double GetClickPrecision(Line referenceLine, Point receivedPoint)
        {
            return Comparator.CheckCongruity(referenceLine, receivedPoint);
        }

        /// <summary>
        /// Returns a weighted mean of three scores, for the line shape and its two end points, each
        /// multiplied by its ratio and divided by Base. With the default ratios 1, 1, 1 and scores
        /// 0.9, 0.6 and 0.3 the result is (0.9 + 0.6 + 0.3) / 3 = 0.6. A null ratio uses
        /// LineAccuracyRatio.Default.
        /// </summary>
        public static double GetCongruityLines(Polygon referenceLine, Polygon receivedLine, LineAccuracyRatio lineCongruityRatio = null, bool IsDirectionImportant = false)
        {
            if (lineCongruityRatio == null)
            {
                lineCongruityRatio = LineAccuracyRatio.Default;
            }
            // All weights zero makes Base zero; returning 0 avoids dividing by it.
            if (lineCongruityRatio.Base == 0)
            {
                return 0;
            }

            double lineLikeness = 0;
            // A score whose weight is zero is not computed at all, since it would add nothing to
            // the sum.
            if (lineCongruityRatio.LineRatio != 0)
            {
                // Comparator is called in both directions and the two results averaged, so the
                // score does not depend on which line is passed first.
                var match1 = Comparator.CheckPolygonsCongruity(receivedLine, referenceLine);
                var match2 = Comparator.CheckPolygonsCongruity(referenceLine, receivedLine);
                lineLikeness = (match1 + match2) / 2;
            }

            double startPointLikeness = 0;
            if (lineCongruityRatio.StartPointRatio != 0)
            {
                startPointLikeness = Comparator.CheckCongruity(referenceLine.A, receivedLine.A);
                // When direction does not matter, the received line may be drawn backwards: the
                // reference start is also compared with the received end, and the smaller score is
                // kept.
                if (!IsDirectionImportant)
                {
                    startPointLikeness = Math.Min(startPointLikeness, Comparator.CheckCongruity(referenceLine.A, receivedLine.B));
                }
            }

            double endPointLikeness = 0;
            if (lineCongruityRatio.EndPointRatio != 0)
            {
                endPointLikeness = Comparator.CheckCongruity(referenceLine.B, receivedLine.B);
                if (!IsDirectionImportant)
                {
                    // Likewise the reference end is also compared with the received start, and the
                    // smaller score is kept.
                    endPointLikeness = Math.Min(endPointLikeness, Comparator.CheckCongruity(referenceLine.B, receivedLine.A));
                }
            }

            var likeness = (lineLikeness * lineCongruityRatio.LineRatio + startPointLikeness * lineCongruityRatio.StartPointRatio + endPointLikeness * lineCongruityRatio.EndPointRatio) / lineCongruityRatio.Base;
            return likeness;
        }

        /// <summary>
        /// Returns a weighted mean of how closely the received line closes on itself and how well
        /// it follows the reference contour. With the default ratios 1 and 1 and scores 0.8 and 0.4
        /// the result is (0.8 + 0.4) / 2 = 0.6. A null ratio uses ClosedLineAccuracyRatio.Default.
        /// </summary>
        public static double GetCongruityLines(ClosedPolygon referenceLine, Polygon receivedLine, ClosedLineAccuracyRatio closedLineCongruityRatio = null)
        {
            if (closedLineCongruityRatio == null)
            {
                closedLineCongruityRatio = ClosedLineAccuracyRatio.Default;
            }
            if (closedLineCongruityRatio.Base == 0)
            {
                return 0;
            }

            double shortLikeness = 0;
            if (closedLineCongruityRatio.StartEndCongruityRatio != 0)
            {
                // Compares the received line's own start and end, so the reference contour plays
                // no part in this score.
                shortLikeness = Comparator.CheckCongruity(receivedLine.A, receivedLine.B);
            }

            double lineLikeness = 0;
            if (closedLineCongruityRatio.LineRatio != 0)
            {
                var match1 = Comparator.CheckPolygonsCongruity(receivedLine, referenceLine);
                var match2 = Comparator.CheckPolygonsCongruity(referenceLine, receivedLine);
                lineLikeness = (match1 + match2) / 2;
            }

            var likeness = (shortLikeness * closedLineCongruityRatio.StartEndCongruityRatio + lineLikeness * closedLineCongruityRatio.LineRatio) / closedLineCongruityRatio.Base;
            return likeness;
        }

        public static bool IsPointIncluded(ClosedPolygon referenceContour, Point receivedPoint)
        {
            return Comparator.IsPointIncluded(referenceContour, receivedPoint);
        }
    }

    /// <summary>
    /// Weights for GetCongruityLines on open lines. Base is their sum, kept as an int so three
    /// ushort values of up to 65535 each cannot overflow it.
    /// </summary>
    public class LineAccuracyRatio
    {
        private int _base;
        /// <summary>
        /// Gives weight 1 to the start point, the line and the end point, so Base is 3.
        /// </summary>
        static private LineAccuracyRatio _default = new LineAccuracyRatio(1, 1);

        public LineAccuracyRatio(ushort lineRatio, ushort pointRatio) : this(pointRatio, lineRatio, pointRatio) { }

        public LineAccuracyRatio(ushort startPointRatio, ushort lineRatio, ushort endPointRatio)
        {
            StartPointRatio = startPointRatio;
            LineRatio = lineRatio;
            EndPointRatio = endPointRatio;
            _base = StartPointRatio + LineRatio + EndPointRatio;
        }

        public static LineAccuracyRatio Default
        { get { return _default; } }
        public ushort StartPointRatio
        { get; private set; }
        public ushort LineRatio
        { get; private set; }
        public ushort EndPointRatio
        { get; private set; }
        public int Base
        { get { return _base; } }
    }

    /// <summary>
    /// Weights for GetCongruityLines on closed contours, for how well the drawn line closes and how
    /// well it matches the contour; Default weighs both 1, so Base is 2.
    /// </summary>
    public class ClosedLineAccuracyRatio
    {
        int _base;
        static private ClosedLineAccuracyRatio _default = new ClosedLineAccuracyRatio(1, 1);

        public ClosedLineAccuracyRatio(ushort startEndCongruityRatio, ushort lineRatio)
        {
            StartEndCongruityRatio = startEndCongruityRatio;
            LineRatio = lineRatio;
            _base = StartEndCongruityRatio + LineRatio;
        }

        public static ClosedLineAccuracyRatio Default { get { return _default; } }

        public ushort StartEndCongruityRatio { get; private set; }

        public ushort LineRatio { get; private set; }

        public int Base { get { return _base; } }
    }
}
