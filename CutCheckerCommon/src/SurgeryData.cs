/*
 * Holds an operation as loaded, with operation-wide accuracy weights and thresholds, and turns it
 * into a Surgery. Convert copies the stage list into an array and fills every unset threshold on
 * point-click, contour-drawing and line-drawing actions from the general values. It then links the
 * result back, so that disposing the Surgery disposes this object and its Content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _2dPrimitives;

namespace CutChecker.Common
{
    public class SurgeryData : SurgeryIdentifier, IDisposable
    {
        public SurgeryData(string id, string name, string description, Field operatingField, List<Stage> stages, LineAccuracyRatio lineAccuracyRatio, ClosedLineAccuracyRatio contourAccuracyRatio, double pointAccuracyThreshold, double lineCongruityThreshold, double contourCongruityThreshold)
            : base(id, name, description)
        {
            OperatingField = operatingField;
            Stages = stages;
            GeneralLineAccuracyRatio = lineAccuracyRatio;
            GeneralContourAccuracyRatio = contourAccuracyRatio;
            GeneralPointAccuracyThreshold = pointAccuracyThreshold;
            GeneralLineCongruityThreshold = lineCongruityThreshold;
            GeneralContourCongruityThreshold = contourCongruityThreshold;
        }

        /// <summary>
        /// Поле для выполнения операции.
        /// </summary>
        public Field OperatingField { get; private set; }

        /// <summary>
        /// Стадии операции.
        /// </summary>
        public List<Stage> Stages { get; private set; }

        public LineAccuracyRatio GeneralLineAccuracyRatio { get; private set; }

        public ClosedLineAccuracyRatio GeneralContourAccuracyRatio { get; private set; }

        public double GeneralPointAccuracyThreshold { get; private set; }

        public double GeneralLineCongruityThreshold { get; private set; }

        public double GeneralContourCongruityThreshold { get; private set; }

        public Surgery Convert()
        {
            // Only the list is copied into a new array; the Stage and Action objects are shared,
            // so the thresholds set below also change this object's actions.
            var surgery = new Surgery(Id, Name, Description, OperatingField, Stages.ToArray());

            foreach (var stage in Stages)
            {
                foreach (var action in stage.Actions)
                {
                    // Relies on Type matching the concrete class, which each action constructor
                    // fixes; ClickAreaAction needs no case because its constructor already sets a
                    // threshold of 0.
                    switch (action.Type)
                    {
                        case ActionType.ClickPointAction:
                            var pointAction = action as ClickPointAction;
                            // Only unset thresholds are filled, so a value given on the action
                            // wins, and a second Convert finds them set and changes nothing.
                            if (!pointAction.IsAccuracyThresholdSet)
                                pointAction.SetAccuracyThreshold(GeneralPointAccuracyThreshold);
                            break;
                        case ActionType.DrawAreaAction:
                            var contourAction = action as DrawAreaAction;
                            if (!contourAction.IsAccuracyThresholdSet)
                                contourAction.SetAccuracyThreshold(GeneralContourCongruityThreshold);
                            break;
                        case ActionType.DrawLineAction:
                            var lineAction = action as DrawLineAction;
                            if (!lineAction.IsAccuracyThresholdSet)
                                lineAction.SetAccuracyThreshold(GeneralLineCongruityThreshold);
                            break;
                    }
                }
            }
            // From here on, disposing the Surgery disposes this object, which in turn disposes
            // Content.
            surgery.SurgeryData = this;
            return surgery;
        }

        public void Dispose()
        {
            if (Content != null)
            {
                Content.Dispose();
                Content = null;
            }
        }

        /// <summary>
        /// Set within the assembly; Dispose releases it once and then clears it.
        /// </summary>
        internal IDisposable Content { private get; set; }
    }
}
